/*
 * Finds module folders under ModuleBaseDirectory and copies each module's bin files into a shared
 * dependency folder. It then loads each module's entry assembly and its optional database-specific
 * data assembly, and starts background work that loads web reference assemblies and watches the
 * dependency folder. The call chain is InitializeAsync() building a ModuleLoadConfig, then
 * InitializeAsync(config), Initialize and Load, which runs FindModulesAsync, SetupModulesAsync and
 * LoadModules in that order. ModuleLoadTask carries the dependency-folder cleanup or pre-listing
 * task that Load starts and SetupModulesAsync awaits, so that work overlaps module discovery.
 */
using Rhythm.IO;
using Rhythm.Logging;
using Rhythm.Reflection;
using Rhythm.Startup;
using Rhythm.Threading.Tasks;
using Rhythm.Web;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Rhythm.Modular
{
    public static class ModuleLoader
    {
        /// <summary>
        /// The logger category is the ModuleManager type, not this class; InitializeAsync() assigns
        /// the same value again.
        /// </summary>
        private static ILogger logger = Log.For(typeof(ModuleManager));

        public static async Task<ModuleLoadResult> InitializeAsync()
        {
            logger = Log.For(typeof(ModuleManager));
            AppDomainEx domain = AppDomainEx.CurrentDomain;
            string baseDirectory = domain.BaseDirectory;
            DirectoryInfo baseDirectoryInfo = new DirectoryInfo(baseDirectory);
            // Files beside the assembly that holds ModuleManager form the global set. A module
            // file whose name is in this set is found here first and is not copied into the
            // dependency folder. The set is null when that folder is missing or empty.
            FileSet globalReferencedFiles = FindGlobalReferencedFiles(new DirectoryInfo(Path.GetDirectoryName(typeof(ModuleManager).Assembly.Location)));
            DirectoryInfo dependencyDirectory = new DirectoryInfo(Path.Combine(baseDirectory, "Storage/Dependency"));
            ModuleLoadTask tasks = new ModuleLoadTask();
            object dbType;
            // Database type precedence: a non-null "dbType" entry in Rhythm.Environment.Items,
            // then the Rhythm.Data.DbType app setting, then "MySql". With neither set, a module
            // named Blog looks for a data assembly named from "Blog.Data.MySql".
            if (!Rhythm.Environment.Items.TryGetValue("dbType", out dbType) || dbType == null)
            {
                string configuredDbType = ConfigurationManager.AppSettings["Rhythm.Data.DbType"];
                if (!string.IsNullOrEmpty(configuredDbType))
                {
                    dbType = configuredDbType;
                }
                else
                {
                    dbType = "MySql";
                }
            }
            // The default setup keeps existing dependency files (CleanupDependenyDirectory is
            // false), so Load only pre-lists them, and only when the folder already exists.
            return await InitializeAsync(new ModuleLoadConfig
            {
                AppDomain = domain,
                Tasks = tasks,
                DependencyDirectory = dependencyDirectory,
                BaseDirectory = baseDirectoryInfo,
                GlobalReferencedFiles = globalReferencedFiles,
                ModuleReferencedFiles = FileSetUtility.CreateFileSet(100, true),
                ModuleBaseDirectory = new DirectoryInfo(Path.Combine(baseDirectory, "Modules")),
                DatabaseType = new CustomDatabaseTypeDef { Name = dbType.ToString() },
                CleanupDependenyDirectory = false
            });
        }

        public static async Task<ModuleLoadResult> InitializeAsync(ModuleLoadConfig loadConfig)
        {
            return await Initialize(new ModuleLoadContext { LoadConfig = loadConfig });
        }

        /// <summary>
        /// Stores the result and its module array back on the context, so the context passed in
        /// reflects the outcome once the await finishes.
        /// </summary>
        public static async Task<ModuleLoadResult> Initialize(ModuleLoadContext loadContext)
        {
            ModuleLoadResult result = await Load(loadContext);
            loadContext.LoadResult = result;
            loadContext.Modules = result.Modules;
            return result;
        }

        public static async Task<ModuleLoadResult> Load(ModuleLoadContext loadContext)
        {
            ModuleLoadConfig loadConfig = loadContext.LoadConfig;
            ModuleLoadTask tasks = loadConfig.Tasks;
            AppDomainEx domain = loadConfig.AppDomain;
            // Under a unit test host, the DataDirectory value is pointed at App_Data under the
            // base directory before any module work starts.
            if (Rhythm.Runtime.IsUnitTest)
            {
                domain.SetData("DataDirectory", Path.Combine(domain.BaseDirectory, "App_Data"));
            }
            DirectoryInfo dependenyDirectory = loadConfig.DependencyDirectory;
            bool dependencyDirectoryExists = dependenyDirectory.Exists;
            // Cleanup and pre-listing exclude each other. Both start as background tasks that
            // overlap with FindModulesAsync, and SetupModulesAsync awaits whichever one was
            // started before it touches the folder. Pre-listing is skipped when the folder does
            // not exist yet.
            if (loadConfig.CleanupDependenyDirectory)
            {
                tasks.DependenyDirectoryCleanup = Task.Factory.StartNew(() =>
                {
                    foreach (FileInfo file in dependenyDirectory.GetFiles())
                    {
                        TryDeleteFile(file);
                    }
                });
            }
            else if (dependencyDirectoryExists)
            {
                // Maps each file name in the top level of the folder to its FileInfo. Names are
                // unique within one folder, so ToDictionary cannot meet a duplicate key.
                tasks.DependenyPreLoadFiles = Task.Factory.StartNew(() =>
                    dependenyDirectory.GetFiles("*.*", SearchOption.TopDirectoryOnly).ToDictionary(x => x.Name, x => x));
            }
            List<ModuleSetupInformation> moduleSetups = await FindModulesAsync(loadContext);
            // When no module folders are found, the result is empty, with ModuleCount 0 and no
            // background task. SetupModulesAsync never runs in that case, so a started cleanup or
            // pre-listing task is left unawaited.
            if (moduleSetups == null || moduleSetups.Count == 0)
            {
                return new ModuleLoadResult { Modules = new ModuleInfo[0] };
            }
            await SetupModulesAsync(loadContext, moduleSetups);
            IList<Task<ModuleInfo>> loadTasks = LoadModules(loadContext, moduleSetups);
            if (loadTasks == null)
            {
                return new ModuleLoadResult { Modules = new ModuleInfo[0] };
            }
            // Task.WhenAll returns results in the order of loadTasks. Any load failure surfaces
            // here and ends Load with that exception.
            ModuleInfo[] modules = await Task.WhenAll(loadTasks);
            // The web-reference loading and file watching run on the thread pool without being
            // awaited; the task is handed back in the result for the caller to observe.
            Task nonBlockTask = Task.Run(() => PreApplicationStartNonBlockTask(loadContext, dependenyDirectory, modules));
            return new ModuleLoadResult
            {
                Modules = modules,
                ModuleCount = modules == null ? 0 : modules.Length,
                PreApplicationStartNonBlockTask = nonBlockTask
            };
        }

        /// <summary>
        /// Skips web reference loading under unit tests and uses the Mono variant on Mono; the
        /// returned assembly sets are discarded. The dependency-folder watcher starts in every
        /// case, and one synchronizer starts per module when modules is not null.
        /// </summary>
        private static void PreApplicationStartNonBlockTask(ModuleLoadContext loadContext, DirectoryInfo dependenyDirectory, ModuleInfo[] modules)
        {
            bool isMono = Rhythm.Runtime.IsMono;
            bool isUnitTest = Rhythm.Runtime.IsUnitTest;
            if (modules != null && !isUnitTest)
            {
                if (isMono)
                {
                    LoadWebReferenceAssembliesMono(loadContext, modules);
                }
                else
                {
                    LoadWebReferenceAssembliesNormal(loadContext, modules);
                }
            }
            // The hash snapshot is built in the background, and the change handler waits for it,
            // so early change events block until it completes.
            Task<FileHashComparer> depedencyFileHashComparerTask = CreateDepedencyFileHashComparer(dependenyDirectory);
            FileChangeWatcher watcher = new FileChangeWatcher(dependenyDirectory, "*.dll");
            // The handler ignores the bool returned by ShouldUnloadAppDomain.
            watcher.Changed += (sender, e) => ShouldUnloadAppDomain(e, depedencyFileHashComparerTask);
            watcher.Start();
            if (modules != null)
            {
                for (int index = 0; index < modules.Length; index++)
                {
                    new ModuleFileChangeSynchronizer(modules[index], dependenyDirectory).Start();
                }
            }
        }

        /// <summary>
        /// Every change first publishes a DependenyFileSystemChangeEvent on the default event bus,
        /// even when no unload follows. With no web root, nothing is unloaded.
        /// </summary>
        private static bool ShouldUnloadAppDomain(FileSystemEventArgs e, Task<FileHashComparer> depedencyFileHashComparerTask)
        {
            DependenyFileSystemChangeEvent changeEvent = new DependenyFileSystemChangeEvent { FileSystemEventArgs = e };
            EventBus.Default.Publish(changeEvent);
            if (HttpRuntimeEx.Default.WebRoot == null)
            {
                return false;
            }
            if (e.FullPath.StartsWith("._", StringComparison.Ordinal))
            {
                return false;
            }
            // Blocks the watcher callback until the snapshot exists.
            if (!depedencyFileHashComparerTask.IsCompleted)
            {
                depedencyFileHashComparerTask.Wait();
            }
            // When the comparer reports the changed file equal to its snapshot, the event is
            // ignored. An exception here is swallowed and the code falls through to the unload, so
            // a failed comparison counts as a change.
            try
            {
                if (depedencyFileHashComparerTask.Result.AreEqual(e.FullPath))
                {
                    return false;
                }
            }
            catch (Exception)
            {
            }
            // Logs the changed path and change type, then unloads the web application's app
            // domain.
            logger.Info(StringUtility.Format("程序集发生变更，{0} 被 {1}，重启网站.", new[] { e.FullPath, e.ChangeType.ToString() }));
            HttpRuntimeEx.Default.UnloadAppDomain();
            return true;
        }

        /// <summary>
        /// Falls back in three steps and returns true as soon as one succeeds. First it deletes.
        /// Then it renames in the same folder to "delete-fail-rename-" + a 32-hex-digit Guid + the
        /// name + ".del", so a.dll becomes delete-fail-rename-&lt;guid&gt;a.dll.del, which frees
        /// the original name. Then, off Mono, it starts a "cmd /c del /f /q" process; that step
        /// counts as success once the process starts, without waiting for it to finish. False is
        /// returned only after every attempt failed, with all errors logged together.
        /// </summary>
        private static bool TryDeleteFile(FileInfo file)
        {
            try
            {
                file.Delete();
                return true;
            }
            catch (Exception deleteError)
            {
                string renamedPath = Path.Combine(file.DirectoryName, "delete-fail-rename-" + Guid.NewGuid().ToString("N") + file.Name + ".del");
                try
                {
                    file.MoveTo(renamedPath);
                    logger.Info("Error delete file '" + file.FullName + "' error:" + deleteError.Message + ", rename to '" + renamedPath + "'success", deleteError);
                    return true;
                }
                catch (Exception renameError)
                {
                    if (Rhythm.Runtime.IsMono)
                    {
                        logger.Error("Error delete file '" + file.FullName + "' error:" + deleteError.Message + ", then try rename to '" + renamedPath + "' also error:" + renameError.Message,
                            new AggregateException(deleteError, renameError));
                        return false;
                    }
                    try
                    {
                        System.Diagnostics.Process.Start("cmd", "/c del /f /q \"" + file.FullName + "\"");
                        logger.Info("force delete file '" + file.FullName + "' by cmd");
                        return true;
                    }
                    catch (Exception commandError)
                    {
                        logger.Error("Error delete file '" + file.FullName + "' error:" + deleteError.Message + ", then try rename to '" + renamedPath + "' also error:" + renameError.Message + ",then try run del command also error:" + commandError.Message,
                            new AggregateException(deleteError, renameError, commandError));
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Records the files in the dependency folder on a lowest-priority task. Because it is
        /// created after Load has awaited SetupModulesAsync, this snapshot includes the copied
        /// module files.
        /// </summary>
        private static async Task<FileHashComparer> CreateDepedencyFileHashComparer(DirectoryInfo dependenyDirectory)
        {
            return await Task.Factory.StartNewLowestPriority(() =>
            {
                FileHashComparer comparer = new FileHashComparer();
                comparer.AddRange(dependenyDirectory.GetFiles());
                return comparer;
            });
        }

        /// <summary>
        /// The Mono path reads each module's web config references. A failure in one module is
        /// logged and the rest still load; modules with no Web folder return null and add nothing.
        /// </summary>
        private static HashSet<Assembly> LoadWebReferenceAssembliesMono(ModuleLoadContext loadContext, ModuleInfo[] modules)
        {
            bool isDriveIgnoreCase = FileUtility.IsDriveIgnoreCase;
            int count = modules.Length;
            HashSet<Assembly> assemblies = new HashSet<Assembly>();
            for (int index = 0; index < count; index++)
            {
                ModuleInfo module = modules[index];
                try
                {
                    HashSet<Assembly> moduleAssemblies = LoadWebConfigReferenceAssemblies(module, isDriveIgnoreCase);
                    if (moduleAssemblies == null || moduleAssemblies.Count == 0)
                    {
                        continue;
                    }
                    foreach (Assembly assembly in moduleAssemblies)
                    {
                        assemblies.Add(assembly);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Error LoadWebConfigReferenceAssemblies for module " + module.Name, ex);
                }
            }
            return assemblies;
        }

        /// <summary>
        /// Adds each module's entry assembly and the assemblies it directly references. Unlike the
        /// Mono path there is no per-module catch, so one failure ends the background task.
        /// </summary>
        private static HashSet<Assembly> LoadWebReferenceAssembliesNormal(ModuleLoadContext loadContext, ModuleInfo[] modules)
        {
            if (modules == null)
            {
                return null;
            }
            int count = modules.Length;
            HashSet<Assembly> assemblies = new HashSet<Assembly>();
            for (int index = 0; index < count; index++)
            {
                ModuleInfo module = modules[index];
                Assembly entryAssembly = module.EntryAssembly;
                assemblies.Add(entryAssembly);
                AssemblyName[] references = entryAssembly.GetReferencedAssemblies();
                if (references != null)
                {
                    for (int refIndex = 0; refIndex < references.Length; refIndex++)
                    {
                        Assembly reference = LoadAssembly(references[refIndex], module);
                        assemblies.Add(reference);
                    }
                }
            }
            return assemblies;
        }

        private static HashSet<Assembly> LoadWebConfigReferenceAssemblies(ModuleInfo md, bool isDriveIgnoreCase)
        {
            // Only modules with a Web subfolder take part.
            DirectoryInfo webDirectory = new DirectoryInfo(Path.Combine(md.Directory.FullName, "Web"));
            if (!webDirectory.Exists)
            {
                return null;
            }
            HashSet<Assembly> assemblies = new HashSet<Assembly>();
            Assembly entryAssembly = md.EntryAssembly;
            assemblies.Add(entryAssembly);
            AssemblyName[] references = entryAssembly.GetReferencedAssemblies();
            if (references != null)
            {
                for (int index = 0; index < references.Length; index++)
                {
                    assemblies.Add(LoadAssembly(references[index], md));
                }
            }
            // On a case-insensitive drive, "Web.config" matches any casing. Otherwise the pattern
            // "?eb.config" accepts any first letter and the check below keeps only W or w, so
            // Web.config and web.config pass while Xeb.config is dropped. Config files in all
            // subfolders are read.
            FileInfo[] configFiles = webDirectory.GetFiles(isDriveIgnoreCase ? "Web.config" : "?eb.config", SearchOption.AllDirectories);
            if (configFiles != null && configFiles.Length != 0)
            {
                for (int index = 0; index < configFiles.Length; index++)
                {
                    FileInfo configFile = configFiles[index];
                    if (isDriveIgnoreCase || configFile.Name[0] == 'W' || configFile.Name[0] == 'w')
                    {
                        XmlDocument document = new XmlDocument();
                        // A null XmlResolver stops the parser from fetching external resources
                        // such as DTDs.
                        document.XmlResolver = null;
                        using (FileStream stream = configFile.OpenRead())
                        {
                            try
                            {
                                // A parse error is logged and the document stays empty, so
                                // SelectNodes finds no nodes and the file adds nothing.
                                document.Load(stream);
                            }
                            catch (Exception ex)
                            {
                                logger.Error("Error Load module Web.config file '" + configFile.FullName + "' error:" + ex.Message, ex);
                            }
                        }
                        // Each add element under system.web/compilation/assemblies names an
                        // assembly in its assembly attribute; empty or missing values are skipped.
                        XmlNodeList nodes = document.SelectNodes("//system.web/compilation/assemblies/add");
                        if (nodes != null && nodes.Count != 0)
                        {
                            for (int nodeIndex = 0; nodeIndex < nodes.Count; nodeIndex++)
                            {
                                XmlAttribute attribute = nodes[nodeIndex].Attributes["assembly"];
                                if (attribute != null)
                                {
                                    string assemblyString = attribute.Value;
                                    if (!string.IsNullOrEmpty(assemblyString))
                                    {
                                        Assembly assembly = LoadAssembly(assemblyString, configFile);
                                        assemblies.Add(assembly);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return assemblies;
        }

        /// <summary>
        /// Reports the referrer as "module &lt;name&gt;" and passes true as the third argument of
        /// AssemblyLoader.Load; the FileInfo overload passes the config file instead.
        /// </summary>
        private static Assembly LoadAssembly(AssemblyName asmName, ModuleInfo referencedBy)
        {
            return LoadAssembly(asmName.FullName, "module " + referencedBy.Name);
        }

        private static Assembly LoadAssembly(string assemblyString, FileInfo referencedBy)
        {
            return AssemblyLoader.Load(assemblyString, referencedBy);
        }

        private static Assembly LoadAssembly(string assemblyString, string referencedBy)
        {
            return AssemblyLoader.Load(assemblyString, referencedBy, true);
        }

        /// <summary>
        /// Returns null when the module base folder is missing or has no subfolders. Each subfolder
        /// is resolved in parallel partitions. Folders that are not modules yield null and
        /// RemoveNull drops them, so an all-null outcome becomes an empty list.
        /// </summary>
        private static async Task<List<ModuleSetupInformation>> FindModulesAsync(ModuleLoadContext loadContext)
        {
            ModuleLoadConfig loadConfig = loadContext.LoadConfig;
            DirectoryInfo moduleBaseDirectory = loadConfig.ModuleBaseDirectory;
            if (!moduleBaseDirectory.Exists)
            {
                return null;
            }
            DirectoryInfo[] moduleDirectories = moduleBaseDirectory.GetDirectories();
            if (moduleDirectories == null || moduleDirectories.Length == 0)
            {
                return null;
            }
            IList<Task<ModuleSetupInformation>> resolveTasks = ParallelUtility.PartitionExecute<DirectoryInfo, ModuleSetupInformation>(
                moduleDirectories,
                (dir, i, j) => ResolveModuleAsync(loadContext.LoadConfig, dir),
                null);
            return RemoveNull(await Task.WhenAll(resolveTasks));
        }

        private static async Task<ModuleSetupInformation> ResolveModuleAsync(ModuleLoadConfig loadCfg, DirectoryInfo moduleDirectory)
        {
            // Runs ResolveModule on a highest-priority task.
            return await Task.Factory.StartNewHighestPriority(() => ResolveModule(loadCfg, moduleDirectory));
        }

        /// <summary>
        /// A folder counts as a module only if it has a non-empty bin subfolder and an entry file
        /// whose name FileSetUtility.OfDllName builds from the folder name.
        /// </summary>
        private static ModuleSetupInformation ResolveModule(ModuleLoadConfig loadCfg, DirectoryInfo moduleDirectory)
        {
            string moduleName = moduleDirectory.Name;
            DirectoryInfo binDirectory = new DirectoryInfo(Path.Combine(moduleDirectory.FullName, "bin"));
            if (!binDirectory.Exists)
            {
                return null;
            }
            FileInfo[] binFiles = binDirectory.GetFiles();
            if (binFiles == null || binFiles.Length == 0)
            {
                return null;
            }
            FileSet referencedFiles = FileSetUtility.CreateFileSet(binFiles, true);
            string entryDllName = FileSetUtility.OfDllName(moduleName);
            // The global set is searched before the module's own bin files, so a copy shipped with
            // the host wins over the module's.
            FileInfoExtra entryAssemblyFile = loadCfg.GlobalReferencedFiles?.Find(entryDllName) ?? referencedFiles.Find(entryDllName);
            if (entryAssemblyFile == null)
            {
                return null;
            }
            // The data assembly is optional. For folder Blog and database type MySql, the name
            // comes from "Blog.Data.MySql"; a null DataAssemblyFile means LoadModules loads no
            // data assembly.
            string dataDllName = FileSetUtility.OfDllName(moduleName + ".Data." + loadCfg.DatabaseType.Name);
            FileInfoExtra dataAssemblyFile = loadCfg.GlobalReferencedFiles?.Find(dataDllName) ?? referencedFiles.Find(dataDllName);
            return new ModuleSetupInformation
            {
                Name = moduleName,
                EntryAssemblyFile = entryAssemblyFile,
                DataAssemblyFile = dataAssemblyFile,
                Directory = moduleDirectory,
                BinDirectory = binDirectory,
                ReferencedFiles = referencedFiles
            };
        }

        private static async Task SetupModulesAsync(ModuleLoadContext loadContext, List<ModuleSetupInformation> moduleSetups)
        {
            ModuleLoadConfig loadCfg = loadContext.LoadConfig;
            ModuleLoadTask tasks = loadCfg.Tasks;
            DirectoryInfo dependencyDirectory = loadCfg.DependencyDirectory;
            string dependencyDirectoryPath = dependencyDirectory.FullName;
            // The merged file list is built before waiting for cleanup, since it only reads the
            // module bin folders.
            FileSet moduleReferencedFiles = AggregateModuleReferencedFiles(loadCfg, moduleSetups);
            if (loadCfg.CleanupDependenyDirectory && tasks.DependenyDirectoryCleanup != null && !tasks.DependenyDirectoryCleanup.IsCompleted)
            {
                await tasks.DependenyDirectoryCleanup;
            }
            // Existence is checked after cleanup; cleanup deletes files only, so the folder itself
            // survives it.
            bool dependencyDirectoryExists = dependencyDirectory.Exists;
            if (!dependencyDirectoryExists)
            {
                dependencyDirectory.Create();
            }
            Task<Dictionary<string, FileInfo>> preLoadTask = loadCfg.Tasks.DependenyPreLoadFiles;
            Dictionary<string, FileInfo> existingFiles;
            // The pre-list is used only when the folder existed; otherwise every file is treated
            // as new.
            if (dependencyDirectoryExists && preLoadTask != null)
            {
                existingFiles = await preLoadTask;
            }
            else
            {
                existingFiles = null;
            }
            int count = moduleReferencedFiles.Count;
            ParallelUtility.GetPartitionCount(count, null);
            List<KeyValuePair<FileInfo, DestFileInfo>> copyItems = new List<KeyValuePair<FileInfo, DestFileInfo>>(count);
            for (int index = 0; index < count; index++)
            {
                FileInfoExtra file = moduleReferencedFiles[index];
                string fileName = file.Name;
                // Files also present in the global set are skipped and used from the host folder.
                // A name already in the dependency folder reuses its listed FileInfo, so
                // CopyToDepedency can compare timestamps; a new name gets only a target path and
                // Exists false.
                if (loadCfg.GlobalReferencedFiles is null || !loadCfg.GlobalReferencedFiles.Contains(fileName))
                {
                    DestFileInfo destFileInfo = default(DestFileInfo);
                    FileInfo existingFile;
                    if (existingFiles != null && existingFiles.TryGetValue(fileName, out existingFile))
                    {
                        destFileInfo.DestFile = existingFile;
                        destFileInfo.Exists = existingFile.Exists;
                    }
                    else
                    {
                        destFileInfo.DestPath = Path.Combine(dependencyDirectoryPath, fileName);
                        destFileInfo.Exists = false;
                    }
                    copyItems.Add(new KeyValuePair<FileInfo, DestFileInfo>((FileInfo)file, destFileInfo));
                }
            }
            // Copies run in parallel partitions on highest-priority threads. A failed copy throws
            // from CopyToDepedency, and Task.WhenAll rethrows it, ending module loading.
            IList<Task<bool>> copyTasks = ParallelUtility.PartitionExecute<KeyValuePair<FileInfo, DestFileInfo>, bool>(
                copyItems,
                (item, i, j) => Task.Factory.StartNew(() => CopyToDepedency((FileInfoExtra)item.Key, item.Value), ThreadPriority.Highest),
                null);
            await Task.WhenAll(copyTasks);
        }

        /// <summary>
        /// Returns true when the file was copied and false when the existing copy was kept.
        /// </summary>
        private static bool CopyToDepedency(FileInfoExtra file, DestFileInfo destFileInfo)
        {
            FileInfo destFile = destFileInfo.DestFile;
            string destPath = destFileInfo.DestPath ?? destFile.FullName;
            Exception resolveError = null;
            // For a file that was already present, a fresh FileInfo reads its current state, and a
            // matching LastWriteTime leaves that copy alone. A failure to build the FileInfo is
            // kept in resolveError for the error path below.
            if (destFileInfo.Exists.HasValue && destFileInfo.Exists.Value)
            {
                try
                {
                    destFile = new FileInfo(destPath);
                }
                catch (Exception ex)
                {
                    destFile = null;
                    resolveError = ex;
                }
                if (resolveError == null && destFile.Exists && file.File.LastWriteTime == destFile.LastWriteTime)
                {
                    return false;
                }
            }
            try
            {
                file.CopyTo(destPath, true);
            }
            catch (Exception copyError)
            {
                // When the copy fails but a target exists, an identical MD5 keeps the existing
                // copy. Otherwise the target is deleted or renamed away by TryDeleteFile and the
                // copy is tried once more. The result of TryDeleteFile is not checked, so a failed
                // delete shows up as a failed re-copy.
                if (resolveError != null || (destFile != null && destFile.Exists))
                {
                    if (resolveError == null && FileUtility.GetMD5Code(destFile) == file.GetMD5Code())
                    {
                        return false;
                    }
                    try
                    {
                        TryDeleteFile(destFile);
                    }
                    catch (Exception deleteError)
                    {
                        string deleteMessage = StringUtility.Format("Error copy module refenenced assembly from module bin path '{0}' to dependency path '{1}'," + copyError.Message + " then try delete also error:" + deleteError.Message, new[] { file.FullName, destPath });
                        logger.Error(deleteMessage, copyError);
                        throw new IOException(deleteMessage);
                    }
                    try
                    {
                        file.CopyTo(destPath, true);
                    }
                    catch (Exception recopyError)
                    {
                        string recopyMessage = StringUtility.Format("Error copy module refenenced assembly from module bin path '{0}' to dependency path '{1}' (try delete success,but re-copy failed)" + recopyError.Message, new[] { file.FullName, destPath });
                        logger.Error(recopyMessage, recopyError);
                        throw new IOException(recopyMessage);
                    }
                    return true;
                }
                // With no existing target, the copy error is logged and rethrown as an IOException
                // carrying both paths.
                string message = StringUtility.Format("Error copy module refenenced assembly from module bin path '{0}' to dependency path '{1}'," + copyError.Message, new[] { file.FullName, destPath });
                logger.Error(message, copyError);
                throw new IOException(message);
            }
            return true;
        }

        /// <summary>
        /// Loads the entry assembly by the module name and the data assembly by its file name
        /// without extension. Each module loads on a highest-priority task in parallel partitions,
        /// and the loader gets no referrer.
        /// </summary>
        private static IList<Task<ModuleInfo>> LoadModules(ModuleLoadContext loadContext, List<ModuleSetupInformation> moduleSetups)
        {
            return ParallelUtility.PartitionExecute<ModuleSetupInformation, ModuleInfo>(
                moduleSetups,
                (ms, i, j) => Task.Factory.StartNewHighestPriority(() =>
                {
                    Assembly entryAssembly = AssemblyLoader.Load(ms.Name, (string)null, true);
                    ModuleInfo module = new ModuleInfo(ms) { EntryAssembly = entryAssembly };
                    if (ms.DataAssemblyFile != null)
                    {
                        Assembly dataAssembly = AssemblyLoader.Load(Path.GetFileNameWithoutExtension(ms.DataAssemblyFile.Name), (string)null, true);
                        module.DataAssembly = dataAssembly;
                    }
                    return module;
                }),
                null);
        }

        /// <summary>
        /// Merges the bin files of all modules into one set keyed by file name, leaving out files
        /// in the global set. When two modules ship the same name, the candidate replaces the kept
        /// file only when ConflictAssemblyArbitrate.Compare(existing, candidate) is below zero. For
        /// example, if modules A then B both hold X.dll, A's copy is kept unless the comparison
        /// ranks it below B's.
        /// </summary>
        private static FileSet AggregateModuleReferencedFiles(ModuleLoadConfig loadCfg, List<ModuleSetupInformation> moduleSetups)
        {
            FileSet globalFiles = loadCfg.GlobalReferencedFiles;
            FileSet aggregated = FileSetUtility.CreateFileSet(loadCfg.ModuleReferencedFiles.Count, true);
            for (int index = 0; index < moduleSetups.Count; index++)
            {
                FileSet referencedFiles = moduleSetups[index].ReferencedFiles;
                if (!(referencedFiles is null) && referencedFiles.Count != 0)
                {
                    for (int fileIndex = 0; fileIndex < referencedFiles.Count; fileIndex++)
                    {
                        FileInfoExtra file = referencedFiles[fileIndex];
                        if (globalFiles is null || !globalFiles.Contains(file))
                        {
                            FileInfoExtra existing;
                            if (aggregated.TryGet(file.Name, out existing))
                            {
                                if (ConflictAssemblyArbitrate.Compare((FileInfo)existing, (FileInfo)file) < 0)
                                {
                                    aggregated[file.Name] = file;
                                }
                            }
                            else
                            {
                                aggregated.Add(referencedFiles[fileIndex]);
                            }
                        }
                    }
                }
            }
            return aggregated;
        }

        /// <summary>
        /// Returns null when the folder is missing or empty; callers test for null before using the
        /// set.
        /// </summary>
        private static FileSet FindGlobalReferencedFiles(DirectoryInfo binDirectory)
        {
            if (!binDirectory.Exists)
            {
                return null;
            }
            FileInfo[] files = binDirectory.GetFiles("*.*");
            if (files == null || files.Length == 0)
            {
                return null;
            }
            return FileSetUtility.CreateFileSet(files, true);
        }

        /// <summary>
        /// Returns null for a null or empty array, otherwise a list without null entries in the
        /// original order. The object cast lets the null test compile for any TElement.
        /// </summary>
        private static List<TElement> RemoveNull<TElement>(TElement[] collection)
        {
            if (collection == null || collection.Length == 0)
            {
                return null;
            }
            List<TElement> result = new List<TElement>(collection.Length);
            for (int index = 0; index < collection.Length; index++)
            {
                if ((object)collection[index] != null)
                {
                    result.Add(collection[index]);
                }
            }
            return result;
        }

        /// <summary>
        /// The target of one copy: either DestFile, an already listed file in the dependency
        /// folder, or DestPath, the path for a new one. SetupModulesAsync sets Exists in both
        /// cases.
        /// </summary>
        private struct DestFileInfo
        {
            public FileInfo DestFile;
            public string DestPath;
            public bool? Exists;
        }
    }

    /// <summary>
    /// Background tasks started in Load and awaited in SetupModulesAsync. Load sets at most one of
    /// them, and none when cleanup is off and the folder does not yet exist.
    /// </summary>
    public class ModuleLoadTask
    {
        public Task DependenyDirectoryCleanup { get; set; }

        public Task<Dictionary<string, FileInfo>> DependenyPreLoadFiles { get; set; }
    }
}
