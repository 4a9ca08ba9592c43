/*
 * Starting the app with any command-line arguments launches PowerPoint and then shuts the app
 * down; with no arguments it starts normally. GetPowerPointPath finds the PowerPoint executable in
 * the registry. It first reads the InstallRoot folder of the installed Office versions under HKLM.
 * If that gives nothing, it falls back to the COM server that is registered for
 * PowerPoint.Application. The method returns an empty string when nothing is found, and on an
 * exception it shows a message box and returns whatever path it had built so far.
 */
using PelsaRix.Data.Entity;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using PelsaRix.Log;

namespace PelsaRix.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Only the count of arguments matters here, since their values are never read.
            if (e.Args.Length > 0)
            {
                try
                {
                    var powerPointPath = GetPowerPointPath();
                    if (!string.IsNullOrEmpty(powerPointPath))
                    {
                        System.Diagnostics.Process.Start(powerPointPath);
                    }
                }
                catch (Exception exception)
                {
                    Log.Log.Error(exception, "OnStartup");
                }
                finally
                {
                    // Shutdown is in finally, so a failed lookup or launch still closes the app
                    // instead of leaving it running without a window.
                    Shutdown();
                }
            }
        }

        public string GetPowerPointPath()
        {
            var path = "";
            try
            {

                RegistryKey officeFolder;
                if (System.Environment.Is64BitOperatingSystem)
                {
                    var localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    // The native 64-bit view is tried first, and the Wow6432Node path is tried
                    // only when that key is missing.
                    officeFolder = localMachine64.OpenSubKey(@"SOFTWARE\Microsoft\Office") ?? localMachine64.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Office");
                }
                else
                {
                    var localMachine32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    officeFolder = localMachine32.OpenSubKey(@"SOFTWARE\Microsoft\Office");
                }


                if (officeFolder == null)
                    return path;

                // Only these four version keys are considered, in the order the registry lists
                // them. The first one that has an InstallRoot key wins, even if its Path value is
                // absent, and an absent value sends the lookup to the class-registration fallback.
                var folders = officeFolder.GetSubKeyNames().Where(c => c == "12.0" || c == "14.0" || c == "15.0" || c == "16.0");

                foreach (var folder in folders)
                {
                    var key = officeFolder.OpenSubKey(folder + @"\PowerPoint\InstallRoot");
                    if (key == null)
                        continue;

                    path = key.GetValue("Path")?.ToString() ?? "";
                    break;
                }
                if (string.IsNullOrEmpty(path))
                {
                    var classesSubKey = Registry.ClassesRoot.OpenSubKey("PowerPoint.Application\\CLSID");
                    var clsid = classesSubKey?.GetValue("")?.ToString() ?? "";

                    path = Registry.ClassesRoot.OpenSubKey($"CLSID\\{clsid}\\Localserver32")?.GetValue("")?.ToString() ?? "";
                    if (!string.IsNullOrEmpty(path))
                    {
                        // This strips quotes and switches from the command line. For example,
                        // "c:\office\powerpnt.exe" /automation becomes c:\office\powerpnt@"
                        // /automation, loses its leading quote and is split at @, which gives
                        // c:\office\powerpnt.exe in lowercase.
                        path = path.ToLower().Replace(".exe", "@").Trim('"').Split('@')[0] + ".exe";
                    }
                }
                else
                {
                    // The InstallRoot Path value is used as a folder prefix, so the file name is
                    // appended with no separator added.
                    path += @"POWERPNT.EXE";
                }

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error");
            }

            return path;
        }
    }

}
