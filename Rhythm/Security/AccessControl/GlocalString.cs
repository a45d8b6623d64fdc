/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace Rhythm.Security.AccessControl
{
	public class GlocalString
	{
		public GlocalString ()
		{
		}
	}
}
