/*
 * Thirteen restriction kinds are numbered 1 to 13; with no zero member, a default RestrictionType
 * matches none of them.
 */
namespace Rhythm.Data.Linq
{
    public enum RestrictionType
    {
        Eq = 1,
        Ge = 2,
        Gt = 3,
        Le = 4,
        Lt = 5,
        Like = 6,
        LikeStart = 7,
        LikeEnd = 8,
        IsEmpty = 9,
        IsNotEmpty = 10,
        IsNull = 11,
        IsNotNull = 12,
        Not = 13
    }
}
