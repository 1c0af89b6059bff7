using Exponential.Shared.Utility;
using TalveRa.CMConfigure.Classes;

namespace TalveRa.CMConfigure
{
    /// <summary>
    /// Setup Web Service URL: the company's web service URL and web site key, kept in its
    /// database's Settings as WebService and WebSiteKey.
    /// </summary>
    public class dlgWebService : dlgValues
    {
        public dlgWebService(string companyLetter) : base("Setup Web Service URL - " + companyLetter, "Web Service URL", "Web Site Key")
        {
            PSGlobals.LoadDsn(companyLetter);
            txtValues[0].Text = UtilityFunctions.LoadWebService(PSGlobals.DSN);
            txtValues[1].Text = UtilityFunctions.LoadWebSiteKey(PSGlobals.DSN);
        }

        protected override void SaveValues()
        {
            UtilityFunctions.SaveSetting(PSGlobals.DSN, "WebService", txtValues[0].Text.Trim());
            UtilityFunctions.SaveSetting(PSGlobals.DSN, "WebSiteKey", txtValues[1].Text.Trim());
        }
    }

    /// <summary>
    /// Web Link Options: the alert e-mail values that SendEmail reads from the settings under "@".
    /// </summary>
    public class dlgSetupOptions : dlgValues
    {
        private static readonly string[] Names = { "SMTPServer", "SMTPPort", "EmailFrom", "EmailTo" };

        public dlgSetupOptions(string companyLetter) : base("Web Link Options", "SMTP Server", "SMTP Port", "Alert E-Mail From", "Alert E-Mail To")
        {
            for (int i = 0; i < Names.Length; i++)
                txtValues[i].Text = PSGlobals.appSettings.GetValue("@", Names[i]);
        }

        protected override void SaveValues()
        {
            for (int i = 0; i < Names.Length; i++)
                PSGlobals.appSettings.SetValue("@", Names[i], txtValues[i].Text.Trim());
            PSGlobals.appSettings.SaveSettings();
        }
    }

    /// <summary>
    /// The web licence key stored in the system database, saved as WebSiteControl saves it.
    /// </summary>
    public class dlgLicenseKey : dlgValues
    {
        public dlgLicenseKey() : base("Enter License Key", "License Key")
        {
            txtValues[0].Text = Crypto.StringDecrypt(UtilityFunctions.LoadLicenseKey(PSGlobals.SystemDSN));
        }

        protected override void SaveValues()
        {
            UtilityFunctions.SaveSystemTable(PSGlobals.SystemDSN, "W", "MAIN", "0001", Crypto.StringEncrypt(txtValues[0].Text.Trim()));
        }
    }
}
