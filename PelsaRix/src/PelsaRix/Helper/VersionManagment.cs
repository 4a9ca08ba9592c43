namespace PelsaRix.Helper
{
    using PelsaRix.Data.Controller;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Threading.Tasks;

    /// <summary>
    /// the manager of local version
    /// </summary>
    public class VersionManagment
    {
        /// <summary>
        /// A version of add-in -  detected from current file assembly
        /// </summary>
        public System.Version CurrentVersion
        {
            get
            {
                System.Version version = null;
                var asm = Assembly.GetExecutingAssembly();

                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(asm.Location);


                if (System.Version.TryParse(fileVersion.FileVersion, out version))
                {
                }

                return version;
            }
        }

        /// <summary>
        /// Get the latest version number from the server
        /// </summary>
        public async Task<string> GetLatestVersion()
        {
            var controller = new VersionController();
            return await controller.GetServerVersion();
        }

        /// <summary>
        /// Check current version with version from the server: true only when the server's is newer
        /// </summary>
        public async Task<bool> HasNewVersion()
        {
            var latestVersion = await GetLatestVersion();
            PelsaRix.Globals.ThisAddIn.VersionNumber = latestVersion;

            System.Version serverVersion = null;

            if (System.Version.TryParse(latestVersion, out serverVersion))
            {
                return serverVersion.CompareTo(CurrentVersion) > 0;
            }

            return false;
        }

        /// <summary>
        /// Download from the server
        /// </summary>
        public async Task<bool> DownloadVersion()
        {
            var latestVersion = PelsaRix.Globals.ThisAddIn.VersionNumber;

            var controller = new VersionController();
            var pathFile = await controller.DownloadVersion(latestVersion);

            if (!File.Exists(pathFile))
                return false;

            string pathFolder = pathFile.Replace(".zip", "");

            ZipFile.ExtractToDirectory(pathFile, pathFolder);

            return true;
        }
    }
}
