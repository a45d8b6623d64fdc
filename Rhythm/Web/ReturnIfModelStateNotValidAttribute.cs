/*
 * Adds no members of its own; it exposes ModelStateIsValidAttribute's behavior under another name.
 */
namespace Rhythm.Web
{
    public class ReturnIfModelStateNotValidAttribute : ModelStateIsValidAttribute
    {
        public ReturnIfModelStateNotValidAttribute()
        {

        }
    }
}
