/*
 * Reads the latest version string from the server and gets that version's zip package into the
 * user's Templates folder, downloading it only when no copy is there yet.
 */
using Amazon.S3;
using Amazon.S3.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace PelsaRix.Data.Controller
{
    public class VersionController
    {
        public async Task<string> GetServerVersion()
        {
            try
            {
                // The raw response body is returned as the version, and a failure is logged and
                // gives null.
                return await API.Post("https://www.vendor.example/plugin/scripts/plugin_version.php", "VERSION_API_KEY", new List<KeyValuePair<string, string>>());
            }
            catch (Exception e)
            {
                Log.Log.Error(e, "VersionController.GetServerVersion()");
            }

            return null;
        }

        public async Task<string> DownloadVersion(string number)
        {
            string fileName = "Mellefen-Powerpoint-Plugin." + number + ".zip";
            string tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.Templates);
            string result = Path.Combine(tempFolder, fileName);
            // A file with the same name is reused, so number 2.1 looks for a name ending in
            // .2.1.zip. Exceptions in this method are not caught and reach the caller.
            if (File.Exists(result))
                return result;

            AmazonFactory factory = new AmazonFactory();
            result = await factory.GetFileFromAmazon(fileName, null, tempFolder);

            return result;
        }


    }
}
