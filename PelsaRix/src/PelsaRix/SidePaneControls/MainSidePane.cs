/*
 * WinForms user control that hosts a WPF element filling the pane, with a red link docked below it
 * offering an update. SwitchControl swaps the hosted child for the library view of the chosen
 * module, built with the PowerPoint Application taken from the add-in globals. The constructor
 * hides the update panel when the add-in's HasLatestVersion flag is false. Clicking the link opens
 * the update dialog, passing the version string stored on the add-in.
 */
namespace PelsaRix.SidePaneControls
{
    using PelsaRix.Data.Entity;
    using PelsaRix.Helper;
    using PelsaRix.UI.Controls;
    using PelsaRix.UI.Forms;
    using System.Windows.Forms;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;

    public class MainSidePane : UserControl
    {
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private System.Windows.Forms.Panel panelUpdate;
        private System.Windows.Forms.LinkLabel LnUpdate;

        private System.ComponentModel.IContainer components = null;

        #region Get obj OOM variable
        public PowerPoint.Application Application { get { return PelsaRix.Globals.ThisAddIn.Application; } }

        // This will decide if the "Update to latest" button will be shown
        public bool HasLatestVersion { get { return PelsaRix.Globals.ThisAddIn.HasLatestVersion; } }
        #endregion

        public MainSidePane()
        {
            InitializeComponent();

            // The flag is read only here, so later changes to it do not show or hide the panel.
            if (!HasLatestVersion)
                this.panelUpdate.Visible = false;
        }

        /// <summary>
        /// Shows the library control of the module, given the host's Application.
        /// </summary>
        public void SwitchControl(ModelType module)
        {
            // Each call builds a new view that replaces the previous child. A module value not
            // listed leaves the current child in place.
            switch (module)
            {
                case ModelType.Template:
                    elementHost1.Child = new UserControlTemplate(Application);
                    break;
                case ModelType.Icon:
                    elementHost1.Child = new UserControlIcons(Application);
                    break;
                case ModelType.Vector:
                    elementHost1.Child = new UserControlVector(Application);
                    break;
                case ModelType.Theme:
                    elementHost1.Child = new UserControlTheme(Application);
                    break;
            }
        }

        // Runs the update as the ribbon's Update button does.
        private void LnUpdate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            FormUpdate frm = new FormUpdate();
            // VersionNumber holds the version string last fetched from the server by
            // HasNewVersion.
            frm.VersionNumber = PelsaRix.Globals.ThisAddIn.VersionNumber;
            // ShowDialog blocks until the dialog is dismissed.
            frm.ShowDialog();
            frm.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so here only base.Dispose does work.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// elementHost1 (Fill) is added before panelUpdate (Bottom). WinForms docks in reverse
        /// z-order, so the bottom panel takes its 27 pixels first and the host fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.panelUpdate = new System.Windows.Forms.Panel();
            this.LnUpdate = new System.Windows.Forms.LinkLabel();
            this.panelUpdate.SuspendLayout();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(761, 404);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // panelUpdate
            // 
            this.panelUpdate.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelUpdate.Controls.Add(this.LnUpdate);
            this.panelUpdate.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelUpdate.Location = new System.Drawing.Point(0, 404);
            this.panelUpdate.Name = "panelUpdate";
            this.panelUpdate.Size = new System.Drawing.Size(761, 27);
            this.panelUpdate.TabIndex = 1;
            // 
            // LnUpdate
            // 
            this.LnUpdate.BackColor = System.Drawing.Color.Transparent;
            this.LnUpdate.DisabledLinkColor = System.Drawing.Color.Red;
            this.LnUpdate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LnUpdate.ForeColor = System.Drawing.Color.Red;
            this.LnUpdate.LinkColor = System.Drawing.Color.Red;
            this.LnUpdate.Location = new System.Drawing.Point(0, 0);
            this.LnUpdate.Name = "LnUpdate";
            this.LnUpdate.Size = new System.Drawing.Size(761, 27);
            this.LnUpdate.TabIndex = 1;
            this.LnUpdate.TabStop = true;
            this.LnUpdate.Text = "Update to the latest version of Mellefen";
            this.LnUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LnUpdate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LnUpdate_LinkClicked);
            // 
            // MainSidePane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost1);
            this.Controls.Add(this.panelUpdate);
            this.Name = "MainSidePane";
            this.Size = new System.Drawing.Size(761, 431);
            this.panelUpdate.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
