/*
 * An empty class with no members, fields or behavior.
 */
namespace Rhythm
{
    public class VoidType
    {
    }
}
