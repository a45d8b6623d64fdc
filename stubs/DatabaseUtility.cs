// Stand-in for Mnlab.TianZen.DataSource.DatabaseUtility of an outside data-source library that no
// package registry serves: it only holds the App_Data folder that Program sets from the
// "AppData.BaseDirectory" argument.
namespace Mnlab.TianZen.DataSource
{
    public static class DatabaseUtility
    {
        public static string AppDataBaseDirectory { get; set; }
    }
}
