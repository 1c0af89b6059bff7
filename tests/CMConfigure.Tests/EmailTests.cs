using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using TalveRa.CMConfigure;
using TalveRa.CMConfigure.Classes;
using Xunit;

namespace CMConfigure.Tests
{
    /// <summary>
    /// Alert e-mail over SMTP, with the values of Web Link Options.
    /// </summary>
    public class EmailTests
    {
        /// <summary>
        /// Takes one SMTP session on the port and returns the message's text.
        /// </summary>
        private static Thread Sink(int port, List<string> received)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread thread = new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(client.GetStream()))
                using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                {
                    writer.WriteLine("220 sink");
                    for (string line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                    {
                        if (line.StartsWith("DATA"))
                        {
                            writer.WriteLine("354 go on");
                            for (string text = reader.ReadLine(); text != "."; text = reader.ReadLine())
                                received.Add(text);
                        }
                        writer.WriteLine("250 ok");
                    }
                    writer.WriteLine("221 bye");
                }
                listener.Stop();
            }) { IsBackground = true };
            thread.Start();
            return thread;
        }

        private static void SetOptions(int port)
        {
            TestSupport.NewSettings();
            PSGlobals.appSettings.SetValue("@", "SMTPServer", "127.0.0.1");
            PSGlobals.appSettings.SetValue("@", "SMTPPort", port.ToString());
            PSGlobals.appSettings.SetValue("@", "EmailFrom", "link@example.com");
            PSGlobals.appSettings.SetValue("@", "EmailTo", "admin@example.com");
        }

        [Fact]
        public void SendTestAlertEMailDeliversTheMessage()
        {
            int port = TestSupport.FreePort();
            SetOptions(port);
            List<string> received = new List<string>();
            Thread sink = Sink(port, received);
            frmMain main = new frmMain();
            ListBox status = TestSupport.Field<ListBox>(main, "statuslist");

            main.SendTestAlertEMailToolStripMenuItem_Click(main, EventArgs.Empty);

            Assert.True(sink.Join(20000));
            for (int i = 0; i < 100 && !status.Items.Contains("Alert e-mail sent"); i++)
                Thread.Sleep(100);
            Assert.Contains("Test email message", received);
            Assert.Contains(received, line => line.StartsWith("To: admin@example.com"));
            Assert.Contains(received, line => line.StartsWith("Subject: CM Configure alert from " + Environment.MachineName));
            Assert.Contains("Alert e-mail sent", status.Items.Cast<string>());
        }

        [Fact]
        public void AFailedSendIsReported()
        {
            SetOptions(TestSupport.FreePort());
            List<string> status = new List<string>();
            SendEmail email = new SendEmail();
            email.updatestatus += status.Add;

            email.Send("alert");

            Assert.StartsWith("Alert e-mail failed: ", status.Last());
            Assert.DoesNotContain("Alert e-mail sent", status);
        }
    }
}
