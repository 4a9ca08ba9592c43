using System;
using System.IO;

namespace PelsaRix.Log
{
    public class ApplicationSettings
    {
        public static string PluginFolder
        {
            get
            {
                // The path ends with a backslash, so LogPath and DatabasePath, which add another,
                // yield a doubled separator that Windows tolerates.
                var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" +AppName+"\\";
                // Every read creates the folder when absent, so callers never see a missing
                // directory.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }
        public static string PlguinVersion { get; set; }

        public static string LogPath => PluginFolder + "\\Log\\Log.App";

        public static string DatabasePath => PluginFolder + "\\Settings.dat";

        public static string AppName => "Mellefen";

        /// <summary>
        /// The service address to request: with the environment variable PELSARIX_SERVER set (for
        /// example http://127.0.0.1:5080), the same path on that server; unset, the address as
        /// written.
        /// </summary>
        public static string ServerUrl(string url)
        {
            var server = Environment.GetEnvironmentVariable("PELSARIX_SERVER");
            if (string.IsNullOrEmpty(server)) return url;
            return server.TrimEnd('/') + new Uri(url.Trim()).PathAndQuery;
        }
    }
}
