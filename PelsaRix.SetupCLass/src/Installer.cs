/*
 * Runs as a setup custom action. On install, it downloads four zip archives and unpacks their
 * files into subfolders of a per-user folder under roaming application data. Before uninstall, it
 * reads a user name from Option.js in that folder, posts an uninstall log entry to a web endpoint
 * and then deletes the whole folder. Both paths go through PluginFolder, which creates the folder
 * when it is read. Errors are caught and shown in a message box rather than failing the setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelsaRix.SetupCLass
{
    /// <summary>
    /// RunInstaller(true) lets the installation tooling find this class and run its Install and
    /// uninstall overrides.
    /// </summary>
    [RunInstaller(true)]
    public class Installer : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Creates a T inside a new AppDomain and unloads that domain on Dispose; T must derive
        /// from MarshalByRefObject so that Value is a proxy across the domain boundary.
        /// </summary>
        private class Isolated<T> : IDisposable where T : MarshalByRefObject
        {
            private AppDomain _domain;
            private T _value;

            public Isolated()
            {
                var type = typeof(T);
                // The hash code keeps domain names distinct, and copying the current setup
                // information gives the new domain the same base directory and configuration.
                this._domain = AppDomain.CreateDomain("Isolated:" + this.GetHashCode(), null, AppDomain.CurrentDomain.SetupInformation);
                this._value = (T)this._domain.CreateInstanceAndUnwrap(type.Assembly.FullName, type.FullName);
            }

            public T Value
            {
                get
                {
                    return this._value;
                }
            }

            public void Dispose()
            {
                if (this._domain != null)
                {
                    // Setting the field to null after unloading makes a second Dispose call do
                    // nothing.
                    AppDomain.Unload(this._domain);
                    this._domain = null;
                }
            }
        }

        private System.ComponentModel.IContainer components = null;

        public Installer()
        {
            this.InitializeComponent();
            }

        /// <summary>
        /// base.Install runs first, then the thread culture is pinned to en-US so culture-sensitive
        /// formatting and resource lookups do not depend on machine settings.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            try
            {
                CultureInfo language = new CultureInfo("en-US");
                Thread.CurrentThread.CurrentCulture = language;
                Thread.CurrentThread.CurrentUICulture = language;

                // Download swallows its own errors, so one failed archive does not stop the
                // others; the relative path is appended directly to PluginFolder.
                this.Download("https://www.vendor.example/plugin/icon_thumbnail.zip", "\\Icons\\Image");
                this.Download("https://www.vendor.example/plugin/template_image.zip", "\\Templates\\Image");
                this.Download("https://www.vendor.example/plugin/themes_thumbnail.zip", "\\Themes\\Image");
                this.Download("https://www.vendor.example/plugin/vector_thumbnail.zip", "\\Vectors\\Image");
                }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
        }

        /// <summary>
        /// Creates the folder on every read if it is missing, so callers always get an existing
        /// directory whose path ends in a backslash.
        /// </summary>
        public string PluginFolder
        {
            get
            {
                string folderName = "Mellefen";
                string pPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + folderName + "\\";
                if (!System.IO.Directory.Exists(pPath))
                {
                    System.IO.Directory.CreateDirectory(pPath);
                }

                return pPath;
            }
        }

        private string OptionPath
        {
            // Built by concatenating onto PluginFolder, so reading this property also creates the
            // folder.
            get { return this.PluginFolder + @"\Settings.dat"; }
        }

        /// <summary>
        /// The log is posted before the folder is deleted because Option.js, which supplies the
        /// user name, lives inside that folder.
        /// </summary>
        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            base.OnBeforeUninstall(savedState);
            try
            {
                CultureInfo language = new CultureInfo("en-US");
                Thread.CurrentThread.CurrentCulture = language;
                Thread.CurrentThread.CurrentUICulture = language;

                // If TargetDir is not passed, ToString throws, and the catch below shows the
                // message and skips both the log and the deletion.
                string pluginFolder = this.Context.Parameters["TargetDir"].ToString();

                string file = Path.Combine(this.PluginFolder, "Option.js");
                if (File.Exists(file))
                {
                    string username = File.ReadAllText(file);
                    if (username != null)
                    {
                        // Reading Result blocks until the post finishes, so the folder is not
                        // removed while the request is still running.
                        bool isSave = this.WriteUnInstall(username).Result;
                    }
                }

                string folder = this.PluginFolder;
                if (System.IO.Directory.Exists(folder))
                {
                    // The recursive delete also removes downloaded images and any settings file.
                    System.IO.Directory.Delete(folder,true);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Sends three form fields: the action, a UTC-timestamped body and the user name. It always
        /// returns true, because any failure is shown and swallowed.
        /// </summary>
        public async Task<bool> WriteUnInstall(string username)
        {
            try
            {
                string logText = string.Format("[{0}]: Uninstall plugin ", DateTime.UtcNow);
                List<KeyValuePair<string, string>> postdata = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>("action", "uninstall"),
                        new KeyValuePair<string, string>("body", logText),
                        new KeyValuePair<string, string>("username",username)
                    };
                string aResult = await Post("https://www.vendor.example/plugin/scripts/Save_log_plugin.php", "YOUR_API_KEY", postdata);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Inserts the key at index 0 of the caller's list, so "_key" becomes the first form field.
        /// It returns the response body even for non-success status codes, and returns an empty
        /// string after showing any exception.
        /// </summary>
        public static async Task<string> Post(string url, string key, List<KeyValuePair<string, string>> postdata)
        {
            try
            {
                postdata.Insert(0, new KeyValuePair<string, string>("_key", key));

                using (HttpClient client = new System.Net.Http.HttpClient())
                {
                    client.Timeout = System.TimeSpan.FromHours(1);
                    // This is a process-wide setting, so it also applies to any later connections
                    // made in the same process.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3
                        | SecurityProtocolType.Tls
                        | SecurityProtocolType.Tls11
                        | SecurityProtocolType.Tls12;

                    FormUrlEncodedContent content = new FormUrlEncodedContent(postdata);

                    var response = await client.PostAsync(Log.ApplicationSettings.ServerUrl(url), content);
                    var responseContent = response.Content;

                    string responseString = await responseContent.ReadAsStringAsync();
                    return responseString;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Downloads to a temp file, ensures the target folder exists, then extracts every entry
        /// into it with overwrite. The temp file is deleted only when every step succeeds, and all
        /// errors are silently ignored.
        /// </summary>
        public void Download(string url, string path)
        {
            try
            {
                string zipFilePath = System.IO.Path.GetTempFileName();

                using (var client = new WebClient())
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3
                        | SecurityProtocolType.Tls
                        | SecurityProtocolType.Tls11
                        | SecurityProtocolType.Tls12;

                    client.DownloadFile(Log.ApplicationSettings.ServerUrl(url), zipFilePath);
                }

                string pPath = this.PluginFolder + path;
                if (!Directory.Exists(pPath))
                {
                    System.IO.Directory.CreateDirectory(pPath);
                }

                using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Directory entries have zero length and an empty Name, so skipping them
                        // avoids extracting onto the folder path itself; empty files are skipped
                        // as well.
                        if (entry.Length == 0) { continue; }
                        // Using Name rather than FullName flattens archive subfolders, so two
                        // entries with the same file name end up as one file, and the later entry
                        // wins.
                        string pFilePath = Path.Combine(pPath, entry.Name);
                        entry.ExtractToFile(pFilePath, true);
                    }
                }
                File.Delete(zipFilePath);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
