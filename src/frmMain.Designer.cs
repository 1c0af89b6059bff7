using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TalveRa.CMConfigure.Classes;
using TalveRa.CMConfigure;



namespace TalveRa.CMConfigure
{
	public class frmMain : Form
	{
		#region Constructor, Destructor and default instance management

		//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (wscontrol != null)
					{
						wscontrol.Dispose();
						wscontrol = null;
					}
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}


		private static frmMain defaultInstance;
		private TalveRa.CMConfigure.Classes.WebSiteControl wscontrol;
		private static void defaultInstance_FormClosed(object sender, FormClosedEventArgs e)
		{
			defaultInstance = null;
		}
		#endregion

		private System.ComponentModel.Container components = null;
		internal System.Windows.Forms.OpenFileDialog OpenFileDialog1;
		internal System.Windows.Forms.TextBox lblStatus;
		internal System.Windows.Forms.MenuStrip MenuStrip1;
		internal System.Windows.Forms.ToolStripMenuItem SetupToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem SetupSystemConnectionToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem SetupCompanyConnectionToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem SetupInternetServicesPathToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem SetupWebServiceURLToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem EnterLicenseKeyToolStripMenuItem;
		internal System.Windows.Forms.Label lblVersion;
		internal System.Windows.Forms.ToolStripMenuItem HelpToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem AboutToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem SetupImagesPathToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem SendTestAlertEMailToolStripMenuItem;
		private System.Windows.Forms.ListBox statuslist;
		private System.Windows.Forms.ToolStripMenuItem setupStagingConnectionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem webLinkOptionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem loadRegistryToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveRegistryToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem overridingReportsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem customReportsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem autoReportsToolStripMenuItem;

		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.OpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.lblStatus = new System.Windows.Forms.TextBox();
			this.MenuStrip1 = new System.Windows.Forms.MenuStrip();
			this.SetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SetupSystemConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SetupCompanyConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.setupStagingConnectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SetupInternetServicesPathToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SetupImagesPathToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SetupWebServiceURLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.webLinkOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.EnterLicenseKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SendTestAlertEMailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.loadRegistryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveRegistryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.HelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lblVersion = new System.Windows.Forms.Label();
			this.statuslist = new System.Windows.Forms.ListBox();
			this.overridingReportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.customReportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.autoReportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.MenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// OpenFileDialog1
			// 
			this.OpenFileDialog1.FileName = "OpenFileDialog1";
			// 
			// lblStatus
			// 
			resources.ApplyResources(this.lblStatus, "lblStatus");
			this.lblStatus.BackColor = System.Drawing.SystemColors.Control;
			this.lblStatus.Name = "lblStatus";
			// 
			// MenuStrip1
			// 
			this.MenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.SetupToolStripMenuItem,
				this.HelpToolStripMenuItem});
			resources.ApplyResources(this.MenuStrip1, "MenuStrip1");
			this.MenuStrip1.Name = "MenuStrip1";
			// 
			// SetupToolStripMenuItem
			// 
			this.SetupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.SetupSystemConnectionToolStripMenuItem,
				this.SetupCompanyConnectionToolStripMenuItem,
				this.setupStagingConnectionToolStripMenuItem,
				this.SetupInternetServicesPathToolStripMenuItem,
				this.overridingReportsToolStripMenuItem,
				this.customReportsToolStripMenuItem,
				this.autoReportsToolStripMenuItem,
				this.SetupImagesPathToolStripMenuItem,
				this.SetupWebServiceURLToolStripMenuItem,
				this.webLinkOptionsToolStripMenuItem,
				this.EnterLicenseKeyToolStripMenuItem,
				this.SendTestAlertEMailToolStripMenuItem,
				this.loadRegistryToolStripMenuItem,
				this.saveRegistryToolStripMenuItem});
			this.SetupToolStripMenuItem.Name = "SetupToolStripMenuItem";
			resources.ApplyResources(this.SetupToolStripMenuItem, "SetupToolStripMenuItem");
			// 
			// SetupSystemConnectionToolStripMenuItem
			// 
			this.SetupSystemConnectionToolStripMenuItem.Name = "SetupSystemConnectionToolStripMenuItem";
			resources.ApplyResources(this.SetupSystemConnectionToolStripMenuItem, "SetupSystemConnectionToolStripMenuItem");
			this.SetupSystemConnectionToolStripMenuItem.Click += new System.EventHandler(this.SetupSystemConnectionToolStripMenuItem_Click);
			// 
			// SetupCompanyConnectionToolStripMenuItem
			// 
			this.SetupCompanyConnectionToolStripMenuItem.Name = "SetupCompanyConnectionToolStripMenuItem";
			resources.ApplyResources(this.SetupCompanyConnectionToolStripMenuItem, "SetupCompanyConnectionToolStripMenuItem");
			this.SetupCompanyConnectionToolStripMenuItem.Click += new System.EventHandler(this.SetupCompanyConnectionToolStripMenuItem_Click);
			// 
			// setupStagingConnectionToolStripMenuItem
			// 
			this.setupStagingConnectionToolStripMenuItem.Name = "setupStagingConnectionToolStripMenuItem";
			resources.ApplyResources(this.setupStagingConnectionToolStripMenuItem, "setupStagingConnectionToolStripMenuItem");
			this.setupStagingConnectionToolStripMenuItem.Click += new System.EventHandler(this.setupStagingConnectionToolStripMenuItem_Click);
			// 
			// SetupInternetServicesPathToolStripMenuItem
			// 
			this.SetupInternetServicesPathToolStripMenuItem.Name = "SetupInternetServicesPathToolStripMenuItem";
			resources.ApplyResources(this.SetupInternetServicesPathToolStripMenuItem, "SetupInternetServicesPathToolStripMenuItem");
			this.SetupInternetServicesPathToolStripMenuItem.Click += new System.EventHandler(this.SetupInternetServicesPathToolStripMenuItem_Click);
			// 
			// SetupImagesPathToolStripMenuItem
			// 
			this.SetupImagesPathToolStripMenuItem.Name = "SetupImagesPathToolStripMenuItem";
			resources.ApplyResources(this.SetupImagesPathToolStripMenuItem, "SetupImagesPathToolStripMenuItem");
			this.SetupImagesPathToolStripMenuItem.Click += new System.EventHandler(this.SetupImagesPathToolStripMenuItem_Click);
			// 
			// SetupWebServiceURLToolStripMenuItem
			// 
			this.SetupWebServiceURLToolStripMenuItem.Name = "SetupWebServiceURLToolStripMenuItem";
			resources.ApplyResources(this.SetupWebServiceURLToolStripMenuItem, "SetupWebServiceURLToolStripMenuItem");
			this.SetupWebServiceURLToolStripMenuItem.Click += new System.EventHandler(this.SetupWebServiceURLToolStripMenuItem_Click);
			// 
			// webLinkOptionsToolStripMenuItem
			// 
			this.webLinkOptionsToolStripMenuItem.Name = "webLinkOptionsToolStripMenuItem";
			resources.ApplyResources(this.webLinkOptionsToolStripMenuItem, "webLinkOptionsToolStripMenuItem");
			this.webLinkOptionsToolStripMenuItem.Click += new System.EventHandler(this.webLinkOptionsToolStripMenuItem_Click);
			// 
			// EnterLicenseKeyToolStripMenuItem
			// 
			this.EnterLicenseKeyToolStripMenuItem.Name = "EnterLicenseKeyToolStripMenuItem";
			resources.ApplyResources(this.EnterLicenseKeyToolStripMenuItem, "EnterLicenseKeyToolStripMenuItem");
			this.EnterLicenseKeyToolStripMenuItem.Click += new System.EventHandler(this.EnterLicenseKeyToolStripMenuItem_Click);
			// 
			// SendTestAlertEMailToolStripMenuItem
			// 
			this.SendTestAlertEMailToolStripMenuItem.Name = "SendTestAlertEMailToolStripMenuItem";
			resources.ApplyResources(this.SendTestAlertEMailToolStripMenuItem, "SendTestAlertEMailToolStripMenuItem");
			this.SendTestAlertEMailToolStripMenuItem.Click += new System.EventHandler(this.SendTestAlertEMailToolStripMenuItem_Click);
			// 
			// loadRegistryToolStripMenuItem
			// 
			this.loadRegistryToolStripMenuItem.Name = "loadRegistryToolStripMenuItem";
			resources.ApplyResources(this.loadRegistryToolStripMenuItem, "loadRegistryToolStripMenuItem");
			this.loadRegistryToolStripMenuItem.Click += new System.EventHandler(this.loadRegistry_Click);
			// 
			// saveRegistryToolStripMenuItem
			// 
			this.saveRegistryToolStripMenuItem.Name = "saveRegistryToolStripMenuItem";
			resources.ApplyResources(this.saveRegistryToolStripMenuItem, "saveRegistryToolStripMenuItem");
			this.saveRegistryToolStripMenuItem.Click += new System.EventHandler(this.saveRegistry_Click);
			// 
			// HelpToolStripMenuItem
			// 
			this.HelpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.AboutToolStripMenuItem});
			this.HelpToolStripMenuItem.Name = "HelpToolStripMenuItem";
			resources.ApplyResources(this.HelpToolStripMenuItem, "HelpToolStripMenuItem");
			// 
			// AboutToolStripMenuItem
			// 
			this.AboutToolStripMenuItem.Name = "AboutToolStripMenuItem";
			resources.ApplyResources(this.AboutToolStripMenuItem, "AboutToolStripMenuItem");
			this.AboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItem_Click);
			// 
			// lblVersion
			// 
			resources.ApplyResources(this.lblVersion, "lblVersion");
			this.lblVersion.Name = "lblVersion";
			// 
			// statuslist
			// 
			resources.ApplyResources(this.statuslist, "statuslist");
			this.statuslist.FormattingEnabled = true;
			this.statuslist.Name = "statuslist";
			// 
			// overridingReportsToolStripMenuItem
			// 
			this.overridingReportsToolStripMenuItem.Name = "overridingReportsToolStripMenuItem";
			resources.ApplyResources(this.overridingReportsToolStripMenuItem, "overridingReportsToolStripMenuItem");
			this.overridingReportsToolStripMenuItem.Click += new System.EventHandler(this.overridingReportsToolStripMenuItem_Click);
			// 
			// customReportsToolStripMenuItem
			// 
			this.customReportsToolStripMenuItem.Name = "customReportsToolStripMenuItem";
			resources.ApplyResources(this.customReportsToolStripMenuItem, "customReportsToolStripMenuItem");
			this.customReportsToolStripMenuItem.Click += new System.EventHandler(this.customReportsToolStripMenuItem_Click);
			// 
			// autoReportsToolStripMenuItem
			// 
			this.autoReportsToolStripMenuItem.Name = "autoReportsToolStripMenuItem";
			resources.ApplyResources(this.autoReportsToolStripMenuItem, "autoReportsToolStripMenuItem");
			this.autoReportsToolStripMenuItem.Click += new System.EventHandler(this.autoReportsToolStripMenuItem_Click);
			// 
			// frmMain
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.statuslist);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.MenuStrip1);
			this.MainMenuStrip = this.MenuStrip1;
			this.Name = "frmMain";
			this.Activated += new System.EventHandler(this.frmMain_Activated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.MenuStrip1.ResumeLayout(false);
			this.MenuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private static void SendEMailWarning(string Message)
		{
			SendEmail se = new SendEmail();
            se.SendEMailASync(Message);
		}

		private void AddMessage(string message)
		{
			if (this.statuslist.InvokeRequired) {
				AddMessageCallback d =  AddMessage;
				this.Invoke(d, new object[] { message });
			} else {
				this.statuslist.Items.Add(message);
				this.statuslist.SelectedIndex = this.statuslist.Items.Count - 1;
				this.statuslist.Refresh();
				this.lblStatus.Text = message;
				this.lblStatus.Refresh(); 
			}
		}
		private void ErrorLogItOnly(string area, string message)
		{
			ErrorLogs.LogitOnly(message, area) ;
			if (message.StartsWith("!!") || area.EndsWith("!!")) {
				SendEMailWarning(area + " " + message);
			}
		}
		private void informjobstarted(string message)
		{
			if (this.statuslist.InvokeRequired) {
				CompleteCallback d = informjobstarted;
				this.Invoke(d, new object[] { message });
			} else {
				this.statuslist.Items.Clear();
			}
		}
		private void informjobended(string message)
		{
			if (this.statuslist.InvokeRequired) {
				CompleteCallback d = informjobended;
				this.Invoke(d, new object[] { message});
			} else {
				this.lblStatus.Text = "";
			}
		}

		private  void CallExternalSystemHook()
		{
			try {
				string hookProgram =  PSGlobals.appSettings.GetValue("@", "ExternalOrderCall");
				if (string.IsNullOrEmpty(hookProgram)) return;
				if (hookProgram == null)
					return;
				Process proc = Process.Start(hookProgram);
				if (proc == null)
					return;
				proc.WaitForExit();
			} catch (Exception ex) {
				ErrorLogItOnly("Main CallExternalSystemHook", ex.ToString());
				AddMessage("Main Call External System Hook Failed");
			}
		}

		private static void RunDSNSetup()
		{
			dlgCompanyDSN dlg = new dlgCompanyDSN(PSGlobals.CompanyLetter);
			dlg.ShowDialog();
			dlg.Dispose();
		}
		private static void RunStageDSNSetup()
		{
			dlgStageDSN dlg = new dlgStageDSN(PSGlobals.CompanyLetter);
			dlg.ShowDialog();
			dlg.Dispose();
		}

		private static void RunWebServiceSetup()
		{
			dlgWebService dlg = new dlgWebService(PSGlobals.CompanyLetter);
			dlg.ShowDialog();
			dlg.Dispose();
		}
		private static void RunWebLinkOptionsSetup()
		{
			dlgSetupOptions dlg = new dlgSetupOptions(PSGlobals.CompanyLetter);
			dlg.ShowDialog();
			dlg.Dispose();
		}

		private static void RunImgSetup()
		{
			dlgImagesPath dlg = new dlgImagesPath(PSGlobals.CompanyLetter);
			dlg.ShowDialog();
			dlg.Dispose();
		}

		private static void RunISSetup()
		{
			dlgInternetServices dlg = new dlgInternetServices(PSGlobals.CompanyLetter);
			dlg.ShowDialog();
			dlg.Dispose();
		}

		private static void RunSystemDSNSetup()
		{
			dlgSystemDSN dlg = new dlgSystemDSN();
			dlg.ShowDialog();
			dlg.Dispose();
		}

		private static void RunLicenseSetup()
		{
			dlgLicenseKey dlg = new dlgLicenseKey();
			dlg.ShowDialog();
			dlg.Dispose();
		}

		private static void RunAbout()
		{
			dlgAbout dlg = new dlgAbout();
			dlg.ShowDialog();
			dlg.Dispose();
		}

        private void prepareControl()
        {
            if (wscontrol == null)
            {
                wscontrol = new WebSiteControl();
                wscontrol.logit += ErrorLogItOnly;
                wscontrol.updatestatus += AddMessage;
                wscontrol.jobstarted += informjobstarted;
                wscontrol.jobcompleted += informjobended;
            }
        }

        public frmMain()
		{
			InitializeComponent();
			if (defaultInstance == null)
				defaultInstance = this;
		}

        bool blnLoaded = false;
        public void frmMain_Activated(object sender, System.EventArgs e)
		{
            if (blnLoaded)
                return;

            if (PSGlobals.DSN == null)
            {
                PSGlobals.LoadDsn(PSGlobals.CompanyLetter);
            }

            ErrorLogItOnly("Running " + Assembly.GetExecutingAssembly().GetName().Version?.ToString(), "Form Activated");
            this.lblVersion.Text = $"Version: {Assembly.GetExecutingAssembly().GetName().Version}";

            blnLoaded = true;
        }

		public void frmMain_FormClosed(System.Object sender, FormClosedEventArgs e)
		{
			ErrorLogItOnly("Program Closed", "UnLoading");
			PSGlobals.CommitAppSettings();
		}

        public void frmMain_Load(object sender, System.EventArgs e)
        {
            this.Text += " - " + PSGlobals.CompanyLetter;
            ErrorLogs.blnNoMessageBox = false;
        }

        private bool isBackgroundRunning()
        {
            if (wscontrol == null)
                return false;

            if (!wscontrol.isRunning())
                return false;

            MessageBox.Show(CMPublishWeb.frmMain_isBackgroundRunning_Please_Wait_for_existing_task_to_complete);
            return true;
        }

        private void frmMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
            if (!isBackgroundRunning())
                return;

            e.Cancel = true;
		}
		

		public void SetupSystemConnectionToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
            if (isBackgroundRunning())
                return;

            RunSystemDSNSetup();
		}
        private void setupStagingConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (isBackgroundRunning())
                return;

            RunStageDSNSetup();
        }

        public void SetupCompanyConnectionToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
            if (isBackgroundRunning())
                return;

            RunDSNSetup();
		}
		

		public void SetupInternetServicesPathToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
            if (isBackgroundRunning())
                return;

            RunISSetup();
		}

		public void SetupImagesPathToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
            if (isBackgroundRunning())
                return;

            RunImgSetup();
		} 

		public void SetupWebServiceURLToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
            if (isBackgroundRunning())
                return;

            RunWebServiceSetup();
		}

        private void webLinkOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (isBackgroundRunning())
                return;

            RunWebLinkOptionsSetup();
        }

        public void EnterLicenseKeyToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			if (PSGlobals.CompanyLetter == "")
				return;

			if (PSGlobals.DSN == null)
			{
				PSGlobals.LoadDsn(PSGlobals.CompanyLetter);
			}
			PSGlobals.DatabaseGUID = UtilityFunctions.ReadSettings(PSGlobals.DSN, "GUID");
			if (string.IsNullOrEmpty(PSGlobals.DatabaseGUID))
			{
				PSGlobals.DatabaseGUID = Guid.NewGuid().ToString();
				UtilityFunctions.SaveSetting(PSGlobals.DSN, "GUID", PSGlobals.DatabaseGUID);
			}

            WebSiteControl licensecontrol = new WebSiteControl();
            licensecontrol.logit += ErrorLogItOnly;
            licensecontrol.updatestatus += AddMessage;
            licensecontrol.jobstarted += informjobstarted;
            licensecontrol.jobcompleted += informjobended;
            licensecontrol.LinkToControl();
 		}


		public void AboutToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			RunAbout();
		}

		public void SendTestAlertEMailToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
		{
			SendEmail se = new SendEmail();
			se.updatestatus += AddMessage;
            se.SendEMailASync("Test email message");
        }

        private void loadRegistry_Click(object sender, EventArgs e)
        {
            dlgLoadRegistry lr = new dlgLoadRegistry();
            lr.ShowDialog();
            lr.Dispose();
        }

        private void saveRegistry_Click(object sender, EventArgs e)
        {
            dlgSaveRegistry lr = new dlgSaveRegistry();
            lr.ShowDialog();
            lr.Dispose();
        }

        private void overridingReportsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (PSGlobals.CompanyLetter == "")
                return;

            dlgOverriding dlg = new dlgOverriding(0, PSGlobals.CompanyLetter);
            dlg.ShowDialog();
            dlg.Dispose();
        }

        private void customReportsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (PSGlobals.CompanyLetter == "")
                return;

            dlgOverriding dlg = new dlgOverriding(1, PSGlobals.CompanyLetter);
            dlg.ShowDialog();
            dlg.Dispose();
        }


        private void autoReportsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (PSGlobals.CompanyLetter == "")
                return;

            dlgOverriding dlg = new dlgOverriding(2, PSGlobals.CompanyLetter);
            dlg.ShowDialog();
            dlg.Dispose();
        }

        private delegate void AddMessageCallback(string message);
        private delegate void CompleteCallback(string message);
    }
}
