/*
 * Entry point that reads command-line switches and then either copies settings between a file and
 * the registry in console mode, or checks the system DSN and company letter before opening the
 * main form. All switches are read before any action runs, and the choices are kept in static
 * PSGlobals state that later steps and the form read. A load or save request ends the program
 * before any database check. Log lines go through ErrorLogItOnly, which also echoes them to the
 * console.
 */
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TalveRa.CMConfigure.Classes;

namespace TalveRa.CMConfigure
{
    static class Program
    {
        /// <summary>
        /// Win32 ShowWindow commands used by the two console helpers below.
        /// </summary>
        const int SW_HIDE = 0;
        const int SW_SHOW = 5;

        /// <summary>
        /// Built only by prepareControl, which attaches this class's console handlers to its
        /// events; Main resets it to null before the form starts.
        /// </summary>
        static WebSiteControl wscontrol;

        [STAThread()]
        static void Main(string[] args)
        {

            string outputfile = null;
            string argfile = null;

            bool AutoRun = false;

            // The UI culture takes the machine culture first, so resources still follow the user's
            // language, and only then is formatting switched to en-GB; swapping these two lines
            // would make the UI culture en-GB as well.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");

            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            foreach (var arg in args)
            {
                // Split at the first colon only, so a value such as a path with a drive letter
                // ("/L:C:\x.cfg") stays whole in parts[1]. A switch given without a colon gets an
                // empty value, as it does with a colon and nothing after it.
                string[] parts = arg.Split(new char[] { ':' }, 2);
                if (parts.Length == 1) parts = new[] { parts[0], "" };
                // Matching ignores case, so "/s:x" works like "/S:x"; unknown switches are skipped
                // without any message.
                switch (parts[0].ToUpper())
                {
                    case "/?":
                        // Help is shown and the program ends straight away, so any switches after
                        // "/?" are never read.
                        ShowConsoleWindow();

                        Console.WriteLine("");
                        Console.WriteLine("Command line options:");
                        Console.WriteLine("/D:x         Select Company letter x");
                        Console.WriteLine("/S:file      Save the registry's Data Sources to the settings file");
                        Console.WriteLine("/L:file      Load the settings file into the registry");

                        Application.Exit();
                        return;

                    case "/D":
                        PSGlobals.CompanyLetter = parts[1].Trim();
                        break;
                    case "/S":
                        outputfile = parts[1];
                        AutoRun = true;
                        break;
                    case "/L":
                        argfile = parts[1];
                        AutoRun = true;
                        break;
                }
            }

            if (!AutoRun)
            {
                HideConsoleWindow();
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
            }
            else 
            {
                Console.WriteLine("TalveRa - CM Web Shop Link v" + version);
                Console.WriteLine($"Copyright (c) Northwind Software Ltd 2011-{DateTime.Today.Year}");
            }

            // Turns on TLS 1.0 to 1.2 for outgoing web requests made through ServicePointManager.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

            ErrorLogItOnly("Loading", "Program Started v" + version + " " + (AutoRun ? "Auto" : "Interactive"));

            // Load is checked before save, so when both /L and /S are given only the load runs.
            if (!string.IsNullOrEmpty(argfile))
            {
                LoadFromFile(argfile);
                Application.Exit();
                return;
            }

            if (!string.IsNullOrEmpty(outputfile))
            {
                SaveToFile(outputfile);
                Application.Exit();
                return;
            }

            PSGlobals.LoadSystemDsn();

            if (string.IsNullOrEmpty(PSGlobals.SystemDSN))
            {
                // The setup dialog is shown in both modes; if the DSN is still empty afterwards
                // the program ends.
                RunSystemDSNSetup();
                if (string.IsNullOrEmpty(PSGlobals.SystemDSN))
                {
                    Application.Exit();
                    return;
                }
            }

            if (!UtilityFunctions.CheckSystemLogon(PSGlobals.SystemDSN))
            {
                ErrorLogItOnly("System DSN Failed", "Loading");
                // After a failed logon the setup dialog is shown, but the program then exits
                // regardless, so new settings take effect only on the next start.
                RunSystemDSNSetup();
                Application.Exit();
                return;
            }

            UtilityFunctions.CheckSystemDrawing(PSGlobals.SystemDSN);

            if (string.IsNullOrEmpty(PSGlobals.CompanyLetter))
            {
                ErrorLogItOnly("No Company", "Loading");
                // In console mode no dialog is shown; an email warning is sent instead and the run
                // stops.
                if (AutoRun)
                {
                    SendEMailWarning("No Company Letter found");
                    Application.Exit();
                    return;
                }
                else
                {
                    dlgPickCompany dlg = new dlgPickCompany();

                    if (dlg.ShowDialog() == DialogResult.Cancel)
                    {
                        Application.Exit();
                        return;
                    }

                    PSGlobals.CompanyLetter = dlg.strSelLetter;
                    dlg.Dispose();
                }
            }

            wscontrol = null;

            Application.Run(new TalveRa.CMConfigure.frmMain());
        }

        
        /// <summary>
        /// GetConsoleWindow gives zero when the process has no console, so one is allocated to make
        /// later Console output visible; otherwise the existing window is shown again.
        /// </summary>
        public static void ShowConsoleWindow()
        {
            IntPtr handle = NativeMethods.GetConsoleWindow();
            if (handle == IntPtr.Zero)
                NativeMethods.AllocConsole();
            else
                NativeMethods.ShowWindow(handle, SW_SHOW);
        }

        public static void HideConsoleWindow()
        {
            NativeMethods.ShowWindow(NativeMethods.GetConsoleWindow(), SW_HIDE);
        }

        static void LoadFromFile(string loadfile)
        {
            PSGlobals.appSettings = new AppSettings(loadfile);
            PSGlobals.LoadRegistryFromFile();
 
        }

        static void SaveToFile(string savefile)
        {
            PSGlobals.appSettings = new AppSettings(savefile);
            PSGlobals.SaveRegistryToFile();
        }

        /// <summary>
        /// Does nothing once wscontrol exists, so repeated calls never attach the handlers twice.
        /// </summary>
        private static void prepareControl()
        {
            if (wscontrol != null)
                return;

            wscontrol = new WebSiteControl();
            wscontrol.logit += ErrorLogItOnly;
            wscontrol.jobstarted += informjobstarted;
            wscontrol.jobcompleted += informjobended;
        }


        private static void RunSystemDSNSetup()
        {
            dlgSystemDSN dlg = new dlgSystemDSN();
            dlg.StartPosition = FormStartPosition.CenterScreen;
            dlg.ShowDialog();
            dlg.Dispose();
        }

        private static void SendEMailWarning(string Message)
        {
            SendEmail se = new SendEmail();
            se.Send(Message);
        }

        #region Logging

        private static void AddMessage(string message)
        {
            Console.WriteLine(message);
        }


        /// <summary>
        /// Null arguments become empty strings, the pair is written tab-separated to the console
        /// and to the error log, and an async email goes out only when the message starts with "!!"
        /// or the area ends with "!!"; for example area "Sync!!" with message "x" sends "Sync!! x".
        /// All exceptions are swallowed so logging never breaks its caller.
        /// </summary>
        private static void ErrorLogItOnly(string area, string message)
        {
            try
            {
                if (area == null) area = "";
                if (message == null) message = "";

                Console.WriteLine(area + "\t" + message);

                ErrorLogs.LogitOnly( message, area);

                if (!message.StartsWith("!!") && !area.EndsWith("!!")) return;

                SendEmail se = new SendEmail();
                se.SendEMailASync(area + " " + message);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Handler for the WebSiteControl jobstarted event; it only echoes the text to the console.
        /// </summary>
        private static void informjobstarted(string message)
        {
            Console.WriteLine("Job Started " + message);
        }

        private static void informjobended(string message)
        {
            Console.WriteLine("Job Completed "+ message);
        }
    }
}
