/*
 * Pairs a virtual path with a physical path and records whether the virtual path is rooted,
 * meaning it starts with "~" or "/".
 */
namespace Rhythm.Web
{
    /// <summary>
    /// 特定虚拟路径。格式比如/Accounts/Info或~/Accounts/Info
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Path = {Path},PhysicalPath = {PhysicalPath},IsSpecific = {IsSpecific}")]
    public struct VirtualPath
    {
        public VirtualPath(string virtualPath, string path)
        {
            this.Path = virtualPath;
            this.PhysicalPath = path;
            // IsSpecific is computed once here; assigning Path afterwards does not update it,
            // because these are plain public fields.
            this.IsSpecific = IsSpecificPath(virtualPath);
        }

        /// <summary>
        /// 是否是特定的虚拟路径
        /// </summary>
        /// <param name="name">格式比如"/Accounts/Info"或"~/Accounts/Info"</param>
        /// <returns></returns>
        public static bool IsSpecificPath(string name)
        {
            // Null and empty give false. For example, "~/Accounts/Info" and "/Accounts" give true,
            // while "Accounts/Info" gives false.
            if (name == null || name.Length == 0)
            {
                return false;
            }
            char c = name[0];
            return c == '~' || c == '/';
        }
        public string Path;
        public string PhysicalPath;
        public bool IsSpecific;
    }

}
