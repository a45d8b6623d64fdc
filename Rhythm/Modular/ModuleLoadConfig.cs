/*
 * Settings for a module load. They hold the load tasks, the target application domain, the base,
 * dependency and module directories, the sets of referenced and copied files, and the database
 * type.
 */
using System.IO;

namespace Rhythm.Modular
{
    public class ModuleLoadConfig
    {
        public ModuleLoadTask Tasks { get; set; }

        public AppDomainEx AppDomain { get; set; }
        public DirectoryInfo BaseDirectory { get; set; }
        public DirectoryInfo DependencyDirectory { get; set; }
        public DirectoryInfo ModuleBaseDirectory { get; set; }

        public bool CleanupDependenyDirectory { get; set; }

        public FileSet GlobalReferencedFiles { get; set; }
        public FileSet ModuleReferencedFiles { get; set; }
        public FileSet CopiedBinFiles { get; set; }

        public DatabaseTypeDef DatabaseType { get; set; }
    }
}
