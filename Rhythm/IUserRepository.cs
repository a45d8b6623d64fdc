/*
 * User storage with query support, plus anonymous-user and username lookups.
 */
using Rhythm.Data;

namespace Rhythm
{
    public interface IUserRepository : IRepository<User>, IXQueryProvider<User>, IXQueryProvider
    {
        User GetAnonymousUser();

        User GetByUsername(string username);
    }
}
