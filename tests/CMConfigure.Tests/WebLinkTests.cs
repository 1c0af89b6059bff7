/*
 * Drives the main form's Enter License Key handler against settings made fresh for each test, and
 * checks the GUID it stores, the log it writes and the status lines it shows when the control
 * servers can't be reached. It also runs RestClient against a local HttpListener.
 * ErrorLogs.strLogFileName is static, so a test that sets it resets it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using TalveRa.CMConfigure;
using TalveRa.CMConfigure.Classes;
using Xunit;

namespace CMConfigure.Tests
{
    /// <summary>
    /// Enter License Key: the database GUID, and the link to the control servers, which can't be
    /// reached from here.
    /// </summary>
    public class WebLinkTests
    {
        [Fact]
        public void EnterLicenseKeyKeepsOneGuidAndUsesTheFixedUrl()
        {
            TestSupport.NewSettings();
            TestSupport.SystemAndCompany(out _, out string companyDsn);
            UtilityFunctions.SaveSetting(companyDsn, "WebService", "http://127.0.0.1:9/shop");
            ErrorLogs.strLogFileName = Path.Combine(TestSupport.NewFolder(), "log.txt");
            frmMain main = new frmMain();

            // The handler runs twice so the test can show that the second run reuses the GUID
            // stored by the first instead of making a new one.
            main.EnterLicenseKeyToolStripMenuItem_Click(main, EventArgs.Empty);
            string guid = UtilityFunctions.ReadSettings(companyDsn, "GUID");
            main.EnterLicenseKeyToolStripMenuItem_Click(main, EventArgs.Empty);

            Assert.True(Guid.TryParse(guid, out _));
            Assert.Equal(guid, UtilityFunctions.ReadSettings(companyDsn, "GUID"));
            Assert.Contains("Using fixed connection string", File.ReadAllText(ErrorLogs.strLogFileName));
            // Clearing the static log path stops later tests from writing into this test's
            // temporary folder.
            ErrorLogs.strLogFileName = "";
        }

        [Theory]
        [InlineData("http://last.example/SecDataLoad.asmx", "Using Last Know Connection")]
        [InlineData("", "Unable to contact Control Servers")]
        public void WithoutControlServersTheLastKnownConnectionServes(string lastKnown, string outcome)
        {
            TestSupport.NewSettings();
            TestSupport.SystemAndCompany(out _, out string companyDsn);
            // An empty LastWebService leaves nothing to fall back on, so the final status line
            // becomes the failure message.
            UtilityFunctions.SaveSetting(companyDsn, "LastWebService", lastKnown);
            frmMain main = new frmMain();

            main.EnterLicenseKeyToolStripMenuItem_Click(main, EventArgs.Empty);

            string[] status = TestSupport.Field<ListBox>(main, "statuslist").Items.Cast<string>().ToArray();
            Assert.Contains("Connecting to control 0 Secure (REST)", status);
            Assert.Contains("Connecting to control 3 Unsecure (REST)", status);
            // Only the last status line tells whether the fallback was used, because the
            // connection attempts to the controls come before it.
            Assert.Equal(outcome, status.Last());
        }

        [Fact]
        public void RestClientReturnsTheBodyAndThrowsOnAFailedRequest()
        {
            int port = TestSupport.FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() =>
            {
                // The thread answers exactly two requests, one for each MakeRequest call below.
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext context = listener.GetContext();
                    // Only path /api with SiteID=S1 gets 200 and the JSON body, so the query
                    // passed to MakeRequest must be added to the base URL.
                    bool found = context.Request.Url.AbsolutePath == "/api" && context.Request.QueryString["SiteID"] == "S1";
                    context.Response.StatusCode = found ? 200 : 404;
                    using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
                        writer.Write(found ? "{\"connectionurl\":\"x\"}" : "missing");
                }
            }) { IsBackground = true }.Start();

            Assert.Equal("{\"connectionurl\":\"x\"}", new RestClient($"http://127.0.0.1:{port}/api", null).MakeRequest("?SiteID=S1"));
            // With path /other the listener returns 404, and MakeRequest is expected to throw
            // WebException.
            Assert.Throws<WebException>(() => new RestClient($"http://127.0.0.1:{port}/other", null).MakeRequest("?SiteID=S1"));
            listener.Stop();
        }
    }
}
