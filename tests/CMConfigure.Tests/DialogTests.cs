using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Exponential.Shared.Utility;
using TalveRa.CMConfigure;
using TalveRa.CMConfigure.Classes;
using Xunit;

namespace CMConfigure.Tests
{
    /// <summary>
    /// The setup dialogs: each one's OK saves where the program reads, and Cancel saves nothing.
    /// </summary>
    public class DialogTests
    {
        private static dlgSetDSN NewDsnDialog(string kind)
        {
            switch (kind)
            {
                case "System Data Source": return new dlgSystemDSN();
                case "Company Data Source": return new dlgCompanyDSN("A");
                default: return new dlgStageDSN("A");
            }
        }

        [Theory]
        [InlineData("System Data Source", "@")]
        [InlineData("Company Data Source", "A")]
        [InlineData("SQL Stage Database", "A")]
        public void ConnectionDialogSavesOnOkAndShowsItAgain(string id, string company)
        {
            string file = TestSupport.NewSettings();

            TestSupport.Run(NewDsnDialog(id), form =>
            {
                dlgSetDSN dialog = (dlgSetDSN)form;
                dialog.txtServerName.Text = " srv,1433 ";
                dialog.txtDatabaseName.Text = "CM" + company;
                dialog.txtUserName.Text = "user";
                dialog.txtPassword.Text = "pa'ss";
                dialog.txtFailoverServer.Text = "fo";
                dialog.cmdOK.PerformClick();
            });

            XmlNode node = new AppSettings(file).GetConnection(company, id);
            Assert.Equal("srv,1433", node.Attributes["Data_Source"].Value);
            Assert.Equal("pa'ss", Crypto.StringDecrypt(node.Attributes["Password"].Value));
            Assert.Equal(PSGlobals.getDefaultProvider(), node.Attributes["Provider"].Value);
            if (id == "System Data Source")
                Assert.Equal(PSGlobals.BuildDsn("srv,1433", "fo", "CM@", "user", "pa'ss", false, "", ""), PSGlobals.SystemDSN);
            if (id == "Company Data Source")
                Assert.Equal(PSGlobals.BuildDsn("srv,1433", "fo", "CMA", "user", "pa'ss", false, "", ""), PSGlobals.DSN);

            dlgSetDSN again = NewDsnDialog(id);
            Assert.Equal("srv,1433", again.txtServerName.Text);
            Assert.Equal("pa'ss", again.txtPassword.Text);
            Assert.Equal("fo", again.txtFailoverServer.Text);
        }

        [Fact]
        public void MainWindowIsUsableAgainAfterAConnectionDialog()
        {
            TestSupport.NewSettings();
            PSGlobals.CompanyLetter = "A";
            frmMain main = new frmMain();
            main.Show();

            TestSupport.OnIdle(() => main.SetupCompanyConnectionToolStripMenuItem_Click(main, EventArgs.Empty), form =>
            {
                if (form is dlgCompanyDSN dialog && dialog.Visible)
                    dialog.cmdOK.PerformClick();
            });

            Assert.True(main.Enabled);
            main.Close();
        }

        [Fact]
        public void CancelLeavesTheSettingsAsTheyWere()
        {
            string file = TestSupport.NewSettings();
            PSGlobals.SavePath("A", "CustomReports", "/old");
            string before = File.ReadAllText(file);

            TestSupport.Run(new dlgCompanyDSN("A"), form =>
            {
                ((dlgSetDSN)form).txtServerName.Text = "other";
                ((dlgSetDSN)form).cmdCancel.PerformClick();
            });
            Assert.Equal(DialogResult.Cancel, TestSupport.Run(new dlgOverriding(1, "A"), form =>
            {
                ((dlgValues)form).txtValues[0].Text = "/new";
                ((dlgValues)form).Cancel_Button.PerformClick();
            }));

            Assert.Equal(before, File.ReadAllText(file));
        }

        [Fact]
        public void ReportsFolderSavesAndReloads()
        {
            string file = TestSupport.NewSettings();

            TestSupport.Run(new dlgOverriding(2, "A"), form =>
            {
                Assert.Equal("Auto Reports - A", form.Text);
                ((dlgValues)form).txtValues[0].Text = "/srv/auto";
                ((dlgValues)form).OK_Button.PerformClick();
            });

            Assert.Equal("/srv/auto", new AppSettings(file).GetConnection("A", "AutoReports").Attributes["Folder_Path"].Value);
            Assert.Equal("/srv/auto", new dlgOverriding(2, "A").txtValues[0].Text);
        }

        [Fact]
        public void InternetServicesMakesItsFolders()
        {
            TestSupport.NewSettings();
            string root = Path.Combine(TestSupport.NewFolder(), "is");

            TestSupport.Run(new dlgInternetServices("A"), form =>
            {
                ((dlgValues)form).txtValues[0].Text = root;
                ((dlgValues)form).OK_Button.PerformClick();
            });

            foreach (string folder in new[] { "Temp", "Orders", "VanStock" })
                Assert.True(Directory.Exists(Path.Combine(root, "WebShop", folder)), folder);
        }

        [Fact]
        public void ImagesDialogKeepsBothFoldersAndTheFlags()
        {
            string file = TestSupport.NewSettings();
            string images = TestSupport.NewFolder();
            string answers = TestSupport.NewFolder();

            TestSupport.Run(new dlgImagesPath("A"), form =>
            {
                dlgImagesPath dialog = (dlgImagesPath)form;
                dialog.txtValues[0].Text = images;
                dialog.txtValues[1].Text = answers;
                dialog.chkByAccount.Checked = true;
                dialog.chkByQuestionID.Checked = true;
                dialog.OK_Button.PerformClick();
            });

            XmlNode node = new AppSettings(file).GetConnection("A", "Answer Images Folder");
            Assert.Equal("Y", node.Attributes["Folder_ByAccount"].Value);
            Assert.Equal("", node.Attributes["Folder_ByRep"].Value);
            dlgImagesPath again = new dlgImagesPath("A");
            Assert.Equal(images, again.txtValues[0].Text);
            Assert.Equal(answers, again.txtValues[1].Text);
            Assert.Equal(new[] { false, true, false, true },
                new[] { again.chkByRep.Checked, again.chkByAccount.Checked, again.chkByQuestion.Checked, again.chkByQuestionID.Checked });
        }

        [Fact]
        public void WebServiceSavesUrlAndKeyInTheCompanyDatabase()
        {
            TestSupport.NewSettings();
            TestSupport.SystemAndCompany(out _, out string companyDsn);

            TestSupport.Run(new dlgWebService("A"), form =>
            {
                ((dlgValues)form).txtValues[0].Text = "http://shop.example/ws";
                ((dlgValues)form).txtValues[1].Text = "site-key";
                ((dlgValues)form).OK_Button.PerformClick();
            });

            Assert.Equal("http://shop.example/ws", UtilityFunctions.LoadWebService(companyDsn));
            Assert.Equal("site-key", new dlgWebService("A").txtValues[1].Text);
        }

        [Fact]
        public void WebLinkOptionsSavesTheAlertValues()
        {
            string file = TestSupport.NewSettings();

            TestSupport.Run(new dlgSetupOptions("A"), form =>
            {
                for (int i = 0; i < 4; i++)
                    ((dlgValues)form).txtValues[i].Text = "value" + i;
                ((dlgValues)form).OK_Button.PerformClick();
            });

            Assert.Equal("value3", new AppSettings(file).GetValue("@", "EmailTo"));
            Assert.Equal("value1", new dlgSetupOptions("A").txtValues[1].Text);
        }

        [Fact]
        public void AboutShowsTheVersionAndCopyright()
        {
            string about = null;

            TestSupport.OnIdle(() => new frmMain().AboutToolStripMenuItem_Click(null, EventArgs.Empty), form =>
            {
                if (form is dlgAbout dialog && about == null)
                {
                    about = dialog.lblAbout.Text;
                    dialog.OK_Button.PerformClick();
                }
            });

            Assert.Contains("v" + typeof(frmMain).Assembly.GetName().Version, about);
            Assert.Contains("Copyright (c) Northwind Software Ltd 2011-" + DateTime.Today.Year, about);
        }

        [Fact]
        public void LoadRegistryAndSaveRegistryCopyTheSettings()
        {
            string file = TestSupport.NewSettings("<CMLoad><CMCompany Company=\"R\">" +
                "<Connection ID=\"Company Data Source\" Data_Source=\"srv\" Failover_Partner=\"\" Database=\"CMR\" UserID=\"u\" Password=\"" + Crypto.StringEncrypt("pw") + "\" Integrated_Security=\"\" Provider=\"P\" Auto_Translate=\"\" />" +
                "<Connection ID=\"GenericExport\" Folder_Path=\"/export\" /></CMCompany></CMLoad>");
            string saved = Path.Combine(TestSupport.NewFolder(), "saved.xml");

            TestSupport.Run(new dlgLoadRegistry(), form =>
            {
                ((dlgLoadRegistry)form).txtFileToLoad.Text = file;
                ((dlgLoadRegistry)form).OK_Button.PerformClick();
            });
            Assert.Equal("/export", PSGlobals.ReadRegistryString("Data Sources\\Generic Export For Company R", "DS Local Path"));

            TestSupport.Run(new dlgSaveRegistry(), form =>
            {
                ((dlgSaveRegistry)form).txtFileToLoad.Text = saved;
                ((dlgSaveRegistry)form).OK_Button.PerformClick();
            });
            AppSettings settings = new AppSettings(saved);
            Assert.Equal("CMR", settings.GetConnection("R", "Company Data Source").Attributes["Database"].Value);
            Assert.Equal("pw", Crypto.StringDecrypt(settings.GetConnection("R", "Company Data Source").Attributes["Password"].Value));
            Assert.Equal("/export", settings.GetConnection("R", "GenericExport").Attributes["Folder_Path"].Value);
        }
    }
}
