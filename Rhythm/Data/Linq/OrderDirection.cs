/*
 * None is 0, so an unset OrderDirection equals None.
 */
namespace Rhythm.Data.Linq
{
    public enum OrderDirection
    {
        None = 0,
        Asc = 1,
        Desc = 2
    }
}
