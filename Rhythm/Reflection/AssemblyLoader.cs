using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace Rhythm.Reflection
{
    /// <summary>
    /// Loads assemblies by name: one already loaded, else the copy that module loading put in
    /// Storage/Dependency under the content root, else the runtime's own.
    /// </summary>
    public static class AssemblyLoader
    {
        private static int resolverAdded;

        public static Assembly Load(string assemblyString, FileInfo referencedBy)
        {
            return Load(assemblyString, referencedBy?.FullName, true);
        }

        public static Assembly Load(string assemblyString, string referencedBy, bool throwOnError)
        {
            if (System.Threading.Interlocked.Exchange(ref resolverAdded, 1) == 0)
            {
                AssemblyLoadContext.Default.Resolving += (context, name) => LoadFromDependency(name);
            }
            AssemblyName name;
            try
            {
                name = new AssemblyName(assemblyString);
            }
            catch (Exception ex)
            {
                if (throwOnError)
                {
                    throw new AssemblyNotFoundException("Invalid assembly name '" + assemblyString + "'" + ReferencedBy(referencedBy), ex);
                }
                return null;
            }
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => string.Equals(x.GetName().Name, name.Name, StringComparison.OrdinalIgnoreCase))
                ?? LoadFromDependency(name);
            if (assembly != null)
            {
                return assembly;
            }
            try
            {
                return AssemblyLoadContext.Default.LoadFromAssemblyName(name);
            }
            catch (Exception ex)
            {
                if (throwOnError)
                {
                    throw new AssemblyNotFoundException(assemblyString, "Error load assembly " + assemblyString + ReferencedBy(referencedBy) + ": " + ex.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Loads the copy in Storage/Dependency from its bytes, so the file stays free to be
        /// replaced.
        /// </summary>
        private static Assembly LoadFromDependency(AssemblyName name)
        {
            var path = GetDependencyPath(name.Name);
            if (!File.Exists(path))
            {
                return null;
            }
            using (var stream = new MemoryStream(File.ReadAllBytes(path)))
            {
                return AssemblyLoadContext.Default.LoadFromStream(stream);
            }
        }

        /// <summary>
        /// The copy of an assembly that module loading put in Storage/Dependency under the content
        /// root.
        /// </summary>
        public static string GetDependencyPath(string assemblyName)
        {
            var baseDirectory = AppDomainEx.CurrentDomain?.BaseDirectory ?? AppContext.BaseDirectory;
            return Path.Combine(baseDirectory, "Storage", "Dependency", assemblyName + ".dll");
        }

        private static string ReferencedBy(string referencedBy)
        {
            return referencedBy == null ? "" : " (referenced by " + referencedBy + ")";
        }
    }
}
