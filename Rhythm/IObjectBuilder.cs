/*
 * Something that builds and returns an object of type T.
 */
namespace Rhythm
{
    public interface IObjectBuilder<T>
    {
        T Build();
    }
}
