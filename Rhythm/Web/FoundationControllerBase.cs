/*
 * Gives controllers cached access-control state: the AccessControl manager, the current User from
 * the work context, and a FeatureAuthorizationHelper built from both. Each is held in a Laz field,
 * so a value is computed once and then reused, even when it is null. The exception is the helper:
 * when there is no user, it is looked up again on the next access. The HasAuth methods delegate to
 * the helper and return false when it is absent.
 */
using Rhythm;
using Rhythm.Security.AccessControl;
using Rhythm.Web;
using System.Linq.Expressions;
using System.Security.Principal;


namespace Rhythm.Web
{
    public class FoundationControllerBase : RhythmControllerBase
    {

        private Laz<AccessControlManager<FeatureAuthorization>> accessControl;
        public AccessControlManager<FeatureAuthorization> AccessControl
        {
            get
            {
                if (accessControl.HasValue == false)
                {
                    // The static Instance is preferred and the IoC container is the fallback.
                    // Assigning through the implicit conversion sets HasValue, so even a null
                    // result is cached.
                    accessControl = AccessControlManager<FeatureAuthorization>.Instance
                        ?? IoC.Default.Resolve<AccessControlManager<FeatureAuthorization>>();
                }

                return accessControl.Value;
            }
            set
            {
                accessControl = value;
            }
        }

        #region HasAuth

        public bool HasAuth<TResource>(IOperation<TResource> actionDef)
        {
            if (this.Acc == null)
            {
                return false;
            }

            return this.Acc.HasAuth(this.WorkContext, actionDef);
        }

        public bool HasAuth(IOperation actionDef)
        {
            if (this.Acc == null)
            {
                return false;
            }

            return this.Acc.HasAuth(this.WorkContext, actionDef);
        }

        /// <summary>
        /// A null or empty list counts as granted before the user is checked, so even a request
        /// without a user passes.
        /// </summary>
        public bool HasAuth(params IOperation[] actionDefs)
        {
            if (actionDefs == null || actionDefs.Length == 0)
            {
                return true;
            }

            if (this.Acc == null)
            {
                return false;
            }

            return this.Acc.HasAuth(this.WorkContext, actionDefs);
        }

        /// <summary>
        /// Uses the same empty-list rule as the params HasAuth overload; otherwise the helper's
        /// HasAuthAny decides.
        /// </summary>
        public bool HasAuthAny(params IOperation[] actionDefs)
        {
            if (actionDefs == null || actionDefs.Length == 0)
            {
                return true;
            }

            if (this.Acc == null)
            {
                return false;
            }

            return this.Acc.HasAuthAny(this.WorkContext, actionDefs);
        }

        #endregion

        private Laz<FeatureAuthorizationHelper> acc;

        private FeatureAuthorizationHelper Acc
        {
            get
            {
                if (this.acc.HasValue == false)
                {
                    User user = this.User;

                    if (user == null)
                    {
                        // Resetting to default keeps HasValue false, so the helper is looked up
                        // again on the next access. The Value of a default Laz is null, which the
                        // HasAuth methods treat as no permission.
                        this.acc = default;
                    }
                    else
                    {
                        this.acc = AccessControlUtility.CreateUserFeatureAuthorizationHelper(this.AccessControl, user);
                    }
                }

                return acc.Value;

            }
            set
            {
                this.acc = value;
            }
        }

        protected internal User User
        {
            get
            {
                if (!user.HasValue)
                {
                    // WorkContext.User() is called only once, because assigning through the
                    // implicit conversion marks the field as set even when the user is null.
                    user = this.WorkContext.User();
                }

                return user.Value;
            }
            private set
            {
                this.user = value;
            }
        }
        private Laz<User> user;


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Assigning null goes through the implicit conversion and leaves HasValue true. After
            // disposal, User returns null instead of reading the work context again.
            this.User = null;
        }

    }







}
