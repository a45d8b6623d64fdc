/*
 * Sets the protected IsReadOnly flag of any NameObjectCollectionBase through reflection. Deriving
 * from that base lets the constructor name the property in an expression and keep its
 * PropertyInfo, shared through one lazily created instance.
 */
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Reflection;
using Rhythm.Linq;

namespace Rhythm.Collections.Specialized
{
    public class NameObjectCollectionIsReadOnly : NameObjectCollectionBase
    {
        private static NameObjectCollectionIsReadOnly instance;

        public readonly PropertyInfo PropertyInfo;

        public static NameObjectCollectionIsReadOnly Instance
        {
            get
            {
                return instance ?? (instance = new NameObjectCollectionIsReadOnly());
            }
        }

        public NameObjectCollectionIsReadOnly()
        {
            // The lambda reads this object's inherited IsReadOnly rather than m's, because the
            // protected member can't be reached through a NameValueCollection reference here.
            PropertyInfo = ExpressionUtility.PropertyOf((Expression<System.Func<NameValueCollection, bool>>)(m => IsReadOnly));
        }

        public void SetIsReadOnly(NameObjectCollectionBase obj, bool isReadOnly)
        {
            PropertyInfo.SetValue(obj, isReadOnly, null);
        }
    }
}
