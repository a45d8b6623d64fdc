/*
 * Names two kinds of specialized list: List and Range.
 */
namespace Rhythm.Collections.Specialized
{
    public enum SpecializedListType
    {
        List,
        Range
    }
}
