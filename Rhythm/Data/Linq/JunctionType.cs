/*
 * Values start at 1, so a default JunctionType matches neither And nor Or.
 */
namespace Rhythm.Data.Linq
{
    public enum JunctionType
    {
        And = 1,
        Or = 2
    }
}
