// Stand-in for Mnlab.TianZen.DataSource.DatabaseUtility of an outside data-source library that no
// package registry serves. It holds the App_Data folder that Program sets from the
// "AppData.BaseDirectory" argument and hands it to data access as the |DataDirectory| of the
// connection strings.
using System;
using System.IO;

namespace Mnlab.TianZen.DataSource
{
    public static class DatabaseUtility
    {
        private static string appDataBaseDirectory;

        public static string AppDataBaseDirectory
        {
            get => appDataBaseDirectory;
            set
            {
                appDataBaseDirectory = value;
                if (value != null)
                {
                    Directory.CreateDirectory(value);
                    AppDomain.CurrentDomain.SetData("DataDirectory", Path.GetFullPath(value));
                }
            }
        }
    }
}
