/*
 * Keeps arbitrary objects as JSON text under string keys. Reads attach the context to the
 * repository, load the entity by key and deserialize it with Json.NET. Writes serialize first,
 * then load the key again to choose between insert and update, and flush before the attachment is
 * released. Overloads without a repository use Repository, which the constructor sets.
 */
using Newtonsoft.Json;
using Rhythm.Reflection;
using System;
using System.Threading.Tasks;

namespace Rhythm.Data.KeyValue
{
    public class KeyObjectStorageManager : IKeyObjectStorageManager
    {
        /// <summary>
        /// Resolved from the IoC container on each access, so it returns whichever implementation
        /// is registered, not necessarily this class.
        /// </summary>
        public static IKeyObjectStorageManager Default => IoC.Default.Resolve<IKeyObjectStorageManager>();

        public IRepository<KeyValueStorageEntity> Repository { get; set; }

        public KeyObjectStorageManager(IRepository<KeyValueStorageEntity> repos)
        {
            Repository = repos;
            // InitializeAsync returns an already completed task, so the unawaited call has
            // finished before the temporary WorkContext is disposed.
            using (WorkContext wc = WorkContext.Create())
            {
                this.InitializeAsync(wc);
            }
        }

        public Task InitializeAsync(IContext context)
        {
            return Task.CompletedTask;
        }

        public T Get<T>(IContext context, string key)
        {
            return Get<T>(context, key, this.Repository);
        }

        public T Get<T>(IContext context, string key, IRepository<KeyValueStorageEntity> repos)
        {
            // The short overloads pass Repository here, so a null Repository property also ends in
            // this exception.
            if (repos == null)
            {
                throw new ArgumentNullException(nameof(repos));
            }
            KeyValueStorageEntity setting;
            using (context.Attach(repos))
            {
                setting = repos.Get(key);
                if (setting == null)
                {
                    // A missing key yields default(T), which is null for classes and 0 for int. A
                    // stored 0 and an absent key therefore look the same to the caller, and null
                    // or empty JSON is treated the same way in Parse.
                    return default(T);
                }
                return Parse<T>(setting, key);
            }
        }

        public Task<T> GetAsync<T>(IContext context, string key)
        {
            return this.GetAsync<T>(context, key, this.Repository);
        }

        public async Task<T> GetAsync<T>(IContext context, string key, IRepository<KeyValueStorageEntity> repos)
        {
            if (repos == null)
            {
                throw new ArgumentNullException(nameof(repos));
            }
            using (context.Attach(repos))
            {
                var setting = await repos.GetAsync(key);
                if (setting == null)
                {
                    return default(T);
                }
                return Parse<T>(setting, key);
            }
        }

        private static T Parse<T>(KeyValueStorageEntity setting, string key)
        {
            if (setting == null)
                return default(T);

            if (string.IsNullOrEmpty(setting.ValueJson))
                return default(T);
            try
            {
                return JsonConvert.DeserializeObject<T>(setting.ValueJson);
            }
            catch (Exception ex)
            {
                // Any deserialization failure surfaces as InvalidCastException, naming T and the
                // key, with the original error kept as the inner exception.
                throw new InvalidCastException($"从 Setting 反序列化 {typeof(T).ShortAssemblyQualifiedName()} 参数出错，{ex.Message}，请检查 KeyValueEntity \"{key}\" 的数据格式是否正确。", ex);
            }
        }

        public Task UpdateAsync<T>(IContext context, string key, T obj) where T : class
        {
            return UpdateAsync<T>(context, key, obj, this.Repository);
        }

        public async Task UpdateAsync<T>(IContext context, string key, T obj, IRepository<KeyValueStorageEntity> repos) where T : class
        {
            var date = DateTime.Now;
            string json;
            try
            {
                // Serializing before touching the repository means a failure leaves stored data
                // unchanged. A null obj becomes the JSON text null and is stored.
                json = JsonConvert.SerializeObject(obj);
            }
            catch (Exception ex)
            {
                throw new JsonSerializationException($"序列化 {typeof(T).ShortAssemblyQualifiedName()}#{key} 出错，{ex.Message}。", ex);
            }

            using (context.Attach(repos))
            {
                var existing = await repos.GetAsync(key);
                var setting = existing ?? new KeyValueStorageEntity() { Id = key };
                setting.ValueJson = json;

                setting.LastUpdateDate = date;

                // A new key is inserted with SaveAsync, and an existing one is updated in place.
                if (existing != null)
                {
                    await repos.UpdateAsync(setting);
                }
                else
                {
                    await repos.SaveAsync(setting);
                }

                await repos.FlushAsync();
            }
        }

        /// <summary>
        /// Each closed type CacheTable&lt;T&gt; has its own static Value, giving one Cache&lt;T&gt;
        /// slot per T.
        /// </summary>
        private static class CacheTable<T>
        {
            internal static Cache<T> Value;
        }


    }
}
