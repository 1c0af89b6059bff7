/*
 * Tests the startup path of the configuration tool through its windows. Each test starts from
 * fresh settings and, in most cases, a system and company connection from TestSupport. It then
 * runs the program with chosen command-line arguments and a callback that gets each form as it
 * appears. The callbacks fill in or click controls on the company picker, the system connection
 * dialog or the main window. The tests then check which forms were seen, the values they held, and
 * the globals and stored settings left behind.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Exponential.Shared.Utility;
using Microsoft.Win32;
using TalveRa.CMConfigure;
using TalveRa.CMConfigure.Classes;
using Xunit;

namespace CMConfigure.Tests
{
    /// <summary>
    /// The window run of Program.Main: system connection, logon check, company picker, main window.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Puts two companies into the Companies table of the system database so the picker has
        /// something to list. Each row gets its own parameterized command on one open connection.
        /// </summary>
        private static void AddCompanies(string systemDsn)
        {
            using (SqlConnection connection = new SqlConnection(systemDsn))
            {
                connection.Open();
                // The order A then B matters: the picker test expects its entries in this order
                // and picks index 1 expecting B.
                foreach (string[] company in new[] { new[] { "A", "Alpha Ltd" }, new[] { "B", "Beta Ltd" } })
                {
                    SqlCommand command = new SqlCommand("INSERT INTO Companies (letter, name) VALUES (@letter, @name)", connection);
                    command.Parameters.AddWithValue("@letter", company[0]);
                    command.Parameters.AddWithValue("@name", company[1]);
                    command.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void CompanyLetterSkipsThePickerAndOpensTheMainWindowWithItsResources()
        {
            TestSupport.NewSettings();
            TestSupport.SystemAndCompany(out _, out _);
            List<string> seen = new List<string>();
            string[] menu = null;

            // "/D:A" names company A on the command line, and the test expects the picker to be
            // skipped.
            TestSupport.RunMain(new[] { "/D:A" }, form =>
            {
                seen.Add(form.GetType().Name);
                if (form is frmMain main)
                {
                    // Flattens the menu into each top-level item followed by its drop-down items,
                    // so the assertion below checks the exact sequence.
                    menu = TestSupport.Field<MenuStrip>(main, "MenuStrip1").Items.Cast<ToolStripMenuItem>()
                        .SelectMany(item => new[] { item }.Concat(item.DropDownItems.Cast<ToolStripItem>())).Select(item => item.Text).ToArray();
                    // The Activated handler is called directly so the title and version label are
                    // set before they are checked.
                    main.frmMain_Activated(main, EventArgs.Empty);
                    Assert.Equal("CM Configure - A", main.Text);
                    Assert.StartsWith("Version: 1.", main.lblVersion.Text);
                    main.Close();
                }
            });

            // seen holds the type name of every form the run showed.
            Assert.DoesNotContain("dlgPickCompany", seen);
            Assert.Equal(new[] { "Setup", "Setup System Connection", "Setup Company Connection", "Setup Staging Connection",
                "Setup Internet Services Path", "Overriding Reports", "Custom Reports", "Auto Reports", "Setup Images Path",
                "Setup Web Service URL", "Web Link Options", "Enter License Key", "Send Test Alert EMail", "Load Registry",
                "Save Registry", "Help", "About" }, menu);
        }

        [Fact]
        public void PickerNeedsAChoiceAndOpensTheChosenCompany()
        {
            TestSupport.NewSettings();
            TestSupport.SystemAndCompany(out string systemDsn, out _);
            AddCompanies(systemDsn);
            string[] listed = null;
            string message = null;
            string title = null;

            TestSupport.RunMain(new string[0], form =>
            {
                // The listed == null guard makes this sequence run only on the first call that
                // gets a picker.
                if (form is dlgPickCompany picker && listed == null)
                {
                    listed = picker.lstCompanies.Items.Cast<string>().ToArray();
                    // Clicking OK with nothing selected leaves the picker open and shows the
                    // message read on the next line.
                    picker.OK_Button.PerformClick();
                    message = picker.lblMessage.Text;
                    // Index 1 is "B - Beta Ltd" in the listed order, so the main window should
                    // open for B.
                    picker.lstCompanies.SelectedIndex = 1;
                    picker.OK_Button.PerformClick();
                }
                else if (form is frmMain main)
                {
                    title = main.Text;
                    main.Close();
                }
            });

            Assert.Equal(new[] { "A - Alpha Ltd", "B - Beta Ltd" }, listed);
            Assert.Equal("A company must be chosen", message);
            Assert.Equal("CM Configure - B", title);
            // The choice also ends up in the global company letter, not just the window title.
            Assert.Equal("B", PSGlobals.CompanyLetter);
        }

        [Fact]
        public void CancelInThePickerExits()
        {
            TestSupport.NewSettings();
            TestSupport.SystemAndCompany(out _, out _);
            List<string> seen = new List<string>();

            // A /D without a letter selects none, so the picker opens.
            TestSupport.RunMain(new[] { "/D" }, form =>
            {
                seen.Add(form.GetType().Name);
                if (form is dlgPickCompany picker)
                    picker.Cancel_Button.PerformClick();
            });

            Assert.Contains("dlgPickCompany", seen);
            Assert.DoesNotContain("frmMain", seen);
        }

        [Fact]
        public void WithoutSystemConnectionTheDialogAsksForItAndTheRunGoesOn()
        {
            // The returned settings file path is used at the end to read back what the dialog
            // stored.
            string file = TestSupport.NewSettings();
            TestSupport.NewDatabase(out string database);
            string title = null;
            // A registry entry for the system connection without its connection value counts as none.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Exponential\TalveRa\2.0\Data Sources\TalveRa System Database"))
                key.SetValue("DS Local Type", "0");

            TestSupport.RunMain(new[] { "/D:A" }, form =>
            {
                // The Visible check makes the fields get filled only while the dialog is actually
                // shown.
                if (form is dlgSystemDSN dialog && dialog.Visible)
                {
                    dialog.txtServerName.Text = "127.0.0.1," + TestSupport.SqlPort;
                    dialog.txtDatabaseName.Text = database;
                    dialog.txtUserName.Text = "sa";
                    dialog.txtPassword.Text = "s'ecret";
                    dialog.cmdOK.PerformClick();
                }
                else if (form is frmMain main)
                {
                    title = main.Text;
                    main.Close();
                }
            });

            Assert.Equal("CM Configure - A", title);
            // The system connection string now points at the database entered in the dialog.
            Assert.Contains("Initial Catalog=" + database, PSGlobals.SystemDSN);
            string password = new AppSettings(file).GetConnection("@", "System Data Source").Attributes["Password"].Value;
            // The stored password differs from the typed one but decrypts back to it, so it is
            // kept in encrypted form.
            Assert.NotEqual("s'ecret", password);
            Assert.Equal("s'ecret", Crypto.StringDecrypt(password));
        }

        [Fact]
        public void FailedLogonShowsTheSystemDialogOnceAndExits()
        {
            TestSupport.NewSettings();
            // The system connection points at a port from FreePort, and the test expects the logon
            // to fail and report it.
            PSGlobals.SaveDsn("@", "System Data Source", "127.0.0.1," + TestSupport.FreePort(), "", "CMSystem", "sa", "x", false, "", "");
            int shown = 0;
            List<string> seen = new List<string>();
            // Console output is captured to check the failure message, and the finally block puts
            // the original writer back even if the run throws.
            StringWriter console = new StringWriter();
            TextWriter original = Console.Out;
            Console.SetOut(console);
            try
            {
                TestSupport.RunMain(new[] { "/D:A" }, form =>
                {
                    seen.Add(form.GetType().Name);
                    if (form is dlgSystemDSN dialog && dialog.Visible)
                    {
                        shown++;
                        dialog.cmdCancel.PerformClick();
                    }
                });
            }
            finally
            {
                Console.SetOut(original);
            }

            // After Cancel the dialog is not shown again, and the run ends without opening the
            // main window.
            Assert.Equal(1, shown);
            Assert.Contains("System DSN Failed", console.ToString());
            Assert.DoesNotContain("frmMain", seen);
        }
    }
}
