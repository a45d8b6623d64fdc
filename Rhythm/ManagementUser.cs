/*
 * Empty User subtype, so code can tell this kind of user apart by its runtime type, for example
 * through a cast.
 */
namespace Rhythm
{
    public class ManagementUser : User
    {
    }
}
