/*
 * Describes a page window as a skip count and a take count, plus a maximum-take setting.
 */
namespace Rhythm.Data
{
    public interface IPagination
    {
        int SkipCount { get; set; }
        int TakeCount { get; set; }
        int MaxTakeCount { get; set; }
    }
}
