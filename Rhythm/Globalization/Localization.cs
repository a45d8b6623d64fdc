using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Rhythm.Globalization
{
    /// <summary>
    /// 本地化环境
    /// </summary>
    [DebuggerDisplay("Localization, Culture = {Culture}, Path = {Path}")]
    public class Localization
    {
        /// <summary>
        /// 空的本地化环境
        /// </summary>
        public static Localization Empty = new Localization(global::Rhythm.Globalization.Culture.GetCulture("en-US"), default(Dictionary<string, ILocalizationHandler>), null, null);

        /// <summary>
        /// 根据本地化文化创建空的本地化环境
        /// <para>
        /// 每个文化对应的本地化环境的 Culture 属性都不相同，但是 Culture 相同的本地化环境都是等价的；
        /// 静态的 Localization.Empty 的 Culture 属性会被赋为 en-US
        /// </para>
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static Localization CreateEmpty(Culture culture)
        {
            return new Localization(culture, null, null, null);
        }

        /// <summary>
        /// 初始化 Localization
        /// </summary>
        /// <param name="culture">本地化文化</param>
        /// <param name="map"></param>
        /// <param name="first"></param>
        /// <param name="shared"></param>
        /// <param name="path"></param>
        public Localization(Culture culture, Dictionary<string, ILocalizationHandler> map, Localization first, Localization shared, string path = null)
        {
            if (culture == null)
            {
                throw new ArgumentNullException(nameof(culture));
            }
            this.culture = culture;
            this.first = first;
            this.shared = shared;
            this.map = map;
            this.Path = path;
        }
        ///<summary>
        /// 使用另一个本地化环境构造一个本地化环境
        ///</summary>
        ///<param name="loc">另一个本地化环境</param>
        public Localization(Localization loc)
        {
            this.culture = loc.culture;
            this.map = loc.map;
            this.first = loc.first;
            this.shared = loc.shared;
            this.Path = loc.Path;
        }


        /// <summary>
        /// 获取或设置路径
        /// </summary>
        public string Path { get; set; }


        private readonly Culture culture;
        /// <summary>
        /// 获取本地化文化
        /// </summary>
        public Culture Culture
        {
            get
            {
                return culture;
            }
        }


        /// <summary>
        /// 内部映射表，可能为 null
        /// </summary>
        internal readonly Dictionary<string, ILocalizationHandler> map;


        Localization first;
        Localization shared;

        internal bool parentInited;
        private bool throwIfNotExists;

        /// <summary>
        /// 如果查找的本地化字符串不存在，本本 ThrowIfNotExists 为 true，会抛出 KeyNotFoundException
        /// </summary>
        public bool ThrowIfNotExists
        {
            get
            {
                return throwIfNotExists;
            }
            set
            {
                throwIfNotExists = value;
            }
        }

        /// <summary>
        /// 父类的 本地化映射记录
        /// <para>需要确保赋值了再访问，如果不确定可以先访问  <see cref="parentInited"/>  属性判断</para>
        /// </summary>
        internal Localization parent;
        /// <summary>
        /// 父类的 本地化映射记录
        /// <para>需要确保赋值了再访问，如果不确定可以先访问  <see cref="parentInited"/>  属性判断</para>
        /// </summary>
        public Localization Parent
        {
            get { return parent; }
            set
            {
                // Setting Parent, even to null, marks the chain as resolved so TryResolve does not
                // rebuild it.
                parent = value;
                parentInited = true;
            }
        }


        /// <summary>
        /// 查询文本
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string Localize(string key)
        {

            ILocalizationHandler handler;
            // 查询 key 是否在本本地化环境里
            if (map != null && map.TryGetValue(key, out handler))
            {
                if (handler != null)
                    return handler.Handle();

                return null;
            }

            // 查询 key 是否在父级   本地化环境里
            if (parent != null)
            {
                Localization temp = parent;
                do
                {
                    if (temp.map != null && temp.map.TryGetValue(key, out handler))
                    {
                        if (handler != null)
                            return handler.Handle();

                        return null;
                    }
                    temp = temp.parent;
                } while (temp != null);
            }



            if (throwIfNotExists)
                throw Ex(key);
            // A missing key returns the key itself, so untranslated text shows its key.
            return key;
        }

        /// <summary>
        ///  查询文本
        /// </summary>
        /// <param name="key"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public string Localize(string key, params object[] args)
        {

            ILocalizationHandler handler;
            if (map != null && map.TryGetValue(key, out handler))
            {
                if (handler != null)
                    return handler.Handle(args);

                return null;
            }
            var temp = this;
            // Walks parent links from the nearest base type outward; the first map with the key
            // wins.
            while ((temp = temp.parent) != null)
            {
                if (temp.map != null && temp.map.TryGetValue(key, out handler))
                {
                    if (handler != null)
                        return handler.Handle(args);

                    return null;
                }
            }

            if (throwIfNotExists)
                throw Ex(key);

            if (key == null)
                return null;

            // The key itself is then formatted, so a missing key like "Hi {0}" with "Bob" yields
            // "Hi Bob".
            if (args != null && args.Length != 0)
            {
                return string.Format(key, args);
            }
            return key;
        }

        private static KeyNotFoundException Ex(string key)
        {
            return new KeyNotFoundException("key '" + key + "' not exists in language dic");
        }



        ///<summary>
        /// Returns a string that represents the current object.
        ///</summary>
        ///<returns>
        /// A string that represents the current object.
        ///</returns>
        ///<filterpriority>2</filterpriority>
        public override string ToString()
        {
            return string.Format("Culture = {0}", this.culture);
        }

    }
}
