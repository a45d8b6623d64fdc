using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rhythm.Context;
using Rhythm.Globalization.Templating;
using Rhythm.IO;
using Rhythm.Logging;
using Rhythm.Modular;
using Rhythm.Reflection;
using Rhythm.Threading.Tasks;

namespace Rhythm.Globalization
{
    /// <summary>
    /// 本地化启动器
    /// </summary>
    public class LocalizationStartup
    {
        /// <summary>
        /// Assigned by InitializeAsync before the scan task starts, so the helpers that log during
        /// Scan find it set.
        /// </summary>
        static ILogger logger;

        ///<summary>
        /// 扫描各模块的本地化文件并异步初始化本地化管理器
        ///</summary>
        public static Task InitializeAsync(IContext wc, LocalizationManager lm)
        {
            if (lm == null)
            {
                throw new ArgumentNullException(nameof(lm));
            }

            // Every context gets its culture from the request, among the languages any module has
            // (typeof(object)); registered once, so a reload keeps it.
            if (!ContextDependencyManager.Default.HasComponent<ILazyValueFactory<Culture>>())
                ContextDependencyManager.Default.Register<Culture>(new CultureLazyValueFactory(lm, typeof(object)));

            logger = Log.For<LocalizationManager>();
            // Registered before the parse starts, which reads the factory map.
            lm.RegisterLocalizationHandlerFactory<TemplateLocalizationDef>(def => new TemplateLocalizationHandler(def));
            // The lambda reads lm.fastlocalizationHandlerFactoryMap when the task runs, after the
            // registration above, so TemplateLocalizationDef values find their factory.
            Task<Dictionary<Assembly, Dictionary<Culture, Dictionary<Type, Localization>>>> task = Task.Factory
                .StartNew(() =>
                {
                    // The scan and parse run on a thread-pool task.
                    return LocalizationManager.Parse(Scan(), lm.fastlocalizationHandlerFactoryMap);
                });

            // The manager awaits this same task; an exception from Scan or Parse is logged there
            // and leaves an empty table.
            lm.InitializeAsync(task);

            // Callers awaiting the returned task still observe a fault from the scan or parse.
            return task;
        }

        private static AssemblyLocalizationGroup[] Scan()
        {
            // TypeNameHandling.All lets a text value name its CLR type in the JSON, which is how
            // an item turns into a LocalizationDef subclass such as TemplateLocalizationDef
            // instead of a plain string; Simple matches assemblies by name only.
            var setting = new JsonSerializerSettings()
            {
                TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple,
                TypeNameHandling = TypeNameHandling.All
            };
            ModuleInfo[] mds = ModuleManager.Modules;
            // One slot per module; modules skipped below leave null, which Parse passes over.
            AssemblyLocalizationGroup[] locs = new AssemblyLocalizationGroup[mds.Length];
            DirectoryInfo baseDir;
            DirectoryInfo[] langDirs;
            CultureLocalization[] list;
            for (int m = 0; m < mds.Length; m++)
            {
                ModuleInfo md = mds[m];
                Assembly assembly = md.EntryAssembly;
                string baseDirStr = GetBaseDir(md);
                baseDir = new DirectoryInfo(baseDirStr);
                if (!baseDir.Exists)
                {
                    continue;
                }
                // Each subfolder name is read as a culture name, e.g. zh-CN.
                langDirs = baseDir.GetDirectories();
                if (langDirs == null || langDirs.Length == 0)
                {
                    continue;
                }
                // Culture folders skipped below leave null slots, which ToArrayNotNull removes.
                list = new CultureLocalization[langDirs.Length];
                for (int i = 0; i < langDirs.Length; i++)
                {
                    DirectoryInfo langDir = langDirs[i];
                    DirectoryInfo[] dirs1 = langDir.GetDirectories();
                    if (dirs1 == null || dirs1.Length == 0)
                    {
                        continue;
                    }

                    // Only the String subfolder holds text files; other subfolders are ignored.
                    DirectoryInfo dir = dirs1.FirstOrDefault(x => x.Name == "String");
                    string cultureName = langDir.Name;
                    Culture culture;
                    try
                    {
                        // An unknown culture name is logged and its folder skipped instead of
                        // failing the scan.
                        culture = Culture.GetCulture(cultureName);
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"Error GetCulture '{cultureName}' (referenced by language dir '{langDir.FullName}'", ex);
                        continue;
                    }
                    if (dir == null)
                    {
                        continue;
                    }
                    // Only files directly in String are read, not its subfolders.
                    var dirFiles = dir.GetFiles("*.json", SearchOption.TopDirectoryOnly);
                    if (dirFiles == null || dirFiles.Length == 0)
                    {
                        continue;
                    }

                    FileInfo file = dirFiles.FirstOrDefault(m => m.Name == "_Shared.json");
                    LocalizationInfo assemblyLocInfo = file == null ? null : Load(setting, file);

                    // Every other JSON file in the folder becomes a type localization.
                    List<TypeLocalization> ac = TypeLoc(setting, assembly, dirFiles);
                    //CultureLocalization
                    list[i] = new CultureLocalization()
                    {
                        Culture = culture,
                        AssemblyLocalization = Al(assembly, culture, assemblyLocInfo),
                        TypeLocalizations = ac.ToArray()
                    };
                }
                var loc = new AssemblyLocalizationGroup()
                {
                    Assembly = assembly,
                    CultureLocalizations = ToArrayNotNull(list)
                };
                locs[m] = loc;
            }


            return locs;
        }

        private static string GetBaseDir(ModuleInfo md)
        {
            // For a module directory M this gives M/Resource/Localization.
            return System.IO.Path.Combine(md.Directory.FullName, "Resource", "Localization");
        }

        private static AssemblyLocalization? Al(Assembly assembly, Culture culture, LocalizationInfo assemblyLocInfo)
        {
            if (assemblyLocInfo == null)
            {
                return null;
            }

            return new AssemblyLocalization()
            {
                Culture = culture,
                Assembly = assembly,
                Localization = assemblyLocInfo
            };
        }

        private static T[] ToArrayNotNull<T>(T[] array)
        {
            return array.Where(m => m != null).ToArray();
        }
        private static T[] ToArrayNotNull<T>(List<T> array)
        {
            return array.Where(m => m != null).ToArray();

        }
        /// <summary>
        /// Files whose name matches no type are logged and dropped, so the list can be shorter than
        /// files.
        /// </summary>
        private static List<TypeLocalization> TypeLoc(JsonSerializerSettings setting, Assembly assembly, FileInfo[] files)
        {
            var list = new List<TypeLocalization>(files.Length);
            for (int i = 0; i < files.Length; i++)
            {
                var file = files[i];
                var res = CreateTypeLoca(setting, assembly, file, null);
                if (res.HasValue)
                {
                    list.Add(res.Value);
                }
            }

            return list;
        }

        private static TypeLocalization? CreateTypeLoca(JsonSerializerSettings setting, Assembly assembly, FileInfo file, Culture culture)
        {
            string fileName = file.Name;
            // _Shared.json is loaded separately by Scan as the texts for the whole module.
            if (fileName == "_Shared.json")
            {
                return null;
            }
            // Foo.Bar.Baz.json gives type name Foo.Bar.Baz; a nested type needs the + form, e.g.
            // Foo.Outer+Inner.json.
            string typeName = fileName.Substring(0, fileName.Length - ".json".Length);
            // With throwOnError false a missing type yields null instead of an exception.
            var type = assembly.GetType(typeName, false);
            if (type == null)
            {
                logger.Error($"Could not find type '{typeName}' from assembly '{assembly.GetName().Name}' (referenced by language file '{file.FullName}')");
                return null;
            }
            // An empty file still registers the type, with no items; CreateTypeLocalizations then
            // gives it only the shared texts.
            var l = Load(setting, file) ?? new LocalizationInfo();
            return new TypeLocalization()
            {
                Type = type,
                Localization = l,
                Culture = culture,
                Path = " file = " + file.FullName
            };
        }

        private static LocalizationInfo Load(JsonSerializerSettings setting, FileInfo file)
        {
            var text = file.ReadAllText();
            // Null for an empty file; malformed JSON throws from DeserializeObject and fails the
            // whole scan task.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            var l = JsonConvert.DeserializeObject<LocalizationInfo>(text, setting);
            if (l == null)
            {
                return null;
            }

            return l;
        }


    }
}
