/*
 * Groups the load configuration, the load result and the modules being loaded.
 */
namespace Rhythm.Modular
{
    public class ModuleLoadContext
    {
        public ModuleLoadConfig LoadConfig { get; set; }
        public ModuleLoadResult LoadResult { get; set; }

        public ModuleInfo[] Modules { get; set; }
    }
}
