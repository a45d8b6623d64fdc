/*
 * Outcome of a module load. The indexer reads straight from Modules, and ModuleCount is set on its
 * own.
 */
using System.Threading.Tasks;

namespace Rhythm.Modular
{
    public class ModuleLoadResult
    {
        public ModuleInfo[] Modules { get; set; }
        public int ModuleCount { get; set; }
        public Task PreApplicationStartNonBlockTask { get; set; }

        public ModuleInfo this[int index] => Modules[index];
    }
}
