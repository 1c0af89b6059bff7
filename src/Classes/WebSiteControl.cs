/*
 * Connects a desktop component to a site's web data service. The constructor loads the system and
 * company connection strings, the temp folder, the service address, the site key and proxy
 * settings, in that order. LinkToControl asks a series of REST control servers for the current
 * service address and licence keys, and writes any changed keys back to the system tables. If no
 * server answers, it falls back to the last saved address. InitSystem reloads the same settings,
 * runs LinkToControl and records the running version. Progress and errors go out through events
 * that callers may subscribe to.
 */
using System;
using System.Resources;

namespace TalveRa.CMConfigure.Classes
{
    class WebSiteControl : System.IDisposable
    {

        public event LogMessage logit;
        public event StatusMessage updatestatus;
        public event JobStartedDelegate jobstarted;
        public event JobCompleteDelegate jobcompleted;

        private delegate void CompleteCallback(string message);

        private string strDSN = "";
        private string strSystemDSN = "";
        /// <summary>
        /// Address of the web service; LinkToControl can replace it with the address returned by a
        /// control server or with the last saved one.
        /// </summary>
        private string strWebService = "";
        private string strWebSiteKey = "";
        /// <summary>
        /// Background job handle; isRunning treats any non-null value as a running job, and
        /// JobComplete and Dispose clear it.
        /// </summary>
        private System.Threading.Tasks.Task dataTask;

        public bool PreLoadDisabled = false;

        private string strOrderFolder = "";
        private string strLicenceKey = "";
        private string strTempFolder = "";
        public bool trace = false;
        private bool blnUseMerge = true;

        private readonly string strProxyAdd = "";
        private readonly string strProxyPort = "";
        private readonly string strProxyUser = "";
        private readonly string strProxyPass = "";
        private readonly string strProxyDomain = "";

        private string WebVersion = "";

        private readonly bool blnFranchiseEnabled = false;
        private readonly bool blnVanSalesEnabled = false;
        private bool blnRepNotesSyncEnabled = false;
        private bool blnUseCompression = false;
        private bool blnNoProcess = false;

        private bool NormalisedCallsEnabled = false;
        private string[] WebVersions;
        private string[] webDataVersions;

        readonly ResourceManager LocRM;
        public delegate void JobCompleteDelegate(string message);
        public delegate void JobStartedDelegate(string message);
        public delegate void LogMessage(string area, string message);
        public delegate void StatusMessage(string message);

        public WebSiteControl()
        {
            // Resources are looked up by base name in the assembly that contains frmMain.
            LocRM = new ResourceManager("TalveRa.CMWebLink.CMPublishWeb", typeof(frmMain).Assembly);
            // The system connection string is built first, then the internet services path, which
            // the temp folder is derived from.
            BuildSystemDSN();
            PSGlobals.LoadInternetServicesPath(PSGlobals.CompanyLetter);
            strTempFolder = System.IO.Path.Combine(PSGlobals.InternetServices, "Temp");

            // BuildDSN must run before SetWebService and SetWebSiteKey, because both read strDSN.
            BuildDSN();
            SetWebService();
            SetWebSiteKey();
            // The readonly proxy fields can only be filled here, through the out parameters, since
            // they cannot be assigned after construction.
            UtilityFunctions.LoadWebProxy(PSGlobals.DSN, out strProxyAdd, out strProxyPort, out strProxyUser, out strProxyPass, out strProxyDomain);
        }

        private void log(string area, string message)
        {
            // Each of these helpers raises its event only when a handler is attached, so with no
            // subscribers nothing happens.
            if (this.logit != null)
                this.logit(area, message);
        }

        private void status(string message)
        {
            if (this.updatestatus != null)
                this.updatestatus(message);
        }

        private void informjobstart(string message)
        {
            if (this.jobstarted != null)
                this.jobstarted(message);
        }

        private void informjobcomplete(string message)
        {
            if (this.jobcompleted != null)
                this.jobcompleted(message);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false, so Dispose(bool) returns straight away and dataTask is
        /// released only through an explicit Dispose call.
        /// </summary>
        ~WebSiteControl()
        {
            // Do not re-create Dispose clean-up code here.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            // Release disposable objects used by this instance here.
            if (dataTask != null)
            {
                dataTask.Dispose();
                dataTask = null;
            }
        }

        private void JobComplete(string message)
        {
            informjobcomplete(message);
            // Clearing the task after notifying listeners makes isRunning report false.
            dataTask = null;
        }

        public bool isRunning()
        {
            return (dataTask != null);
        }

        public void cancelJob()
        {
        }

        private static void SendEMailWarning(string Message)
        {
            // Used when no service address can be found, and when InitSystem fails with an
            // exception.
            SendEmail cSE = new SendEmail();
            cSE.Send(Message);
        }

        private void BuildDSN()
        {
            PSGlobals.LoadDsn(PSGlobals.CompanyLetter);
            strDSN = PSGlobals.DSN;
        }
        private void BuildSystemDSN()
        {
            PSGlobals.LoadSystemDsn();
            strSystemDSN = PSGlobals.SystemDSN;
        }
        private void SetWebService()
        {
            strWebService = UtilityFunctions.LoadWebService(strDSN);
            // A value that starts with http but lacks the .asmx ending gets the service file name
            // appended. Values already ending in .asmx, or not starting with http, are kept
            // exactly as loaded.
            if ((strWebService.StartsWith("http")) && (!(strWebService.EndsWith(".asmx"))))
                strWebService = strWebService + "/SecDataLoad.asmx";
        }
        private void SetWebSiteKey()
        {
            strWebSiteKey = UtilityFunctions.LoadWebSiteKey(strDSN);
        }
        private string FormatDate(DateTime d)
        {
            // Produces a SQL Server convert expression. Style 120 matches the yyyy-MM-dd HH:mm:ss
            // layout used in the format string.
            return string.Format("convert(datetime, '{0:yyyy-MM-dd HH:mm:ss}', 120)", d);
        }

        public bool LinkToControl()
        {
            int x = 0;
            bool useHTTP = false;

            if (trace) log("Trace", "Starting Link To Control");
            // An address that already starts with http counts as fixed, so the control servers are
            // not asked at all.
            if (strWebService.StartsWith("http"))
            {
                log("LinkToControl", "Using fixed connection string");
                return true;
            }

            if (trace) log("Trace", "Setting Proxy");
            System.Net.WebProxy myProxy = null;
            try
            {
                if (strProxyAdd != "")
                {
                    int port;

                    // If the port does not parse, TryParse leaves port at 0 and the proxy is still
                    // created with that value.
                    Int32.TryParse(strProxyPort, out port);
                    myProxy = new System.Net.WebProxy(strProxyAdd, port);

                    if (strProxyUser != "")
                    {
                        System.Net.NetworkCredential myCredential = new System.Net.NetworkCredential(strProxyUser, strProxyPass, strProxyDomain);
                        myProxy.Credentials = myCredential;
                    }
                }
            }
            catch (Exception ex)
            {
                // A proxy setup failure is only logged, and the requests go ahead with whatever
                // myProxy holds.
                log("LinkToControl", string.Format("Problems setting the Proxy Server {0}", ex));
            }

            if (trace) log("Trace", "Reading Connection Type");

            string strVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string strDevice = System.Environment.MachineName;

            if (trace) log("Trace", "Using REST" );
            // Retry order: HTTPS to server indexes 0 to 3, then HTTP to indexes 0 to 3, for eight
            // attempts at most. Index 0 uses the host name without a number, and indexes 1 to 3
            // add the index to the host name.
            while (true)
            {
                String strAPIURL = x == 0 ? "http" + (useHTTP ? "" : "s") + "://control.licensing.example/api/CMRSControl" : string.Format("http{0}://control{1}.licensing.example/api/CMRSControl", (useHTTP ? "" : "s"), x);
                status(string.Format("Connecting to control {0} {1} (REST)", x, useHTTP ? "Unsecure" : "Secure"));
                log("LinkToControl", "Connecting to " + strAPIURL);

                RestClient restClient = new RestClient(strAPIURL, myProxy);

                try
                {
                    if (trace) log("Trace", "Making Request URL=" + strWebService);
                    // Each value is URI-escaped and sent as a query parameter: the current service
                    // address, site key, assembly version, machine name and database GUID.
                    string strResponse = restClient.MakeRequest("?SiteID=YOUR_SITE_ID" +
                                                                "&Source=D&URL=" + System.Uri.EscapeUriString(strWebService) +
                                                                "&ConnID=" + System.Uri.EscapeUriString(strWebSiteKey) +
                                                                "&Version=" + System.Uri.EscapeUriString(strVersion) +
                                                                "&Device=" + System.Uri.EscapeUriString(strDevice) +
                                                                "&UDID=" + System.Uri.EscapeUriString(PSGlobals.DatabaseGUID));

                    try
                    {
                        if (trace) log("Trace", "Deserialise");
                        CMRSControl.Models.ConnectionResult CM = Newtonsoft.Json.JsonConvert.DeserializeObject<CMRSControl.Models.ConnectionResult>(strResponse);

                        // A reported error is logged but does not stop processing; the result
                        // fields are still read below.
                        if (!string.IsNullOrEmpty(CM.LastError))
                        {
                            status("Connection Error " + CM.LastError);
                            log("LinkToControl", "Connection Error " + CM.LastError);
                        }

                        // An empty connection URL leaves strWebService unchanged, and the method
                        // still returns true.
                        if (!string.IsNullOrEmpty(CM.connectionurl))
                        {
                            strWebService = CM.connectionurl;
                            // Unlike SetWebService, this always appends the service file name to
                            // the returned address.
                            strWebService += "/SecDataLoad.asmx";
                            // Saving the address here lets the fallback after all retries fail
                            // reuse it.
                            UtilityFunctions.SaveLastWebServiceConnection(PSGlobals.DSN, strWebService);
                            log("LinkToControl", "Using URL " + strWebService);

                            strLicenceKey = CM.licencekey;

                            // Check if Key is Different
                            string key = Exponential.Shared.Utility.Crypto.StringDecrypt(UtilityFunctions.LoadLicenseKey(PSGlobals.SystemDSN));
                            // The stored key is decrypted to compare it with the new one. The key
                            // is re-encrypted and saved only when it is non-empty and different.
                            if ((!string.IsNullOrEmpty(strLicenceKey)) && (key != strLicenceKey))
                            {
                                SaveLicenseKey(Exponential.Shared.Utility.Crypto.StringEncrypt(strLicenceKey));
                            }

                            if (!string.IsNullOrEmpty(strLicenceKey))
                            {
                                // This status appears whenever a web licence key comes back, even
                                // if it matched the stored one.
                                status("Web License Updated");
                            }

                            // CM Control, Set the CM Licence Key only if there have been controls
                            // Sent back by Control
                            if ((CM.flags.StartsWith("Y")) && (!string.IsNullOrEmpty(CM.cmlicencekey)))
                            {
                                // The CM licence key is written only when the flags start with Y,
                                // a key is supplied and it differs from the decrypted stored
                                // value.
                                if (Exponential.Shared.Utility.Crypto.StringDecrypt(UtilityFunctions.LoadCMLicenseKey(PSGlobals.SystemDSN)) != CM.cmlicencekey)
                                {
                                    UtilityFunctions.SaveSystemTable(strSystemDSN, "S", "MAIN", "0002",
                                        Exponential.Shared.Utility.Crypto.StringEncrypt(CM.cmlicencekey));
                                }

                                if (!string.IsNullOrEmpty(strLicenceKey))
                                {
                                    status("CM License Updated");
                                }
                            }
                        }

                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Any failure while deserialising or applying the response ends the loop.
                        // The method then returns false without trying other servers or the saved
                        // address.
                        log("LinkToControl", string.Format("Error connecting {0} Message {1}", strAPIURL, ex));
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // A failed request moves on to the next server index.
                    log("LinkToControl", string.Format("Error connecting {0} Message {1}", strAPIURL, ex));
                }

                x = x + 1;
                // Reached after the fourth HTTP attempt fails. The last saved address is used if
                // one exists; otherwise a warning email is sent and the method fails.
                if ((x > 3) && (useHTTP))
                {
                    status("Unable to contact Control Servers");
                    log("Link to Control", "Unable to contact Control Servers");

                    strWebService = UtilityFunctions.LoadLastWebServiceConnection(PSGlobals.DSN);

                    if (strWebService == "")
                    {
                        SendEMailWarning("Unable to contact Control Servers");
                        return false;
                    }
                    status("Using Last Know Connection");
                    log("Link to Control", "Using Last know connection " + strWebService);
                    return true;
                }
                // After the fourth HTTPS failure, the index is reset and the same four servers are
                // tried over plain HTTP.
                if ((x > 3) && (!useHTTP))
                {
                    useHTTP = true;
                    x = 0;
                }
            }

            return false;
        }
        private void SaveLicenseKey(string strLicense)
        {
            // Stores the web licence key, already encrypted by the caller, in the system table.
            UtilityFunctions.SaveSystemTable(strSystemDSN, "W", "MAIN", "0001", strLicense);
        }

        private bool InitSystem()
        {
            try
            {
                // Settings are reloaded before linking, so changes made since construction are
                // picked up. The temp folder is set to the base internet services path rather than
                // its Temp subfolder.
                BuildDSN();
                strTempFolder = PSGlobals.InternetServices;
                SetWebService();
                SetWebSiteKey();

                if (!LinkToControl())
                {
                    status("Unable to link to control servers to get site connection details");
                    log("InitSystem", "Unable to link to control servers to get site connection details");
                    return false;
                }

                // The running assembly version is recorded only after a successful link.
                UtilityFunctions.SaveLastVersion(PSGlobals.DSN, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is reported by email and logged, and the method returns false.
                SendEMailWarning(string.Format("Unable to Initialise connection {0}", ex));
                log("Init System", string.Format("Unable to Initialise connection  {0}", ex));
                return false;
            }
        }
    }
}
