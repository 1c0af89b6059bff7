using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TalveRa.CMConfigure;
using TalveRa.CMConfigure.Classes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CMConfigure.Tests
{
    /// <summary>
    /// Shared helpers: a fresh settings file a test, the SQL Server stand-in (started once a run,
    /// with the schema on each new database), and ways to run the program and its dialogs.
    /// </summary>
    internal static class TestSupport
    {
        public static readonly string Root = FindRoot();
        public static readonly int SqlPort = StartSqlServer();
        // Held for the whole run: the stand-in ends when its standard input closes, which happens
        // however the test host ends.
        private static Process sqlServer;

        private static string FindRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "src", "schema.sql")))
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            return folder;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static int StartSqlServer()
        {
            // The registry of the test run lives under the run's own HOME; start it empty.
            string home = Environment.GetEnvironmentVariable("HOME");
            if (home != null && home.StartsWith("/tmp/cmconfigure-tests"))
                Directory.Delete(home, true);
            int port = FreePort();
            sqlServer = Process.Start(new ProcessStartInfo("python3",
                $"\"{Root}/stubs/sqlserver/tds_server.py\" --port {port} --data \"{NewFolder()}\" --init \"{Root}/src/schema.sql\" --stop-on-eof")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
            sqlServer.StandardOutput.ReadLine();
            return port;
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cmconfigure-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Points the program at a new settings file and returns its path.
        /// </summary>
        public static string NewSettings(string text = null)
        {
            string file = Path.Combine(NewFolder(), "settings.xml");
            if (text != null)
                File.WriteAllText(file, text);
            PSGlobals.appSettings = new AppSettings(file);
            return file;
        }

        /// <summary>
        /// A new database on the stand-in, with the schema's tables, as PSGlobals.BuildDsn makes it.
        /// </summary>
        public static string NewDatabase(out string name)
        {
            name = "T" + Guid.NewGuid().ToString("N");
            return PSGlobals.BuildDsn("127.0.0.1," + SqlPort, "", name, "sa", "secret", false, "", "");
        }

        /// <summary>
        /// Saves a system connection and a company connection (letter A) to new databases, and
        /// loads them as the program does.
        /// </summary>
        public static void SystemAndCompany(out string systemDsn, out string companyDsn)
        {
            systemDsn = NewDatabase(out string system);
            companyDsn = NewDatabase(out string company);
            PSGlobals.SaveDsn("@", "System Data Source", "127.0.0.1," + SqlPort, "", system, "sa", "secret", false, "", "");
            PSGlobals.SaveDsn("A", "Company Data Source", "127.0.0.1," + SqlPort, "", company, "sa", "secret", false, "", "");
            PSGlobals.LoadSystemDsn();
            PSGlobals.LoadDsn("A");
        }

        /// <summary>
        /// Shows the dialog modally and runs the action once it is on screen, as a user would act.
        /// </summary>
        public static DialogResult Run(Form dialog, Action<Form> action)
        {
            DropStaleQuit();
            dialog.Shown += (sender, e) => action(dialog);
            DialogResult result = dialog.ShowDialog();
            dialog.Dispose();
            return result;
        }

        /// <summary>
        /// Mono's Application.Exit in a Program.Main run with no window open posts WM_QUIT to the
        /// thread that first used Windows Forms; left there, it would end that thread's next modal
        /// loop before the dialog is used. Taking the thread's pending messages drops it.
        /// </summary>
        private static void DropStaleQuit()
        {
            Application.DoEvents();
        }

        /// <summary>
        /// Runs the action, calling onIdle with the newest open form whenever a window's message
        /// loop is idle, as a user would see it.
        /// </summary>
        public static void OnIdle(Action run, Action<Form> onIdle)
        {
            EventHandler idle = (sender, e) =>
            {
                if (Application.OpenForms.Count > 0)
                    onIdle(Application.OpenForms[Application.OpenForms.Count - 1]);
            };
            DropStaleQuit();
            Application.Idle += idle;
            try
            {
                run();
            }
            finally
            {
                Application.Idle -= idle;
            }
        }

        /// <summary>
        /// Runs Program.Main in this process, on a thread of its own as its Application.Exit ends
        /// that thread's message loops, with a fresh company letter.
        /// </summary>
        public static void RunMain(string[] args, Action<Form> onIdle)
        {
            PSGlobals.CompanyLetter = null;
            MethodInfo main = typeof(frmMain).Assembly.GetType("TalveRa.CMConfigure.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    OnIdle(() => main.Invoke(null, new object[] { args }), onIdle);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                throw failure;
        }

        /// <summary>
        /// Runs CMConfigure.exe under Mono with its own HOME (and so its own registry), and returns
        /// what it printed.
        /// </summary>
        public static string RunProgram(string home, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CMConfigure.exe") + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["HOME"] = home;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                string errors = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.True(process.ExitCode == 0, errors);
                return output;
            }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }
    }
}
