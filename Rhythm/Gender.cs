/*
 * Gender values. Female is 0, so an unset Gender reads as Female.
 */
namespace Rhythm
{
    public enum Gender
    {
        Male = 1,
        Female = 0,
    }
}
