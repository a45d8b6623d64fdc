using Rhythm;

namespace Rhythm
{
    public static class ContextExtensions
    {
        /// <summary>
        /// Returns default(T) instead of throwing when no service provider is set or T is not
        /// available from it.
        /// </summary>
        public static T GetIgnoreNull<T>(this IContext context)
        {
            T value;
            if (context.ServiceProvider == null || !context.ServiceProvider.TryGet<T>(out value))
            {
                value = default(T);
            }
            return value;
        }

        /// <summary>
        /// The value kept in this context under the key, created on first use and disposed with
        /// the context.
        /// </summary>
        public static ILazyValue<T> GetOrAddContextValue<T>(this IContext context, string key, System.Func<ILazyValue<T>> create)
        {
            lock (context.Items)
            {
                if (context.Items.TryGetValue(key, out var value))
                {
                    return (ILazyValue<T>)value;
                }
                var created = create();
                context.Items[key] = created;
                context.ServiceProvider.SetContextValue(key, created);
                return created;
            }
        }
    }
}
