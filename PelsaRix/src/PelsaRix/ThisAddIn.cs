using Microsoft.Office.Tools;
using PelsaRix.Data.Controller;
using PelsaRix.Helper;
using PelsaRix.Log;
using PelsaRix.SidePaneControls;
using PelsaRix.UI.Forms;
using System;
using System.Windows.Interop;

namespace PelsaRix
{
    public partial class ThisAddIn
    {
        public Option OptionController { get; } = new Option();

        /// <summary>
        /// True when the server has a version other than this one; the Update button shows it.
        /// </summary>
        public bool HasLatestVersion { get; set; }

        /// <summary>
        /// The server's version, set by VersionManagment.HasNewVersion.
        /// </summary>
        public string VersionNumber { get; set; }

        /// <summary>
        /// True while a stored login with a subscription that has not lapsed unlocks the libraries.
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// Width the library panes open at; the ribbon opens them at 300 or more.
        /// </summary>
        public int SidePaneWidth { get; set; }

        public CustomTaskPane GetCurrentSidePane(string title)
        {
            return TaskPaneManager.GetTaskPane(title, title, () => new MainSidePane());
        }

        private async void ThisAddIn_Startup(object sender, EventArgs e)
        {
            try
            {
                var versionManagment = new VersionManagment();
                ApplicationSettings.PlguinVersion = versionManagment.CurrentVersion?.ToString();

                // The same rule as BtnLogin_Click: a stored login whose subscription has not
                // lapsed.
                var info = await OptionController.GetSettings();
                IsEnable = info != null && info.SubscriptionDate >= DateTime.Now;
                if (IsEnable) await Globals.Ribbons.Ribbon1.Enable();
                else Globals.Ribbons.Ribbon1.Disable();

                HasLatestVersion = await versionManagment.HasNewVersion();
                Globals.Ribbons.Ribbon1.Refresh();

                if (info != null && !IsEnable) ShowExpired();
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "ThisAddIn_Startup");
            }
        }

        private void ShowExpired()
        {
            try
            {
                FormExpired frm = new FormExpired();
                WindowInteropHelper interopHelper = new WindowInteropHelper(frm);
                interopHelper.Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "ShowExpired");
            }
        }
    }
}
