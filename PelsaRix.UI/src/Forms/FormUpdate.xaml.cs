/*
 * Downloads the package for VersionNumber, unpacks it into a folder beside the archive and starts
 * the executable inside it. Closing is refused while this runs, errors are logged, and the window
 * hides once the work ends.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using MahApps.Metro.Controls;
using PelsaRix.Data.Controller;
using System.IO.Compression;
using PelsaRix.Data.Entity;

namespace PelsaRix.UI.Forms
{
    /// <summary>
    /// Interaction logic for FormUpdate.xaml
    /// </summary>
    public partial class FormUpdate : MetroWindow
    {
        /// <summary>
        /// Must be set before the window loads; it selects the package and names the executable
        /// that is started.
        /// </summary>
        public string VersionNumber { get; set; }
        private bool IsProcess { get; set; }
        public FormUpdate()
        {
            InitializeComponent();
        }

        private void FormUpdate_OnClosing(object sender, CancelEventArgs e)
        {
            // Cancels any close request while the update is in progress.
            e.Cancel = IsProcess;
        }

        private async void FormUpdate_OnLoaded(object sender, RoutedEventArgs e)
        {
            IsProcess = true;
            try
            {
                VersionController controller = new VersionController();
                string file = await controller.DownloadVersion(VersionNumber);
                // A missing download returns early; the finally clears the flag, but the window is
                // not hidden on this path.
                if (!File.Exists(file))
                    return;
                // Removes every ".zip" in the path, e.g. update.zip becomes the folder update; an
                // existing folder is deleted so extraction does not meet old files.
                string folder = file.Replace(".zip", "");
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                ZipFile.ExtractToDirectory(file, folder);
                Process.Start(Path.Combine(folder, $"Mellefen-Powerpoint-Plugin.{VersionNumber}.exe"));
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "FormUpdate_OnLoaded");
            }
            finally
            {
                IsProcess = false;
            }
            this.Hide();
        }
    }
}
