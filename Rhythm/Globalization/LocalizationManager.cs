/*
 * Holds the parsed localization table, keyed by assembly, then culture, then type, and answers
 * which Localization serves a given culture and type. LocalizationStartup builds the table on a
 * background task through Parse and hands that task to InitializeAsync; every lookup first calls
 * Wait, which spins until the task has finished or failed. Parse turns each JSON value into an
 * ILocalizationHandler, using the factories registered through RegisterLocalizationHandlerFactory
 * for LocalizationDef values and FixedStringLocalizationHandler for everything else. On lookup,
 * TryResolve walks the type's base classes and, on the first hit, links the found Localization to
 * its base-class localizations through Parent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Rhythm.Logging;
using Rhythm.Threading.Tasks;

namespace Rhythm.Globalization
{
    /// <summary>
    /// 本地化管理器
    /// </summary>
    public class LocalizationManager
    {
        /// <summary>
        /// 获取或设置 实例
        /// </summary>
        public static LocalizationManager Instance { get; set; }

        /// <summary>
        /// Master registry of factories keyed by the exact LocalizationDef subclass; TryAdd keeps
        /// the first factory registered for a type and ignores later ones for the same type.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Func<LocalizationDef, ILocalizationHandler>> localizationHandlerFactoryMap = new ConcurrentDictionary<Type, Func<LocalizationDef, ILocalizationHandler>>();

        /// <summary>
        /// Receives the error when the initialization task fails.
        /// </summary>
        internal ILogger logger = Log.For<LocalizationManager>();

        /// <summary>
        /// 异步初始化
        /// </summary>
        /// <param name="task"></param>
        public async void InitializeAsync(Task<Dictionary<Assembly, Dictionary<Culture, Dictionary<Type, Localization>>>> task)
        {
            // Whether the task succeeds or fails, inited leaves 0 below, which releases every
            // thread spinning in Wait.
            try
            {
                this.map = await task;
            }
            catch (Exception ex)
            {
                var exception = new TaskException(task, "Error await LocalizationManager InitializeAsync task", ex);
                logger.Error(exception.Message, exception);
                // On failure the table becomes empty rather than null, so TryResolve finds nothing
                // and Resolve falls back to Localization.Empty; -1 marks the failure for Wait.
                this.map = new Dictionary<Assembly, Dictionary<Culture, Dictionary<Type, Localization>>>();
                this.inited = -1;
                return;
            }
            // Success moves inited from 0 to 1, after map has been assigned, so a thread leaving
            // Wait reads the finished table.
            Interlocked.Increment(ref this.inited);
        }

        /// <summary>
        /// Assembly, then culture, then type; null until InitializeAsync stores the task result.
        /// </summary>
        Dictionary<Assembly, Dictionary<Culture, Dictionary<Type, Localization>>> map;
        /// <summary>
        /// Snapshot copy of the factory registry, replaced whole on each registration; Parse
        /// receives whichever snapshot exists when it starts.
        /// </summary>
        internal Dictionary<Type, Func<LocalizationDef, ILocalizationHandler>> fastlocalizationHandlerFactoryMap;
        /// <summary>
        /// 0 while initialization is pending, 1 after success, -1 after failure.
        /// </summary>
        int inited;


        /// <summary>
        /// 根据上下文、类型找到对应的本地化环境
        /// </summary>
        /// <param name="wc"></param>
        /// <param name="type"></param>
        /// <param name="returnNull">是否返回 null</param>
        /// <returns></returns>
        public Localization Resolve(IContext wc, Type type, bool returnNull = false)
        {
            if (wc == null)
            {
                throw new ArgumentNullException(nameof(wc));
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            // The context only supplies the culture; all resolution rules are those of the culture
            // overload.
            return Resolve(wc.Culture, type, returnNull);
        }

        private void Wait()
        {
            // Blocks the calling thread, yielding its time slice, until InitializeAsync has stored
            // a result; every read of map goes through here first.
            while (inited == 0)
            {
                Thread.Yield();
            }
        }

        /// <summary>
        /// 根据本地化文化、类型找到对应的本地化环境
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="type"></param>
        /// <param name="returnNull">是否返回 null</param>
        /// <returns></returns>
        public Localization Resolve(Culture culture, Type type, bool returnNull = false)
        {
            if (culture == null)
            {
                throw new ArgumentNullException(nameof(culture));
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }


            Localization localization;
            if (this.TryResolve(culture, type, out localization))
            {
                return localization;
            }

            if (returnNull)
            {
                return null;
            }

            // Localization.Empty has a null map, so Localize hands back the key itself, and its
            // Culture is en-US whatever culture was asked for.
            return Localization.Empty;

        }

        /// <summary>
        /// 本地化管理器中是否存在指定本地化文化、类型的本地化环境
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool Has(Culture culture, Type type)
        {
            Localization localization;
            // Every type derives from object, so object has a culture that any module has texts for.
            if (type == typeof(object))
            {
                Wait();
                // True when at least one assembly's table has an entry for this culture; no type
                // has to match.
                return this.map != null && this.map.Values.Any(m => m.ContainsKey(culture));
            }
            // For other types, existence means TryResolve succeeds, including through a base class
            // or the entry keyed by object that holds the _Shared.json texts.
            return this.TryResolve(culture, type, out localization);
        }


        /// <summary>
        /// 尝试获取本地化文化对应的本地化环境
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="type"></param>
        /// <param name="localization"></param>
        /// <returns></returns>
        public bool TryResolve(Culture culture, Type type, out Localization localization)
        {
            if (culture == null)
            {
                throw new ArgumentNullException(nameof(culture));
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            Wait();
            // A task that completed with null leaves map null, which counts as no match.
            if (this.map == null)
            {
                localization = null;
                return false;
            }

            Dictionary<Culture, Dictionary<Type, Localization>> cultureLocalizationMap;
            // The type's own assembly has no localization files, so only base classes declared in
            // other assemblies can supply texts.
            if (!this.map.TryGetValue(type.Assembly, out cultureLocalizationMap) || cultureLocalizationMap == null)
            {
                //没有找到程序集对应的本地化环境
                localization = FindParent(type, culture, this.map);
                return localization != null;
            }

            Dictionary<Type, Localization> typeLocalizationMap;
            // The assembly has files, but none for this culture; same fallback through base
            // classes in any assembly.
            if (!cultureLocalizationMap.TryGetValue(culture, out typeLocalizationMap) || typeLocalizationMap == null)
            {
                //没有找到语言对应的本地化环境
                localization = FindParent(type, culture, this.map);
                return localization != null;
            }
            // The first class from the type upward with an entry in this assembly's culture map
            // wins. Example: C : B : object with a file only for B gives B's Localization for C;
            // with no B file either, the object entry built from _Shared.json matches at the end
            // of the walk.
            var temp = type;
            do
            {
                // Parents are linked once per Localization, on its first hit; the instances are
                // shared, so later lookups landing on the same entry reuse that chain.
                if (typeLocalizationMap.TryGetValue(temp, out localization))
                {

                    //如果还没设置 parent, 设置其父类
                    if (!localization.parentInited)
                        SetParent(temp, culture, localization, typeLocalizationMap, this.map);
                    return true;
                }
                temp = temp.BaseType;
            } while (temp != null);

            // Nothing up to object matched: this assembly has the culture but neither a file for
            // any class in the chain nor _Shared.json.
            localization = null;
            return false;
        }


        /// <summary>
        /// 注册用来创建本地化文本处理器的工厂
        /// </summary>
        /// <param name="factory"></param>
        /// <typeparam name="TDef"></typeparam>
        public void RegisterLocalizationHandlerFactory<TDef>(Func<TDef, ILocalizationHandler> factory)
            where TDef : LocalizationDef
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            // The wrapper casts back to TDef, so the stored factory must only get TDef instances,
            // which CreateHandler ensures by looking up the exact runtime type.
            this.localizationHandlerFactoryMap.TryAdd(typeof(TDef), def => factory((TDef)def));

            // Rebuilding the copy after every registration means Parse reads a plain Dictionary
            // that later registrations never modify.
            this.fastlocalizationHandlerFactoryMap = new Dictionary<Type, Func<LocalizationDef, ILocalizationHandler>>(localizationHandlerFactoryMap);
        }

        /// <summary>
        /// Links localization to the Localizations of its base classes, nearest first, skipping
        /// bases without an entry, so Localize can fall back along Parent. Example: C : B : A in
        /// one assembly with entries for C and A gives C.Parent = A. Parent is set on the shared
        /// instances themselves.
        /// </summary>
        private static void SetParent(Type type, Culture culture, Localization localization, Dictionary<Type, Localization> typeLocalizationMap, Dictionary<Assembly, Dictionary<Culture, Dictionary<Type, Localization>>> map)
        {
            var temp = localization;
            var asm = type.Assembly;
            var baseType = type.BaseType;
            while (baseType != null)
            {
                Localization tempLocz;

                var currAsm = baseType.Assembly;
                // A base in the same assembly is looked up in the culture map already selected by
                // TryResolve.
                if (currAsm == asm)
                {
                    if (typeLocalizationMap.TryGetValue(baseType, out tempLocz))
                    {
                        temp.Parent = tempLocz;
                        //循环游标后移
                        temp = tempLocz;
                    }
                }
                else
                {
                    //如果不在同一个程序集了，按照路径查询 map
                    Dictionary<Culture, Dictionary<Type, Localization>> dic;
                    // A base in another assembly needs that assembly's own table for the same
                    // culture to hold the base type.
                    if (map.TryGetValue(currAsm, out dic))
                    {
                        Dictionary<Type, Localization> dic2;
                        if (dic.TryGetValue(culture, out dic2))
                        {
                            if (dic2.TryGetValue(baseType, out tempLocz))
                            {
                                temp.Parent = tempLocz;
                                //循环游标后移
                                temp = tempLocz;
                            }
                        }
                    }
                }
                // The walk continues past bases with no entry, so gaps in the hierarchy are
                // skipped rather than ending the chain; each type's handler map already includes
                // the _Shared keys it does not define itself.
                baseType = baseType.BaseType;
            }
        }


        /// <summary>
        /// Builds a Localization for a type whose own assembly has no table for this culture, from
        /// base classes in any assembly; returns null when no base has an entry. The nearest match
        /// is copied, so giving the copy a Parent leaves that base's own instance untouched.
        /// </summary>
        private static Localization FindParent(Type type, Culture culture, Dictionary<Assembly, Dictionary<Culture, Dictionary<Type, Localization>>> map)
        {
            Localization first = null;
            Localization prev = null;
            var baseType = type.BaseType;
            while (baseType != null)
            {
                Localization tempLocz;

                var currAsm = baseType.Assembly;
                //按照路径查询 map
                Dictionary<Culture, Dictionary<Type, Localization>> dic;

                if (map.TryGetValue(currAsm, out dic))
                {
                    Dictionary<Type, Localization> dic2;
                    if (dic.TryGetValue(culture, out dic2))
                    {
                        if (dic2.TryGetValue(baseType, out tempLocz))
                        {
                            if (prev == null)
                            {
                                // The copy constructor takes map, culture and Path of the base
                                // entry but starts with no parent.
                                prev = first = new Localization(tempLocz);
                            }
                            else
                            {
                                // A shared base that already has a parent already carries its
                                // chain further up, so linking stops here instead of overwriting
                                // it.
                                if (prev.Parent != null)
                                {
                                    return first;
                                }
                                // The copy gets the first link; later links join the shared
                                // bases, each to its own nearest translated base.
                                prev.Parent = tempLocz;
                                prev = tempLocz;
                            }
                        }
                    }
                }
                baseType = baseType.BaseType;
            }
            return first;
        }

        /// <summary>
        /// Converts the scan result into the lookup table. Null groups and groups without cultures
        /// are skipped, as is a culture with null TypeLocalizations. An exception from a handler
        /// factory, or a missing factory, propagates out and fails the whole initialization task.
        /// </summary>
        internal static Dictionary<Assembly, Dictionary<Culture, Dictionary<Type, Localization>>> Parse(AssemblyLocalizationGroup[] assemblyLocs, Dictionary<Type, Func<LocalizationDef, ILocalizationHandler>> handlerFactoryMap)
        {
            var map = new Dictionary<Assembly, Dictionary<Culture, Dictionary<Type, Localization>>>(assemblyLocs.Length);
            for (int i = 0; i < assemblyLocs.Length; i++)
            {
                var assemblyLoc = assemblyLocs[i];
                if (LocalizationInternalUtility.IsNull(assemblyLoc))
                {
                    continue;
                }

                var assembly = assemblyLoc.Assembly;
                var cultureLocalizationsArray = assemblyLoc.CultureLocalizations;
                if (cultureLocalizationsArray == null || cultureLocalizationsArray.Length == 0)
                {
                    continue;
                }
                var cultureLocalizationMap = new Dictionary<Culture, Dictionary<Type, Localization>>(cultureLocalizationsArray.Length);
                for (int j = 0; j < cultureLocalizationsArray.Length; j++)
                {
                    CultureLocalization cultureLoc = cultureLocalizationsArray[j];
                    if (cultureLoc.TypeLocalizations == null)
                    {
                        continue;
                    }
                    Dictionary<Type, Localization> typeLocalizationMap = CreateTypeLocalizations(handlerFactoryMap, cultureLoc);
                    if (typeLocalizationMap != null)
                    {
                        cultureLocalizationMap.Add(cultureLoc.Culture, typeLocalizationMap);
                    }
                }
                // An assembly whose cultures were all skipped is still added with an empty culture
                // map, which TryResolve treats like a missing culture.
                map.Add(assembly, cultureLocalizationMap);
            }
            return map;
        }

        /// <summary>
        /// Builds the type map for one culture of one assembly. The _Shared.json items become a
        /// handler map that each type's map is merged with and that also stands alone under
        /// typeof(object).
        /// </summary>
        private static Dictionary<Type, Localization> CreateTypeLocalizations(Dictionary<Type, Func<LocalizationDef, ILocalizationHandler>> handlerFactoryMap, CultureLocalization cultureLoc)
        {

            var culture = cultureLoc.Culture;
            var typeLocalizations = cultureLoc.TypeLocalizations;
            if (typeLocalizations == null)
            {
                return null;
            }


            //当前语言的在路径下的其他东西
            var sharedMap = cultureLoc.AssemblyLocalization is AssemblyLocalization assemblyLoc
                ? CreateHandlerMap(handlerFactoryMap, assemblyLoc.Localization.Items, null)
                : null;
            // One extra slot for the object entry added when _Shared.json exists.
            var typeLocalizationMap = new Dictionary<Type, Localization>(typeLocalizations.Length + (sharedMap == null ? 0 : 1));


            //_Shared 为共享地址
            //当前语言下的强类型翻译
            for (int i = 0; i < typeLocalizations.Length; i++)
            {
                var ii = typeLocalizations[i];
                var tileX = ii.Localization.Items;
                // A type file without items reuses the shared dictionary instance directly instead
                // of copying it.
                var localization2 = tileX == null || tileX.Count == 0 ? sharedMap : CreateHandlerMap(handlerFactoryMap, tileX, sharedMap);
                // Parent stays unset here; TryResolve or FindParent links it on lookup.
                typeLocalizationMap.Add(ii.Type, new Localization(culture, localization2, null, null, " Type = " + ii.Type.FullName + ", Localization =  " + ii.Path));
            }
            // Under object, which every type lookup reaches, for the types without a file of their own.
            if (sharedMap != null)
            {
                typeLocalizationMap.Add(typeof(object), new Localization(culture, sharedMap, null, null, " Type = _Shared"));
            }
            return typeLocalizationMap;
        }

        private static Dictionary<string, ILocalizationHandler> CreateHandlerMap(Dictionary<Type, Func<LocalizationDef, ILocalizationHandler>> handlerFactoryMap
            , Dictionary<string, object> texts
            , Dictionary<string, ILocalizationHandler> shared)
        {
            // Capacity covers both sources, e.g. 3 own texts plus 5 shared gives 8, even when some
            // shared keys are later skipped as overridden.
            var handlerMap = new Dictionary<string, ILocalizationHandler>(texts.Count + (shared == null ? 0 : shared.Count));

            foreach (var ti in texts)
            {
                // A null value keeps the key with a null handler, so Localize returns null for it
                // instead of returning the key or searching parents.
                if (ti.Value == null)
                {
                    handlerMap.Add(ti.Key, null);
                    continue;
                }

                var handler = CreateHandler(ti, handlerFactoryMap);
                // Initialize gets the key once, before the handler is stored.
                handler.Initialize(ti.Key);

                handlerMap.Add(ti.Key, handler);

            }

            if (shared != null)
            {
                foreach (var map in shared)
                {
                    // Type-specific texts win: a shared key is copied only when the type's own
                    // file does not define it, and the shared handler object itself is reused.
                    if (!handlerMap.ContainsKey(map.Key))
                        handlerMap.Add(map.Key, map.Value);
                }
            }


            return handlerMap;
        }

        private static ILocalizationHandler CreateHandler(KeyValuePair<string, object> ti, Dictionary<Type, Func<LocalizationDef, ILocalizationHandler>> handlerFactoryMap)
        {
            var src = ti.Value;
            var ir = src as LocalizationDef;
            if (ir == null)
            {
                // Plain values become fixed strings: a string is kept as is, anything else goes
                // through ToString, so a JSON number 5 becomes "5".
                return new FixedStringLocalizationHandler(ti.Key, src as string ?? src.ToString());
            }

            Func<LocalizationDef, ILocalizationHandler> factory;
            // Matching uses the exact runtime type, so a subclass of a registered definition type
            // needs a factory of its own.
            var key = ir.GetType();
            if (handlerFactoryMap == null || !handlerFactoryMap.TryGetValue(key, out factory))
            {
                // This exception ends Parse and with it the whole initialization.
                throw new InvalidOperationException("Could not found " + typeof(ILocalizationHandler).FullName + " factory for type '" + key.FullName + "', please check you have reigstered yet.");
            }

            return factory(ir);
        }
    }




    /// <summary>
    ///  本地化节点
    /// </summary>
    [DebuggerDisplay("Type = {Type},Culture = {Culture},Localization = {Localization},Path={Path}")]
    public struct TypeLocalization
    {
        /// <summary>
        /// 类型
        /// </summary>
        public Type Type { get; set; }
        /// <summary>
        /// 文化
        /// </summary>
        public Culture Culture { get; set; }

        /// <summary>
        /// 本地化信息
        /// </summary>
        public LocalizationInfo Localization { get; set; }


        /// <summary>
        /// Describes where the texts came from; CreateTypeLocalizations puts it into the
        /// Localization's Path, which the debugger display shows.
        /// </summary>
        public string Path { get; set; }

        ///<summary>
        /// Returns a string that represents the current object.
        ///</summary>
        ///<returns>
        /// A string that represents the current object.
        ///</returns>
        ///<filterpriority>2</filterpriority>
        public override string ToString()
        {
            return string.Format("Type = {0}, Localization = {1},Path = {2}", this.Type, Localization, Path);
        }
    }
}
