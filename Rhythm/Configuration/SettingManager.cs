/*
 * Loads every stored setting row once into a dictionary keyed by type name and turns rows into
 * typed settings objects on demand. Get reads that dictionary and keeps each result in a per-type
 * static cache that all instances share. Update serializes an object, saves the row, refreshes the
 * dictionary and replaces the cache. Get and Update build the same key from the type name, and
 * that key is also the row's primary key in SettingMap.
 */
using Newtonsoft.Json;
using Rhythm.Data;
using Rhythm.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhythm.Configuration
{
    /// <summary>
    /// The setting manager.
    /// </summary>
    public class SettingManager : ISettingManager
    {

        /// <summary>
        /// 获取一个实现了<see cref="ISettingManager"/>接口的对象，该对象用于系统参数访问和维护。
        /// </summary>
        /// <value>一个实现了<see cref="ISettingManager"/>接口的对象。</value>
        public static ISettingManager Default
        {
            get
            {
                // The container is resolved again on every access.
                return IoC.Default.Resolve<ISettingManager>();
            }
        }

        /// <summary>
        /// Filled by Initialize from the constructor; Get reads only this map and never queries the
        /// repository.
        /// </summary>
        private Dictionary<string, SettingItem> settings;

        /// <summary>
        /// Gets or sets the repository.
        /// </summary>
        public IRepository<SettingItem> Repository
        {
            get; set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingManager"/> class.
        /// </summary>
        /// <param name="repos">The repos.</param>
        public SettingManager(IRepository<SettingItem> repos)
        {
            this.Repository = repos;

            using (var wc = WorkContext.Create())
            {
                this.Initialize(wc);
            }
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        public void Initialize(IContext context)
        {
            using (context.Attach<IRepository<SettingItem>>(this.Repository))
            {
                // ToDictionary throws on a duplicate or null SettingType, which the primary-key
                // mapping of SettingType normally rules out.
                var list = this.Repository.List().ToDictionary(x => x.SettingType, x => x);

                settings = list;
            }
        }

        /// <summary>
        /// 根据类型获取一个设置参数。
        /// </summary>
        /// <typeparam name="TSetting">配置设置类型。</typeparam>
        /// <param name="context">上下文。</param>
        /// <returns>一个配置设置。</returns>
        public TSetting Get<TSetting>(IContext context)
        {
            return this.Get<TSetting>(context, this.Repository);
        }

        /// <summary>
        /// 根据类型获取一个设置参数。
        /// </summary>
        /// <typeparam name="TSetting">配置设置类型。</typeparam>
        /// <param name="context">上下文。</param>
        /// <param name="repos">设置存储仓储。</param>
        /// <returns>一个配置设置。</returns>
        public TSetting Get<TSetting>(IContext context, IRepository<SettingItem> repos)
        {
            if (repos == null)
            {
                throw new ArgumentNullException("repos");
            }

            // CacheTable is static and generic, so each settings type has one cache slot for the
            // whole process, shared by every SettingManager.
            var cache = CacheTable<TSetting>.Value;
            // A cache hit skips both the dictionary and JSON parsing.
            if (cache.IsCached)
            {
                return cache.Value;
            }

            var key = TypeTable<TSetting>.Type.ShortAssemblyQualifiedName();

            SettingItem setting;
            if (settings.TryGetValue(key, out setting))
            {
                var database = ParseConfiguration<TSetting>(setting);
                // The parsed result is cached even when it is default because ValueJson was empty.
                CacheTable<TSetting>.Value = new Cache<TSetting>(database);

                return database;
            }

            // No row means default, usually null, and nothing is cached, so the next call looks
            // the key up again.
            return default(TSetting);
        }

        private static TSetting ParseConfiguration<TSetting>(SettingItem setting)
        {
            // A missing row or empty JSON gives default rather than an error.
            if (setting == null || string.IsNullOrEmpty(setting.ValueJson))
            {
                return default(TSetting);
            }
            else
            {
                try
                {
                    return JsonConvert.DeserializeObject<TSetting>(setting.ValueJson);
                }
                catch (Exception exp)
                {
                    // The type name and the row key are put into the message so the bad row can be
                    // found; the original exception is kept as the inner exception.
                    throw new InvalidCastException(StringUtility.Format("从 Setting 反序列化 {0} 参数出错，" + exp.Message + "，请检查 Setting \"{1}\" 的数据格式是否正确。", typeof(TSetting).ShortAssemblyQualifiedName(), setting.SettingType), exp);
                }
            }
        }

        /// <summary>
        /// 更新一个配置。
        /// </summary>
        /// <typeparam name="TSetting">配置设置类型。</typeparam>
        /// <param name="context">上下文。</param>
        /// <param name="cfg">配置设置。</param>
        public void Update<TSetting>(IContext context, TSetting cfg) where TSetting : class, IFormattable
        {
            this.Update(context, cfg, this.Repository);
        }

        /// <summary>
        /// 更新一个配置。
        /// </summary>
        /// <typeparam name="TSetting">配置设置类型。</typeparam>
        /// <param name="context">上下文。</param>
        /// <param name="cfg">配置设置。</param>
        /// <param name="repos">配置设置存储服务。</param>
        public void Update<TSetting>(IContext context, TSetting cfg, IRepository<SettingItem> repos) where TSetting : class, IFormattable
        {
            // Must match the key built in Get, or a saved setting would never be found again.
            var key = TypeTable<TSetting>.Type.ShortAssemblyQualifiedName();
            var now = DateTime.Now;

            var configuration = cfg as IConfiguration;
            if (configuration != null)
            {
                // The timestamp is set before serializing so the stored JSON carries it.
                configuration.LastUpdateDate = now;
            }

            string json;
            try
            {
                // Serialization happens before the repository is touched, so a failure here leaves
                // the store, the dictionary and the cache unchanged.
                json = JsonConvert.SerializeObject(cfg);
            }
            catch (Exception exp)
            {
                throw new InvalidCastException(StringUtility.Format("序列化 {0} 出错，" + exp.Message + "。", typeof(TSetting).ShortAssemblyQualifiedName()), exp);
            }

            using (context.Attach<IRepository<SettingItem>>(repos))
            {
                var oldsetting = repos.Get(key);

                // An existing row is reused; otherwise a new one keyed by the type name is made.
                var setting = oldsetting ?? new SettingItem() { SettingType = key };
                setting.ValueJson = json;
                setting.LastUpdateDate = now;

                if (settings != null)
                {
                    settings[key] = setting;
                }

                // The choice between Update and Save follows whether Get found a stored row.
                if (oldsetting != null)
                {
                    repos.Update(setting);
                }
                else
                {
                    repos.Save(setting);
                }

                repos.Flush();
            }

            // The cache is replaced only after Flush returns, so an exception from the repository
            // keeps the earlier cached value.
            CacheTable<TSetting>.Value = new Cache<TSetting>(cfg);
        }

        /// <summary>
        /// One static field per closed generic type T gives each settings type its own slot.
        /// </summary>
        private static class CacheTable<T>
        {
            internal static Cache<T> Value;
        }
    }
}
