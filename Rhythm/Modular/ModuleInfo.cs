using System;
using System.IO;
using System.Reflection;
using Rhythm.IO;

namespace Rhythm.Modular
{
    /// <summary>
    /// What was found in a module's folder before it was loaded.
    /// </summary>
    public class ModuleSetupInformation
    {
        public string Name { get; set; }

        public FileInfoExtra EntryAssemblyFile { get; set; }

        public FileInfoExtra DataAssemblyFile { get; set; }

        public DirectoryInfo Directory { get; set; }

        public DirectoryInfo BinDirectory { get; set; }

        public FileSet ReferencedFiles { get; set; }
    }

    /// <summary>
    /// A loaded module: its folder and its entry and data assemblies.
    /// </summary>
    public class ModuleInfo
    {
        public ModuleInfo(ModuleSetupInformation setupInformation)
        {
            SetupInformation = setupInformation ?? throw new ArgumentNullException(nameof(setupInformation));
            // The module's files are hashed now, as loaded, so a later change of them can be told.
            var files = setupInformation.ReferencedFiles;
            for (int i = 0; i < (files?.Count ?? 0); i++)
            {
                files[i].GetMD5CodeAsync();
            }
        }

        public ModuleSetupInformation SetupInformation { get; }

        public string Name => SetupInformation.Name;

        public DirectoryInfo Directory => SetupInformation.Directory;

        public DirectoryInfo BinDirectory => SetupInformation.BinDirectory;

        public Assembly EntryAssembly { get; set; }

        public Assembly DataAssembly { get; set; }
    }
}
