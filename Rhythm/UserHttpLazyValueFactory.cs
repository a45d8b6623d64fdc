/*
 * Produces lazily resolved current-user values, typed either as User or as IPrincipal. Every
 * creation path builds a new UserLazyValue bound to the given context. Each value receives the
 * membership service and the anonymous-user provider given to this factory's constructor.
 */
using Rhythm.Core;
using Rhythm.Data;
using System;
using System.Security.Principal;

namespace Rhythm
{
    public class UserHttpLazyValueFactory : LazyValueFactoryBase<User>, ILazyValueFactory<IPrincipal>
    {
        IMembershipService membershipService;
        Lazy<User> anonymousProvider;

        public UserHttpLazyValueFactory(IMembershipService membershipService, Lazy<User> anonymousProvider)
        {
            this.membershipService = membershipService;
            this.anonymousProvider = anonymousProvider;
        }
        public override ILazyValue<User> Create(IContext context)
        {
            return Create<User>(context);
        }
        public override bool TryGetOrCreate(IContext context, out ILazyValue<User> value)
        {
            // Never reuses an existing value: each call builds a fresh lazy value and reports it
            // as created.
            value = Create<User>(context);
            return TryGetOrCreateResult.Created;
        }

        #region ILazyValueFactory<IPrincipal> 成员

        bool ILazyValueFactory<IPrincipal>.TryGetOrCreate(IContext context, out ILazyValue<IPrincipal> value)
        {
            value = Create<IPrincipal>(context);
            return TryGetOrCreateResult.Created;
        }

        ILazyValue<IPrincipal> ILazyValueFactory<IPrincipal>.Create(IContext context)
        {
            return Create<IPrincipal>(context);
        }

        #endregion

        /// <summary>
        /// Shared by both interfaces. T changes only the declared type of the value, not how the
        /// user is resolved.
        /// </summary>
        ILazyValue<T> Create<T>(IContext context) where T : IPrincipal
        {
            return new UserLazyValue<T>(context, this.membershipService, this.anonymousProvider);
        }
    }
}
