using System.Collections.Generic;
using System.IO;
using NHibernate;

namespace Rhythm.Data
{
    public static class NHibernateConfigurationUtility
    {
        /// <summary>
        /// Reads an NHibernate configuration file (hibernate-configuration XML).
        /// </summary>
        public static NHibernate.Cfg.Configuration Configure(string path)
        {
            // Checking first gives a FileNotFoundException that names the path.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("NHibernate configuration file not found: " + path, path);
            }
            return new NHibernate.Cfg.Configuration().Configure(path);
        }

        public static NHibernate.Cfg.Configuration Configure(FileInfo file)
        {
            // file must not be null; its full path is used.
            return Configure(file.FullName);
        }

        public static ISessionFactory BuildSessionFactory(NHibernate.Cfg.Configuration configuration)
        {
            return configuration.BuildSessionFactory();
        }

        /// <summary>
        /// Registers the generic repository for each mapped class that has no repository of its
        /// own.
        /// </summary>
        public static void RegisterPersistentClassRepositoryOf(RepositoryManager repositoryManager, DatabaseInstance database, List<FindedComponentTypeInfo> componentTypeInfos)
        {
            // componentTypeInfos is not read here.
            foreach (var classMapping in database.Configuration.ClassMappings)
            {
                var type = classMapping.MappedClass;
                // A type that already has a repository keeps it, and a mapping with no mapped
                // class is skipped.
                if (type != null && !repositoryManager.HasFor(type))
                {
                    repositoryManager.RegisterFor(type);
                }
            }
        }
    }
}
