namespace Rhythm.Modular
{
    /// <summary>
    /// The modules loaded at start. The folder of this class's assembly holds the files shared by
    /// all modules.
    /// </summary>
    public static class ModuleManager
    {
        public static ModuleInfo[] Modules { get; set; }
    }
}
