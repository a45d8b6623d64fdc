/*
 * Adapts strongly typed lazy value factories to the non-generic ILazyValueFactory interface by
 * forwarding both of its members to the abstract typed ones.
 */
namespace Rhythm.Core
{
    public abstract class LazyValueFactoryBase<T> : ILazyValueFactory<T>
    {
        public abstract bool TryGetOrCreate(IContext context, out ILazyValue<T> value);

        public abstract ILazyValue<T> Create(IContext context);

        /// <summary>
        /// On failure the untyped out value is null; on success it is the same object that the
        /// typed call returned.
        /// </summary>
        bool ILazyValueFactory.TryGetOrCreate(IContext context, out ILazyValue value)
        {
            if (TryGetOrCreate(context, out ILazyValue<T> val))
            {
                value = val;
                return true;
            }

            value = null;
            return false;
        }

        ILazyValue ILazyValueFactory.Create(IContext context) => Create(context);
    }
}
