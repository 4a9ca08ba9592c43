/*
 * Posts two kinds of usage record to a remote logging service: free-text lines prefixed with the
 * current UTC time, and download records pairing a username with a file name. Neither method
 * inspects the reply, and both log failures locally and return true every time, so the result
 * cannot signal failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelsaRix.Data.Controller
{
    public class LogController
    {
        public string Error { get; set; }


        public async Task<bool> Write(string logText)
        {
            try
            {
                // The stamp uses DateTime's default ToString, so its format follows the current
                // culture.
                logText = $"[{DateTime.UtcNow}]:" + logText;
                var postdata = new List<KeyValuePair<string, string>>
                    {
                            new KeyValuePair<string, string>("_log", logText)
                    };
                var json = await API.Post("https://www.assetportal.example/plugin/scripts/Save_log_plugin.php", "LOG_API_KEY_PLACEHOLDER", postdata);
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "LogController.Write()");
            }
            return true;
        }

        public async Task<bool> WriteDownloadFile(string username, string filename)
        {
            try
            {
                var postdata = new List<KeyValuePair<string, string>>
                    {
                             new KeyValuePair<string, string>("download_file_name", filename),
                            new KeyValuePair<string, string>("username", username)
                    };
                var json = await API.Post("https://www.assetportal.example/plugin/scripts/save_download_log.php", "LOG_API_KEY_PLACEHOLDER", postdata);
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "LogController.WriteDownloadFile()");
            }
            return true;
        }

    }
}
