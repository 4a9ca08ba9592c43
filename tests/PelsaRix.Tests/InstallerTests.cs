/*
 * Calls the installer class's custom actions the way installutil does. Install, given an empty
 * state dictionary, must download thumbnails into the Image folder of each content type under the
 * plugin folder. The before-uninstall step must report the stored user to the service and delete
 * that folder.
 */
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using Installer = PelsaRix.SetupCLass.Installer;
using Xunit;

namespace PelsaRix.Tests
{
    /// <summary>The installer's custom action, called as installutil calls it.</summary>
    public class InstallerTests : Profile
    {
        /// <summary>
        /// The plugin folder sits under Profile's fresh application-data folder, so each test
        /// starts without it.
        /// </summary>
        private string PluginFolder => Path.Combine(Folder, "Mellefen");

        [Fact]
        public void InstallFillsTheThumbnailFolders()
        {
            // A new InstallContext takes the place of the one installutil supplies.
            using (var installer = new Installer { Context = new InstallContext() })
            {
                installer.Install(new Hashtable());
            }

            Assert.True(File.Exists(Path.Combine(PluginFolder, "Icons", "Image", "team.png")));
            Assert.True(File.Exists(Path.Combine(PluginFolder, "Templates", "Image", "lesson-plan.png")));
            Assert.True(File.Exists(Path.Combine(PluginFolder, "Themes", "Image", "slate-dark.png")));
            Assert.True(File.Exists(Path.Combine(PluginFolder, "Vectors", "Image", "leaf.png")));
        }

        [Fact]
        public void UninstallReportsTheStoredUserAndDeletesThePluginFolder()
        {
            Directory.CreateDirectory(PluginFolder);
            // The file holds only a login name, which the uninstall report must repeat.
            File.WriteAllText(Path.Combine(PluginFolder, "Option.js"), "cy");

            using (var installer = new Installer { Context = new InstallContext() })
            {
                installer.Context.Parameters["TargetDir"] = Folder;
                // Called by name, as installutil under Mono calls it (stubs/Uninstall does the same).
                typeof(System.Configuration.Install.Installer).GetMethod("OnBeforeUninstall", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(installer, new object[] { new Hashtable() });
            }

            Assert.False(Directory.Exists(PluginFolder));
            Assert.Contains("action=uninstall body=", VendorLog());
            // The username in the reported line is the text that was written to Option.js above.
            Assert.Contains("Uninstall plugin  username=cy", VendorLog());
        }
    }
}
