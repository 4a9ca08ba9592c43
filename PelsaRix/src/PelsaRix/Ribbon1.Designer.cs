namespace PelsaRix
{
    partial class Ribbon1 : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        private System.ComponentModel.IContainer components = null;

        public Ribbon1()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Ribbon1));
            this.tab1 = this.Factory.CreateRibbonTab();
            this.group3 = this.Factory.CreateRibbonGroup();
            this.BtnLogin = this.Factory.CreateRibbonButton();
            this.LoginUser = this.Factory.CreateRibbonMenu();
            this.btnSubscription = this.Factory.CreateRibbonButton();
            this.btnEditProfile = this.Factory.CreateRibbonButton();
            this.btnLogout = this.Factory.CreateRibbonButton();
            this.group1 = this.Factory.CreateRibbonGroup();
            this.btnShow = this.Factory.CreateRibbonToggleButton();
            this.btnTheme = this.Factory.CreateRibbonToggleButton();
            this.btnSmartDiagrams = this.Factory.CreateRibbonToggleButton();
            this.btnIcons = this.Factory.CreateRibbonToggleButton();
            this.btnVectors = this.Factory.CreateRibbonToggleButton();
            this.group2 = this.Factory.CreateRibbonGroup();
            this.btnAbout = this.Factory.CreateRibbonButton();
            this.btnSupport = this.Factory.CreateRibbonButton();
            this.btnRequest = this.Factory.CreateRibbonButton();
            this.btnUpgrade = this.Factory.CreateRibbonButton();
            this.group4 = this.Factory.CreateRibbonGroup();
            this.btnUpdate = this.Factory.CreateRibbonButton();
            this.tab1.SuspendLayout();
            this.group3.SuspendLayout();
            this.group1.SuspendLayout();
            this.group2.SuspendLayout();
            this.group4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tab1
            // 
            this.tab1.Groups.Add(this.group3);
            this.tab1.Groups.Add(this.group1);
            this.tab1.Groups.Add(this.group2);
            this.tab1.Groups.Add(this.group4);
            this.tab1.Label = "Mellefen";
            this.tab1.Name = "tab1";
            // 
            // group3
            // 
            this.group3.Items.Add(this.BtnLogin);
            this.group3.Items.Add(this.LoginUser);
            this.group3.Label = "Account";
            this.group3.Name = "group3";
            // 
            // BtnLogin
            // 
            this.BtnLogin.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.BtnLogin.Image = ((System.Drawing.Image)(resources.GetObject("BtnLogin.Image")));
            this.BtnLogin.Label = "Login";
            this.BtnLogin.Name = "BtnLogin";
            this.BtnLogin.ShowImage = true;
            this.BtnLogin.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnLogin_Click);
            // 
            // LoginUser
            // 
            this.LoginUser.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.LoginUser.Image = ((System.Drawing.Image)(resources.GetObject("LoginUser.Image")));
            this.LoginUser.Items.Add(this.btnSubscription);
            this.LoginUser.Items.Add(this.btnEditProfile);
            this.LoginUser.Items.Add(this.btnLogout);
            this.LoginUser.Label = "UserName";
            this.LoginUser.Name = "LoginUser";
            this.LoginUser.ShowImage = true;
            this.LoginUser.Visible = false;
            // 
            // btnSubscription
            // 
            this.btnSubscription.Image = ((System.Drawing.Image)(resources.GetObject("btnSubscription.Image")));
            this.btnSubscription.Label = "Subscription";
            this.btnSubscription.Name = "btnSubscription";
            this.btnSubscription.ShowImage = true;
            this.btnSubscription.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnSubscription_Click);
            // 
            // btnEditProfile
            // 
            this.btnEditProfile.Image = ((System.Drawing.Image)(resources.GetObject("btnEditProfile.Image")));
            this.btnEditProfile.Label = "Edit Profile";
            this.btnEditProfile.Name = "btnEditProfile";
            this.btnEditProfile.ShowImage = true;
            this.btnEditProfile.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnEditProfile_Click);
            // 
            // btnLogout
            // 
            this.btnLogout.Image = ((System.Drawing.Image)(resources.GetObject("btnLogout.Image")));
            this.btnLogout.Label = "Logout";
            this.btnLogout.Name = "btnLogout";
            this.btnLogout.ShowImage = true;
            this.btnLogout.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnLogout_Click);
            // 
            // group1
            // 
            this.group1.Items.Add(this.btnShow);
            this.group1.Items.Add(this.btnTheme);
            this.group1.Items.Add(this.btnSmartDiagrams);
            this.group1.Items.Add(this.btnIcons);
            this.group1.Items.Add(this.btnVectors);
            this.group1.Label = "Resources";
            this.group1.Name = "group1";
            // 
            // btnShow
            // 
            this.btnShow.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnShow.Enabled = false;
            this.btnShow.Image = global::PelsaRix.Properties.Resources.template_library;
            this.btnShow.Label = "Template Library";
            this.btnShow.Name = "btnShow";
            this.btnShow.ShowImage = true;
            this.btnShow.Tag = "0";
            this.btnShow.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnShow_Click);
            // 
            // btnTheme
            // 
            this.btnTheme.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnTheme.Enabled = false;
            this.btnTheme.Image = global::PelsaRix.Properties.Resources.theme_library;
            this.btnTheme.Label = "Theme Library";
            this.btnTheme.Name = "btnTheme";
            this.btnTheme.ShowImage = true;
            this.btnTheme.Tag = "0";
            this.btnTheme.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnTheme_Click);
            // 
            // btnSmartDiagrams
            // 
            this.btnSmartDiagrams.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnSmartDiagrams.Enabled = false;
            this.btnSmartDiagrams.Image = global::PelsaRix.Properties.Resources.template_library;
            this.btnSmartDiagrams.Label = "Smart Diagram";
            this.btnSmartDiagrams.Name = "btnSmartDiagrams";
            this.btnSmartDiagrams.ShowImage = true;
            this.btnSmartDiagrams.Visible = false;
            // 
            // btnIcons
            // 
            this.btnIcons.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnIcons.Enabled = false;
            this.btnIcons.Image = global::PelsaRix.Properties.Resources.icon_library;
            this.btnIcons.Label = "Icon Library";
            this.btnIcons.Name = "btnIcons";
            this.btnIcons.ShowImage = true;
            this.btnIcons.Tag = "0";
            this.btnIcons.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnIcons_Click);
            // 
            // btnVectors
            // 
            this.btnVectors.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnVectors.Enabled = false;
            this.btnVectors.Image = global::PelsaRix.Properties.Resources.vector_library;
            this.btnVectors.Label = "Vector Library";
            this.btnVectors.Name = "btnVectors";
            this.btnVectors.ShowImage = true;
            this.btnVectors.Tag = "0";
            this.btnVectors.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnVectors_Click);
            // 
            // group2
            // 
            this.group2.Items.Add(this.btnAbout);
            this.group2.Items.Add(this.btnSupport);
            this.group2.Items.Add(this.btnRequest);
            this.group2.Items.Add(this.btnUpgrade);
            this.group2.Label = "Account";
            this.group2.Name = "group2";
            // 
            // btnAbout
            // 
            this.btnAbout.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnAbout.Image = ((System.Drawing.Image)(resources.GetObject("btnAbout.Image")));
            this.btnAbout.Label = "About";
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.ShowImage = true;
            this.btnAbout.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnAbout_Click);
            // 
            // btnSupport
            // 
            this.btnSupport.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnSupport.Image = ((System.Drawing.Image)(resources.GetObject("btnSupport.Image")));
            this.btnSupport.Label = "Support";
            this.btnSupport.Name = "btnSupport";
            this.btnSupport.ShowImage = true;
            this.btnSupport.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnSupport_Click);
            // 
            // btnRequest
            // 
            this.btnRequest.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnRequest.Image = global::PelsaRix.Properties.Resources.New_Request;
            this.btnRequest.Label = "New Request";
            this.btnRequest.Name = "btnRequest";
            this.btnRequest.ShowImage = true;
            this.btnRequest.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnRequest_Click);
            // 
            // btnUpgrade
            // 
            this.btnUpgrade.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnUpgrade.Image = global::PelsaRix.Properties.Resources.Upgrade_Premium;
            this.btnUpgrade.Label = "Upgrade Premium";
            this.btnUpgrade.Name = "btnUpgrade";
            this.btnUpgrade.ShowImage = true;
            this.btnUpgrade.Visible = false;
            this.btnUpgrade.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnUpgrade_Click);
            // 
            // group4
            // 
            this.group4.Items.Add(this.btnUpdate);
            this.group4.Name = "group4";
            // 
            // btnUpdate
            // 
            this.btnUpdate.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnUpdate.Image = ((System.Drawing.Image)(resources.GetObject("btnUpdate.Image")));
            this.btnUpdate.Label = "Update";
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.ShowImage = true;
            this.btnUpdate.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnUpdate_Click);
            // 
            // Ribbon1
            // 
            this.Name = "Ribbon1";
            this.RibbonType = "Microsoft.PowerPoint.Presentation";
            this.Tabs.Add(this.tab1);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.Ribbon1_Load);
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.group3.ResumeLayout(false);
            this.group3.PerformLayout();
            this.group1.ResumeLayout(false);
            this.group1.PerformLayout();
            this.group2.ResumeLayout(false);
            this.group2.PerformLayout();
            this.group4.ResumeLayout(false);
            this.group4.PerformLayout();
            this.ResumeLayout(false);
        }

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tab1;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group1;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group2;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group3;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group4;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnLogin;
        internal Microsoft.Office.Tools.Ribbon.RibbonMenu LoginUser;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnSubscription;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnEditProfile;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnLogout;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton btnShow;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton btnTheme;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton btnSmartDiagrams;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton btnIcons;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton btnVectors;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnAbout;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnSupport;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnRequest;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnUpgrade;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnUpdate;
    }
}
