using TalveRa.CMConfigure.Classes;

namespace TalveRa.CMConfigure
{
    /// <summary>
    /// Setup System Connection: dlgSetDSN filled from the system connection. OK saves it under "@"
    /// and rebuilds PSGlobals.SystemDSN from it.
    /// </summary>
    public class dlgSystemDSN : dlgSetDSN
    {
        public dlgSystemDSN()
        {
            PSGlobals.LoadSystemDsn();
            InitDialog(PSGlobals.SysFailOver, PSGlobals.SysDatabase, PSGlobals.SysServer, PSGlobals.SysTrusted, PSGlobals.SysUID, PSGlobals.SysPwd);
            Text = "Setup System Connection";
            cmdOK.Click += (sender, e) =>
            {
                SaveDsn("@", "System Data Source", PSGlobals.SysProvider, PSGlobals.SysAutoTranslate);
                // Reading the saved connection back sets the Sys* fields and builds SystemDSN.
                PSGlobals.LoadSystemDsn();
            };
        }
    }

    /// <summary>
    /// Setup Company Connection: dlgSetDSN filled from the company's connection. OK saves it under
    /// the company letter and rebuilds PSGlobals.DSN.
    /// </summary>
    public class dlgCompanyDSN : dlgSetDSN
    {
        public dlgCompanyDSN(string companyLetter)
        {
            PSGlobals.LoadDsn(companyLetter);
            InitDialog(PSGlobals.FailOver, PSGlobals.Database, PSGlobals.Server, PSGlobals.Trusted, PSGlobals.UID, PSGlobals.Pwd);
            Text = "Setup Company Connection - " + companyLetter;
            cmdOK.Click += (sender, e) =>
            {
                SaveDsn(companyLetter, "Company Data Source", PSGlobals.Provider, PSGlobals.AutoTranslate);
                // Reading the saved connection back sets the company fields and builds DSN.
                PSGlobals.LoadDsn(companyLetter);
            };
        }
    }

    /// <summary>
    /// Setup Staging Connection: dlgSetDSN filled from the company's stage database. OK saves it
    /// under the company letter.
    /// </summary>
    public class dlgStageDSN : dlgSetDSN
    {
        public dlgStageDSN(string companyLetter)
        {
            PSGlobals.LoadStageDsn(companyLetter, out _, out string server, out string failOver, out string database, out string uid, out string pwd, out bool trusted, out string provider, out string autoTranslate);
            InitDialog(failOver, database, server, trusted, uid, pwd);
            Text = "Setup Staging Connection - " + companyLetter;
            cmdOK.Click += (sender, e) => SaveDsn(companyLetter, "SQL Stage Database", provider, autoTranslate);
        }
    }
}
