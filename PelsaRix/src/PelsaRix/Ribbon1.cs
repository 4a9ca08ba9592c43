/*
 * Code-behind for the add-in's PowerPoint ribbon tab. It switches the tab between a signed-out
 * state and a signed-in state through Enable and Disable, based on the settings returned by
 * OptionController. The four library toggle buttons share one side pane, and each button's Tag
 * holds "1" while its library is open and "0" otherwise. On each click, DisableButtons clears the
 * other three toggles before MenuModuleClick decides whether to show or hide the pane. Dialogs are
 * made children of the host process's main window.
 */
using Microsoft.Office.Tools.Ribbon;
using PelsaRix.Data.Controller;
using PelsaRix.Data.Entity;
using PelsaRix.Helper;
using PelsaRix.Log;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Interop;
using PelsaRix.UI.Forms;
using System.Diagnostics;

namespace PelsaRix
{
    public partial class Ribbon1
    {
        /// <summary>
        /// Read from ThisAddIn on every access; the ribbon keeps no reference of its own.
        /// </summary>
        public Microsoft.Office.Interop.PowerPoint.Application Application => Globals.ThisAddIn.Application;

        public Option OptionController => Globals.ThisAddIn.OptionController;

        /// <summary>
        /// Evaluated on each read, so Ribbon1_Load and Refresh each see the value as it is at that
        /// moment.
        /// </summary>
        public bool HasLatestVersion => Globals.ThisAddIn.HasLatestVersion;
        private void Ribbon1_Load(object sender, RibbonUIEventArgs e)
        {
            btnUpdate.Visible = HasLatestVersion;
        }

        /// <summary>
        /// Synchronous overload: it takes the label from the argument without reading settings, and
        /// it leaves btnUpgrade as it is.
        /// </summary>
        public void Enable(string username)
        {
            btnShow.Enabled = btnIcons.Enabled = btnVectors.Enabled = btnTheme.Enabled = btnSmartDiagrams.Enabled = true;
            BtnLogin.Visible = false;
            LoginUser.Visible = true;
            LoginUser.Label = username;
        }

        /// <summary>
        /// Reads the saved settings. When they are null, the menu label keeps its previous text,
        /// but the controls are still enabled.
        /// </summary>
        public async Task Enable()
        {
            var info = await OptionController.GetSettings();
            if (info != null)
            {
                LoginUser.Label = info.LoginName;

                // btnUpgrade is shown only when SubscriptionId equals 5 and is never hidden here;
                // only Disable hides it again.
                if (info.SubscriptionId == 5) btnUpgrade.Visible = true;
            }

            btnShow.Enabled = btnIcons.Enabled = btnVectors.Enabled = btnTheme.Enabled = btnSmartDiagrams.Enabled = true;
            BtnLogin.Visible = false;
            LoginUser.Visible = true;
        }

        /// <summary>
        /// Reverses both Enable overloads. The library toggles are disabled, but their Checked
        /// state and Tag are left unchanged.
        /// </summary>
        public void Disable()
        {
            btnShow.Enabled = btnIcons.Enabled = btnVectors.Enabled = btnTheme.Enabled = btnSmartDiagrams.Enabled = false;
            BtnLogin.Visible = true;
            btnUpgrade.Visible = LoginUser.Visible = false;
        }

        public void Refresh()
        {
            btnUpdate.Visible = HasLatestVersion;
        }

        /// <summary>
        /// Affects only btnShow, and any value other than 1 (for example 0 or 2) resets it to "0"
        /// and unchecked; unlike MenuModuleClick, the other toggles are not cleared.
        /// </summary>
        public void UpdateText(int value)
        {
            if (value == 1)
            {
                btnShow.Tag = "1";
                btnShow.Checked = true;
            }
            else
            {
                btnShow.Tag = "0";
                btnShow.Checked = false;
            }

        }

        private void btnUpdate_Click(object sender, RibbonControlEventArgs e)
        {
            // The version number must be set before ShowDialog so the modal form has it while it
            // is open.
            FormUpdate frm = new FormUpdate();
            frm.VersionNumber = Globals.ThisAddIn.VersionNumber;
            frm.ShowDialog();
            frm.Close();
        }

        /// <summary>
        /// When saved settings exist, the login form opens in its locked, logged-out-capable view,
        /// and afterwards the ribbon is re-evaluated only if frm.IsLoaded is true. With no saved
        /// settings, the ribbon is always re-evaluated once the dialog closes.
        /// </summary>
        private async void BtnLogin_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                FormLogin frm = new FormLogin();

                // Sets the PowerPoint process's main window as the owner of the WPF dialog, so the
                // dialog is parented to it.
                WindowInteropHelper interopHelper = new WindowInteropHelper(frm);
                interopHelper.Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                var needReload = true;
                var info = await OptionController.GetSettings();
                if (info != null)
                {
                    frm.Username = info.LoginName;
                    frm.Password = info.Email;
                    frm.ChangeEnable(false);
                    frm.ShowLogout();
                    needReload = false;
                }
                frm.ShowDialog();

                if (needReload || frm.IsLoaded)
                {
                    info = await OptionController.GetSettings();
                    // Signed in means settings exist and SubscriptionDate is not before now; for
                    // example, a date of yesterday gives false and the ribbon is disabled.
                    Globals.ThisAddIn.IsEnable = info != null && info.SubscriptionDate >= DateTime.Now;
                    if (Globals.ThisAddIn.IsEnable) await Enable();
                    else Disable();
                }

            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "BtnLogin_Click");
            }
        }

        private void btnSubscription_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                FormSubscription frm = new FormSubscription();
                WindowInteropHelper interopHelper = new WindowInteropHelper(frm);
                interopHelper.Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "btnSubscription_Click");
            }
        }

        private void btnEditProfile_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                FormProfile frm = new FormProfile();
                WindowInteropHelper interopHelper = new WindowInteropHelper(frm);
                interopHelper.Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "btnEditProfile_Click");
            }
        }

        private async void btnLogout_Click(object sender, RibbonControlEventArgs e)
        {
            // Settings are cleared before Disable runs, so a later Enable or login click finds no
            // saved user.
            await OptionController.Clear();
            Disable();
        }

        private void btnAbout_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                AboutForm frm = new AboutForm();

                WindowInteropHelper interopHelper = new WindowInteropHelper(frm);
                interopHelper.Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "btnAbout_Click");
            }
        }

        private void btnSupport_Click(object sender, RibbonControlEventArgs e)
        {
            // Opens the page with the shell's default handler for the address.
            System.Diagnostics.Process.Start("https://www.presentation-resources.example/support/");
        }

        private void btnRequest_Click(object sender, RibbonControlEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.presentation-resources.example/new-request/");
        }

        private void btnUpgrade_Click(object sender, RibbonControlEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.presentation-resources.example/account/signup/premium");
        }

        private void btnShow_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // Each library handler passes its own toggle, the ModelType it shows and the title
                // of the pane to open.
                MenuModuleClick(btnShow, ModelType.Template, "Insert Template");
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "btnShow_Click");
            }
        }

        private void btnIcons_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                MenuModuleClick(btnIcons, ModelType.Icon, "Insert Icons");
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "btnIcons_Click");
            }
        }

        private void btnVectors_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                MenuModuleClick(btnVectors, ModelType.Vector, "Insert Vector");
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "btnVectors_Click");
            }
        }

        private void btnTheme_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                MenuModuleClick(btnTheme, ModelType.Theme, "Insert Theme");
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "btnTheme_Click");
            }
        }

        /// <summary>
        /// Unchecks the three library toggles other than btn and sets their Tags to "0", leaving
        /// btn's own state for MenuModuleClick to read. btnSmartDiagrams is not part of this group.
        /// </summary>
        private void DisableButtons(RibbonToggleButton btn)
        {
            if (btnShow == btn)
            {
                btnTheme.Checked = btnVectors.Checked = btnIcons.Checked = false;
                btnIcons.Tag = btnVectors.Tag = btnTheme.Tag = "0";
            }
            if (btnIcons == btn)
            {
                btnTheme.Checked = btnVectors.Checked = btnShow.Checked = false;
                btnShow.Tag = btnVectors.Tag = btnTheme.Tag = "0";
            }
            if (btnVectors == btn)
            {
                btnTheme.Checked = btnIcons.Checked = btnShow.Checked = false;
                btnShow.Tag = btnIcons.Tag = btnTheme.Tag = "0";
            }
            if (btnTheme == btn)
            {
                btnShow.Checked = btnIcons.Checked = btnVectors.Checked = false;
                btnShow.Tag = btnIcons.Tag = btnVectors.Tag = "0";
            }

        }

        /// <summary>
        /// Opens the pane when it is hidden or when btn's Tag is "0"; otherwise it closes the pane.
        /// For example, when Templates is open and Icons is clicked, btnIcons has Tag "0", so the
        /// pane switches to icons; a second click on Icons finds Tag "1" with the pane visible and
        /// hides it. A null Tag counts as "", not "0".
        /// </summary>
        private void MenuModuleClick(RibbonToggleButton btn, ModelType module, string title)
        {
            try
            {
                DisableButtons(btn);
                var pane = Globals.ThisAddIn.GetCurrentSidePane(title);
                // If the pane's control is not a MainSidePane, nothing more happens, although
                // DisableButtons has already cleared the other toggles.
                if (pane.Control is SidePaneControls.MainSidePane sidePane)
                {
                    if (sidePane.Visible == false || (btn.Tag?.ToString() ?? "") == "0")
                    {
                        // Other task panes are closed first so that only this one stays open.
                        TaskPaneManager.CloseAll();
                        sidePane.SwitchControl(module);
                        btn.Tag = "1";
                        btn.Checked = true;
                        pane.Visible = true;
                        // Keeps the width at least 300; a stored SidePaneWidth of 250 gives 300,
                        // while 420 stays 420.
                        pane.Width = Math.Max(Globals.ThisAddIn.SidePaneWidth, 300);
                    }
                    else
                    {
                        // Closing resets the Tag to "0" so that the next click on this button
                        // reopens the pane.
                        btn.Tag = "0";
                        btn.Checked = false;
                        pane.Visible = false;
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Log.Error(ex, "MenuModuleClick");
            }
        }
    }
}
