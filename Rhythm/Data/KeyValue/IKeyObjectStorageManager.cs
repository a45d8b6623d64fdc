/*
 * Contract for storing objects under string keys in a repository of key-value entities. Reads come
 * in sync and async forms and writes are async only. Each operation has an overload taking an
 * explicit repository, and writes require a reference type.
 */
using System.Threading.Tasks;

namespace Rhythm.Data.KeyValue
{
    public interface IKeyObjectStorageManager
    {
        IRepository<KeyValueStorageEntity> Repository { get; set; }

        Task InitializeAsync(IContext context);

        T Get<T>(IContext context, string key);

        T Get<T>(IContext context, string key, IRepository<KeyValueStorageEntity> repos);

        Task<T> GetAsync<T>(IContext context, string key);

        Task<T> GetAsync<T>(IContext context, string key, IRepository<KeyValueStorageEntity> repos);

        Task UpdateAsync<T>(IContext context, string key, T obj) where T : class;

        Task UpdateAsync<T>(IContext context, string key, T obj, IRepository<KeyValueStorageEntity> repos) where T : class;
    }
}
