/*
 * Minimal get and set pair for reading and replacing one value of T.
 */
namespace Rhythm
{
    public interface IValueAccessor<T>
    {
        T Get();
        void Set(T value);
    }
}
