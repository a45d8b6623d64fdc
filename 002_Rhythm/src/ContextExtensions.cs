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
    }
}
