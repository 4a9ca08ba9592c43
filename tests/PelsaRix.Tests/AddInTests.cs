/*
 * Starts ThisAddIn the way the host does, through AddInBase.Start. Start loads the ribbon and runs
 * the async Startup handlers to their end on HostLoop before it returns, so each test can assert
 * on the ribbon right after the call. The tests cover which controls a stored, lapsed or absent
 * login enables and shows, the update button for a newer server version, logout clearing the
 * stored settings, and extracting the downloaded update package.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools.Ribbon;
using PelsaRix.Data.Controller;
using PelsaRix.Data.Entity;
using PelsaRix.Helper;
using Xunit;

namespace PelsaRix.Tests
{
    /// <summary>The add-in started as the host starts it, and its ribbon.</summary>
    public class AddInTests : Profile
    {
        /// <summary>
        /// Each test gets its own add-in. Profile has already pointed application data at a fresh
        /// folder, so the add-in starts with no stored login unless the test saves one before
        /// Start.
        /// </summary>
        private readonly ThisAddIn addIn = new ThisAddIn(new Application());

        private RibbonControl Control(string name)
        {
            // Collects every item of every group on every tab of the ribbon; Single throws unless
            // Start produced exactly one ribbon.
            var controls = addIn.Ribbons.Single().Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items);
            // Items held inside a RibbonMenu are added as well, so controls in menus are found
            // too; Single fails on a name that is missing or appears twice.
            return controls.Concat(controls.OfType<RibbonMenu>().SelectMany(m => m.Items)).Single(c => c.Name == name);
        }

        private static Task StoreLogin(DateTime subscriptionDate)
        {
            // Writes the settings a successful login leaves behind, with only the subscription
            // date varied per test.
            return new Option().Save(new TblUser { Id = 11, Name = "Ann Lee", LoginName = "ann", SubscriptionId = 5, SubscriptionDate = subscriptionDate });
        }

        [Fact]
        public async Task StoredSubscriptionEnablesTheLibraries()
        {
            // A date one month ahead keeps the subscription active when Start runs.
            await StoreLogin(DateTime.Today.AddMonths(1));

            addIn.Start();

            Assert.True(addIn.IsEnable);
            Assert.All(new[] { "btnShow", "btnTheme", "btnIcons", "btnVectors" }, name => Assert.True(Control(name).Enabled));
            Assert.False(Control("BtnLogin").Visible);
            Assert.True(Control("LoginUser").Visible);
            Assert.Equal("ann", Control("LoginUser").Label);
            Assert.True(Control("btnUpgrade").Visible);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task NoOrLapsedLoginKeepsTheLibrariesDisabled(bool lapsed)
        {
            // With lapsed false nothing is stored; with lapsed true the stored subscription ended
            // yesterday. Both cases must leave the four library buttons disabled and show the
            // login button.
            if (lapsed) await StoreLogin(DateTime.Today.AddDays(-1));

            addIn.Start();

            Assert.False(addIn.IsEnable);
            Assert.All(new[] { "btnShow", "btnTheme", "btnIcons", "btnVectors" }, name => Assert.False(Control(name).Enabled));
            Assert.True(Control("BtnLogin").Visible);
            Assert.False(Control("LoginUser").Visible);
        }

        [Fact]
        public void NewerServerVersionShowsUpdate()
        {
            addIn.Start();

            // The server version is fetched during Startup, which Start runs to completion, so it
            // is already set here along with the update button's visibility.
            Assert.Equal("1.1.0.0", addIn.VersionNumber);
            Assert.True(addIn.HasLatestVersion);
            Assert.True(Control("btnUpdate").Visible);
        }

        [Fact]
        public async Task LogoutClearsTheStoredLogin()
        {
            await StoreLogin(DateTime.Today.AddMonths(1));
            addIn.Start();

            // The click must clear the stored settings and put the ribbon back into its logged-out
            // state.
            Control("btnLogout").PerformClick();

            Assert.Null(await new Option().GetSettings());
            Assert.False(Control("btnShow").Enabled);
            Assert.True(Control("BtnLogin").Visible);
        }

        [Fact]
        public async Task UpdatePackageIsExtracted()
        {
            addIn.Start();

            // The extracted executable is found in a subfolder named after the package, inside the
            // Templates folder that Profile set through XDG_TEMPLATES_DIR.
            Assert.True(await new VersionManagment().DownloadVersion());

            Assert.True(File.Exists(Path.Combine(Folder, "Templates", "Mellefen-Powerpoint-Plugin.1.1.0.0", "Mellefen-Powerpoint-Plugin.1.1.0.0.exe")));
        }
    }
}
