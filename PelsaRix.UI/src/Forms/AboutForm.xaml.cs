/*
 * Shows the plugin version and offers a button that deletes the plugin's per-user data folder
 * under the roaming application-data directory.
 */
using MahApps.Metro.Controls;
using PelsaRix.Data;
using PelsaRix.Data.Controller;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace PelsaRix.UI.Forms
{
    /// <summary>
    /// Interaction logic for AboutForm.xaml
    /// </summary>
    public partial class AboutForm : MetroWindow
    {
        public AboutForm()
        {
            InitializeComponent();
            try
            {
                // Removes the trailing ".0" parts, so "2.0.0" shows as "2" and "1.0.5.0" as "1.0.5".
                // Any failure leaves the label blank.
                lblVersion.Content = "Current Version : " + Regex.Replace(Log.ApplicationSettings.PlguinVersion, @"(\.0)+$", "");
            }
            catch (Exception)
            {
            }
        }

        public string PluginFolder
        {
            // Reading this property creates the folder if it is missing, so every read returns a
            // directory that exists.
            get
            {
                var appName = Log.ApplicationSettings.AppName;
                var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + appName + @"\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        private async void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Any failure to delete, such as a file being held open, is swallowed, so the success
            // message appears only when the whole recursive delete worked.
            try
            {
                string folder = PluginFolder;
                // This check always passes here because PluginFolder has just created the folder
                // if it did not exist.
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                MessageBox.Show(this, "You've successfully cleared Data Cache");
            }
            catch (Exception)
            {
            }
        }
    }
}
