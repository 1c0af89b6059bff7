/*
 * Holds the program's database connection and folder settings as shared static state. It moves
 * them between three forms: connection strings, XML entries in appSettings, and per-data-source
 * keys under HKEY_CURRENT_USER. LoadDsn and LoadPath read the XML entry first. When it is missing,
 * they read the registry key and save what they find into the XML, so later loads take the XML
 * path. SaveRegistryToFile and LoadRegistryFromFile copy every data source from the registry to
 * the XML and back, translating names with LookUpSourceName and LookUpRegistryName. The static
 * constructor reads provider overrides before creating appSettings, so other members find both
 * ready.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Exponential.Shared.Utility;
using Microsoft.Win32;

namespace TalveRa.CMConfigure.Classes
{
    /// <summary>
    /// Only static members and a private constructor, so every caller shares the same fields, and
    /// each Load call overwrites values that other code may still be reading.
    /// </summary>
    public class PSGlobals
    {
        // ReSharper disable InconsistentNaming

        private const string RG_DS_CONNECTIONTYPE = "DS Connection Type";
        /// <summary>
        /// Value names inside each data source key. LoadDsn, LoadPath and SaveRegistryKeyToFile
        /// read them, and LoadRegistryFromFile writes all of them.
        /// </summary>
        private const string RG_DS_LOCALTYPE = "DS Local Type";
        private const string RG_DS_LOCALPATH = "DS Local Path";
        private const string RG_DS_DSNAME = "DS Name";
        private const string RG_DS_SVRLOGIN = "DS Server Login";
        private const string RG_DS_PROVIDER = "DS Provider";
        private const string RG_DS_USERID = "DS UID";
        private const string RG_DS_PASSWORD = "DS Pwd";
        private const string RG_DS_CONNECTSTRING = "DS Connection";
        /// <summary>
        /// Prefix under HKEY_CURRENT_USER for the Read/WriteRegistry helpers; keyName is appended
        /// directly after it.
        /// </summary>
        private const string RegBase = "Software\\Exponential\\TalveRa\\2.0\\";

        // ReSharper restore InconsistentNaming

        public static AppSettings appSettings;

        /// <summary>
        /// Set only by LoadDsn(string); the other loaders take the letter as a parameter.
        /// </summary>
        public static string CompanyLetter;

        /// <summary>
        /// Company connection: DSN is the string and the fields below are its parts. DecodeDsn
        /// fills the parts from DSN, EnCodeDsn and BuildDsn rebuild DSN from them, and
        /// LoadDsn(string) sets both.
        /// </summary>
        public static string DSN;
        public static string SystemDSN;
        public static string Provider;
        public static string AutoTranslate;
        public static string FailOver;
        public static string Database;
        public static string Server;
        public static bool Trusted;
        public static string UID;
        public static string Pwd;

        /// <summary>
        /// System connection parts, paired with SystemDSN the way the fields above pair with DSN.
        /// LoadSystemDsn fills them.
        /// </summary>
        public static string SysProvider;
        public static string SysAutoTranslate;
        public static string SysFailOver;
        public static string SysDatabase;
        public static string SysServer;
        public static bool SysTrusted;
        public static string SysUID;
        public static string SysPwd;


        /// <summary>
        /// Set by LoadInternetServicesPath and LoadImagesPath with one trailing backslash removed;
        /// InternetServices ends as the WebShop subfolder.
        /// </summary>
        public static string InternetServices;
        public static string ImagePath;

        public static string AnswerImagePath;
        /// <summary>
        /// Flags from the Answer Images Folder entry's Folder_ByRep, Folder_ByAccount,
        /// Folder_ByQuestion and Folder_ByQuestionID attributes. Each is true only for the exact
        /// value "Y".
        /// </summary>
        public static bool AnswerImagePathByRep;
        public static bool AnswerImagePathByAccount;
        public static bool AnswerImagePathByQN;
        public static bool AnswerImagePathByQID;

        public static bool PasswordEncrypt = false;

        public static string DatabaseGUID = null;

        /// <summary>
        /// OLE DB providers tried in order by getDefaultProvider, with defprovider as the fallback.
        /// loadProviders can replace both from the registry.
        /// </summary>
        private static string[] providers = { "MSOLEDBSQL", "SQLNCLI11", "SQLNCLI10", "SQLOLEDB.1" };
        private static string defprovider = "SQLOLEDB.1";

        /// <summary>
        /// Runs once, before the first use of any static member. The field initializers have
        /// already set providers and defprovider, so registry values read by loadProviders replace
        /// them. appSettings is created last.
        /// </summary>
        static PSGlobals()
        {
            Console.WriteLine("Initialising");
            loadProviders();
            appSettings = new AppSettings();
        }

        public static void InitAppSettings()
        {
        }

        public static void CommitAppSettings()
        {
            // The null-conditional call does nothing while appSettings is null.
            appSettings?.SaveSettings();
        }

        /// <summary>
        /// Returns the text after the first case-insensitive occurrence of ConName, up to the next
        /// ";". The match is a plain substring search, so ConName should include its "=", and the
        /// value keeps its original casing. c and d are 1-based positions, where 0 means not found;
        /// no match gives "". Example: "Data Source=srv;User ID=sa" with "data source=" (12 chars)
        /// gives c = 1 and d = 16, so Substring(12, 3) returns "srv".
        /// </summary>
        public static string GetConString(string Connection, string ConName)
        {
            ConName = ConName.ToLower();
            int c = Connection.ToLower().IndexOf(ConName, StringComparison.InvariantCulture) + 1;
            if (c < 1)
            {
                return "";
            }
            int d = Connection.ToLower().IndexOf(";", c - 1, StringComparison.InvariantCulture) + 1;
            // With no ";" after the value, the rest of the string is taken. Example: "Data
            // Source=srv;Initial Catalog=db" with "initial catalog=" gives c = 17 and d = 0, so
            // Substring(32) returns "db".
            return d >= 1 ? Connection.Substring(c + ConName.Length - 1, d - c - ConName.Length) : Connection.Substring(c + ConName.Length - 1);
        }

        /// <summary>
        /// These wrappers run the parameter versions on DSN and the company fields, and the Sys
        /// variants do the same on SystemDSN and the Sys fields.
        /// </summary>
        public static void DecodeDsn()
        {
            DecodeDsn(DSN, out Server, out FailOver, out Database, out UID, out Pwd, out Trusted, out Provider, out AutoTranslate);
        }

        public static void EnCodeDsn()
        {
            DSN = EnCodeDsn(Server, FailOver, Database, UID, Pwd, Trusted, Provider, AutoTranslate);
        }

        /// <summary>
        /// BuildDsn leaves out the Provider and auto translate parts, so DSN set here differs from
        /// the one EnCodeDsn sets.
        /// </summary>
        public static void BuildDsn()
        {
            DSN = BuildDsn(Server, FailOver, Database, UID, Pwd, Trusted, Provider, AutoTranslate);
        }

        public static void DecodeSysDsn()
        {
            DecodeDsn(SystemDSN, out SysServer, out SysFailOver, out SysDatabase, out SysUID, out SysPwd, out SysTrusted, out SysProvider, out SysAutoTranslate);
        }

        public static void EnCodeSysDsn()
        {
            SystemDSN = EnCodeDsn(SysServer, SysFailOver, SysDatabase, SysUID, SysPwd, SysTrusted, SysProvider, SysAutoTranslate);
        }

        public static void BuildSysDsn()
        {
            SystemDSN = BuildDsn(SysServer, SysFailOver, SysDatabase, SysUID, SysPwd, SysTrusted, SysProvider, SysAutoTranslate);
        }

        /// <summary>
        /// Loads one company's connection into DSN and the company fields and records the letter in
        /// CompanyLetter.
        /// </summary>
        public static void LoadDsn(string companyletter)
        {
            CompanyLetter = companyletter;
            LoadDsn(companyletter, "Company Data Source", "TalveRa Company Database", out DSN, out Server, out FailOver, out Database, out UID, out Pwd, out Trusted, out Provider, out AutoTranslate);
        }

        /// <summary>
        /// Returns the stage connection only through the out parameters; no static field changes.
        /// </summary>
        public static void LoadStageDsn(string companytetter, out string dsn, out string server, out string failover, out string database, out string uid, out string pwd, out bool trusted, out string provider, out string autoTranslate)
        {
            LoadDsn(companytetter, "SQL Stage Database", "SQL Server SQL Database for Company", out dsn, out server, out failover, out database, out uid, out pwd, out trusted, out provider, out autoTranslate);
        }

        public static void LoadSystemDsn()
        {
            // "@" is the system letter: LoadDsn adds no letter suffix to the registry key for it,
            // and appSettings keeps the entry under "@".
            LoadDsn("@", "System Data Source", "TalveRa System Database", out SystemDSN, out SysServer, out SysFailOver, out SysDatabase, out SysUID, out SysPwd, out SysTrusted, out SysProvider, out SysAutoTranslate);
        }

        /// <summary>
        /// Sets InternetServices to the WebShop subfolder of the configured folder. It creates that
        /// folder, WebShop, and the Temp, Orders and VanStock subfolders when they are missing.
        /// Example: a stored "C:\Data\" becomes "C:\Data" and then "C:\Data\WebShop". An empty or
        /// missing setting creates nothing.
        /// </summary>
        public static void LoadInternetServicesPath(string companyletter)
        {
            InternetServices = LoadPath(companyletter, "Internet Services", "Internet Services Folder for Company");
            if (string.IsNullOrEmpty(InternetServices))
            {
                return;
            }
            // Only one trailing backslash is removed.
            if (InternetServices.Substring(InternetServices.Length - 1, 1) == "\\")
            {
                InternetServices = InternetServices.Substring(0, InternetServices.Length - 1);
            }

            if (!Directory.Exists(InternetServices))
            {
                Directory.CreateDirectory(InternetServices);
            }

            // Returns before adding any subfolders if the base folder still does not exist.
            if (!Directory.Exists(InternetServices))
            {
                return;
            }
            // From here on InternetServices names the WebShop folder, not the configured one.
            InternetServices = Path.Combine(InternetServices, "WebShop");
            if (!Directory.Exists(InternetServices))
            {
                Directory.CreateDirectory(InternetServices);
            }

            string strFolder = Path.Combine(InternetServices, "Temp");
            if (!Directory.Exists(strFolder))
            {
                Directory.CreateDirectory(strFolder);
            }
            strFolder = Path.Combine(InternetServices, "Orders");
            if (!Directory.Exists(strFolder))
            {
                Directory.CreateDirectory(strFolder);
            }
            strFolder = Path.Combine(InternetServices, "VanStock");
            if (!Directory.Exists(strFolder))
            {
                Directory.CreateDirectory(strFolder);
            }
        }

        /// <summary>
        /// Same start as LoadInternetServicesPath: strip one trailing backslash and create the
        /// folder if it is missing, but no subfolders.
        /// </summary>
        public static void LoadImagesPath(string companyletter)
        {
            ImagePath = LoadPath(companyletter, "Images Folder", "Images Folder for Company");
            if (string.IsNullOrEmpty(ImagePath))
            {
                return;
            }
            if (ImagePath.Substring(ImagePath.Length - 1, 1) == "\\")
            {
                ImagePath = ImagePath.Substring(0, ImagePath.Length - 1);
            }

            if (!Directory.Exists(ImagePath))
            {
                Directory.CreateDirectory(ImagePath);
            }
        }

        public static void LoadAnswerImagesPath(string companyletter)
        {
            // Reads the XML entry only; unlike LoadPath there is no registry fallback and nothing
            // is saved.
            XmlNode node = appSettings.GetConnection(companyletter, "Answer Images Folder");
            if (node == null)
            {
                // With no entry, the path and all four flags are reset.
                AnswerImagePath = "";
                AnswerImagePathByRep = false;
                AnswerImagePathByAccount = false;
                AnswerImagePathByQN = false;
                AnswerImagePathByQID = false;
                return;
            }
            AnswerImagePath = node.Attributes?["Folder_Path"]?.Value ?? "";
            if (string.IsNullOrEmpty(AnswerImagePath))
            {
                // An empty path returns before the flags are read, so the four flags keep the
                // values they already held.
                return;
            }
            if (AnswerImagePath.Substring(AnswerImagePath.Length - 1, 1) == "\\")
            {
                AnswerImagePath = AnswerImagePath.Substring(0, AnswerImagePath.Length - 1);
            }
            if (!Directory.Exists(AnswerImagePath))
            {
                Directory.CreateDirectory(AnswerImagePath);
            }
            // The flags are read only after the folder exists or has just been created.
            AnswerImagePathByRep = node.Attributes?["Folder_ByRep"].Value == "Y";
            AnswerImagePathByAccount = node.Attributes?["Folder_ByAccount"].Value == "Y";
            AnswerImagePathByQN = node.Attributes?["Folder_ByQuestion"].Value == "Y";
            AnswerImagePathByQID = node.Attributes?["Folder_ByQuestionID"].Value == "Y";
        }

        /// <summary>
        /// Decodes the stored bytes as ASCII as they are, so the terminating zero byte that
        /// WriteRegistryBinary adds stays in the returned string as a '\0' character.
        /// </summary>
        public static string ReadRegistryBinary(string keyName, string itemName)
        {
            string itemValue = "";

            using (RegistryKey keyx = Registry.CurrentUser.OpenSubKey((RegBase + keyName), false))
            {
                if (keyx != null)
                {
                    // The value must be stored as REG_BINARY for this cast to work. If the key or
                    // the value is missing, "" is returned.
                    byte[] mybyte = (byte[])keyx.GetValue(itemName, new byte[0]);
                    itemValue = Encoding.ASCII.GetString(mybyte);
                    keyx.Close();
                }
            }
            return (itemValue);
        }

        /// <summary>
        /// A missing key or value gives "", and a value of another kind comes back through
        /// ToString.
        /// </summary>
        public static string ReadRegistryString(string keyName, string itemName)
        {


            string itemValue = "";

            using (RegistryKey keyx = Registry.CurrentUser.OpenSubKey((RegBase + keyName), false))
            {
                if (keyx != null)
                {
                    itemValue = keyx.GetValue(itemName)?.ToString() ?? "";
                    keyx.Close();
                }
            }
            return (itemValue);
        }

        /// <summary>
        /// A missing key gives 0, and so does a missing value, because Convert.ToInt32(null)
        /// returns 0.
        /// </summary>
        public static int ReadRegistryDWord(string keyName, string itemName)
        {
            int itemValue = 0;

            using (RegistryKey keyx = Registry.CurrentUser.OpenSubKey((RegBase + keyName), false))
            {
                if (keyx != null)
                {
                    itemValue = Convert.ToInt32(keyx.GetValue(itemName));
                    keyx.Close();
                }
            }
            return (itemValue);
        }

        /// <summary>
        /// Opens the key for writing, creating it when absent, and stores the ASCII bytes of
        /// itemValue with '\0' appended. Example: "ab" is stored as the three bytes 0x61 0x62 0x00.
        /// Characters outside ASCII are encoded as "?".
        /// </summary>
        public static void WriteRegistryBinary(string keyName, string itemName, string itemValue)
        {
            string fullKeyName = RegBase + keyName;
            RegistryKey key = Registry.CurrentUser.OpenSubKey(fullKeyName, true) ?? Registry.CurrentUser.CreateSubKey(fullKeyName);

            if (key == null)
                return;
            itemValue += Convert.ToString('\0');
            byte[] mybyte = Encoding.ASCII.GetBytes(itemValue);
            key.SetValue(itemName, mybyte, RegistryValueKind.Binary);
            key.Close();
        }

        /// <summary>
        /// A null itemValue is written as an empty REG_SZ.
        /// </summary>
        public static void WriteRegistryString(string keyName, string itemName, string itemValue)
        {
            string fullKeyName = RegBase + keyName;
            RegistryKey key = Registry.CurrentUser.OpenSubKey(fullKeyName, true) ?? Registry.CurrentUser.CreateSubKey(fullKeyName);

            if (key == null)
                return;
            key.SetValue(itemName, itemValue ?? "", RegistryValueKind.String);
            key.Close();
        }

        /// <summary>
        /// Stored as REG_DWORD, which ReadRegistryDWord converts back with Convert.ToInt32.
        /// </summary>
        public static void WriteRegistryDWord(string keyName, string itemName, int itemValue)
        {
            string fullKeyName = RegBase + keyName;
            RegistryKey key = Registry.CurrentUser.OpenSubKey(fullKeyName, true) ?? Registry.CurrentUser.CreateSubKey(fullKeyName);

            if (key == null)
                return;
            key.SetValue(itemName, itemValue, RegistryValueKind.DWord);
            key.Close();

        }

        /// <summary>
        /// Splits a connection string with GetConString, and each part missing from it comes back
        /// as "". Because GetConString ignores case, "User ID=" also matches the "User Id=" that
        /// EnCodeDsn and BuildDsn write.
        /// </summary>
        public static void DecodeDsn(string dsn, out string server, out string failOver, out string database, out string uid, out string pwd, out bool trusted, out string provider, out string autoTranslate)
        {
            server = GetConString(dsn, "Data Source=");
            failOver = GetConString(dsn, "Failover Partner=");
            database = GetConString(dsn, "Initial Catalog=");
            uid = GetConString(dsn, "User ID=");
            pwd = GetConString(dsn, "Password=");
            // trusted is true only for the exact value "SSPI"; "sspi" or "True" give false.
            trusted = GetConString(dsn, "Integrated Security=") == "SSPI";
            provider = GetConString(dsn, "Provider=");

            autoTranslate = GetConString(dsn, "auto translate=");


            // A value beginning with "false" or "true" is cut to that word alone; any other value,
            // including "", is kept as read.
            if (autoTranslate.StartsWith("false"))
            {
                autoTranslate = "false";
            }

            if (autoTranslate.StartsWith("true"))
            {
                autoTranslate = "true";
            }



        }

        /// <summary>
        /// Builds a full connection string with Provider first and auto translate last. Example:
        /// server "srv", failOver "", database "db", trusted true, provider "P" and autoTranslate
        /// "false" give "Provider=P;Persist Security Info=true;Initial Catalog=db;Data
        /// Source=srv;Integrated Security=SSPI;auto translate=false".
        /// </summary>
        public static string EnCodeDsn(string server, string failOver, string database, string uid, string pwd, bool trusted, string provider, string autoTranslate)
        {
            string dsn = "Provider=" + provider + ";";
            dsn += "Persist Security Info=true;Initial Catalog=" + database + ";Data Source=" + server;
            // Failover Partner is added only when failOver is not the empty string.
            if (failOver != "")
            {
                dsn += ";Failover Partner=" + failOver;
            }

            if (trusted)
            {
                dsn += ";Integrated Security=SSPI";
            }
            else
            {
                // When both uid and pwd are empty, the default login from the program's settings
                // (App.config) is put into the string. The caller's values are not changed.
                if (uid == "" && pwd == "")
                {
                    uid = ConfigurationManager.AppSettings["DefaultUserId"];
                    pwd = ConfigurationManager.AppSettings["DefaultPassword"];
                }
                dsn += ";User Id=" + uid + ";Password=" + pwd;
            }
            dsn += ";auto translate=" + autoTranslate;
            return dsn;
        }

        /// <summary>
        /// Same string as EnCodeDsn but with no Provider or auto translate part. LoadDsn uses this
        /// form for the dsn it returns.
        /// </summary>
        public static string BuildDsn(string server, string failOver, string database, string uid, string pwd, bool trusted, string provider, string autoTranslate)
        {
            string dsn = "";
            dsn += "Persist Security Info=true;Initial Catalog=" + database + ";Data Source=" + server;
            if (failOver != "")
            {
                dsn += ";Failover Partner=" + failOver;
            }

            if (trusted)
            {
                dsn += ";Integrated Security=SSPI";
            }
            else
            {
                // As in EnCodeDsn, empty uid and pwd are replaced by the App.config default login,
                // in the string only.
                if (uid == "" && pwd == "")
                {
                    uid = ConfigurationManager.AppSettings["DefaultUserId"];
                    pwd = ConfigurationManager.AppSettings["DefaultPassword"];
                }
                dsn += ";User Id=" + uid + ";Password=" + pwd;
            }
            return dsn;
        }

        /// <summary>
        /// Looks up the connection by company letter and source name in appSettings. With no entry,
        /// it reads the encrypted connection string from the registry key named after registryName
        /// and the letter, decodes it, and saves it with SaveDsn so later calls take the XML
        /// branch. Every out value starts empty, and dsn stays "" when neither source yields a
        /// server or a string. Otherwise dsn is rebuilt with BuildDsn.
        /// </summary>
        public static void LoadDsn(string companyletter, string sourceName, string registryName , out string dsn, out string server, out string failOver, out string database, out string uid, out string pwd, out bool trusted, out string provider, out string autoTranslate)
        {
            dsn = "";
            server = "";
            failOver = "";
            database = "";
            uid = "";
            pwd = "";
            trusted = false;
            provider = "";
            autoTranslate = "";

            XmlNode node;

            node = appSettings.GetConnection(companyletter, sourceName);

            if (node == null)
            {
                // Load old school
                registryName = "Data Sources\\\\" + registryName;
                // For letter "A" the key name ends in registryName followed by " A"; for "@" no
                // letter is added.
                if (companyletter != "@")
                {
                    registryName = registryName + " " + companyletter;
                }

                dsn = ReadRegistryBinary(registryName, RG_DS_CONNECTSTRING);
                if (string.IsNullOrEmpty(dsn))
                {
                    return;
                }
                // The whole connection string is stored encrypted, so it is decrypted before
                // DecodeDsn splits it.
                dsn = Crypto.StringDecrypt(dsn);
                DecodeDsn(dsn, out server, out failOver, out database, out uid, out pwd, out trusted, out provider, out autoTranslate);

                // Copies the registry connection into the XML settings and writes the file, so the
                // next load reads it from there.
                SaveDsn(companyletter, sourceName, server, failOver, database, uid, pwd, trusted, provider, autoTranslate);
            }
            else
            {
                // In the XML entry only the password is stored encrypted; the other attributes are
                // read as they are.
                if (node.Attributes != null)
                {
                    // Load new School
                    server = node.Attributes["Data_Source"].Value;
                    failOver = node.Attributes["Failover_Partner"].Value;
                    database = node.Attributes["Database"].Value;
                    uid = node.Attributes["UserID"].Value;
                    pwd = Crypto.StringDecrypt(Convert.ToString(node.Attributes["Password"].Value));
                    trusted = node.Attributes["Integrated_Security"].Value == "SSPI";
                    provider = node.Attributes["Provider"].Value;
                    autoTranslate = node.Attributes["Auto_Translate"].Value;
                }
                // An entry with no server returns the parts it read but leaves dsn empty.
                if (string.IsNullOrEmpty(server))
                {
                    return;
                }
            }
            // Build the dsn string
            dsn = BuildDsn(server, failOver, database, uid, pwd, trusted, provider, autoTranslate);
        }

        /// <summary>
        /// Saves a connection where LoadDsn reads it: a Connection with the eight attributes, the
        /// password encrypted, under the company letter ("@" for the system). An empty provider is
        /// filled from getDefaultProvider.
        /// </summary>
        public static void SaveDsn(string companyletter, string sourceName, string server, string failOver, string database, string uid, string pwd, bool trusted, string provider, string autoTranslate)
        {
            XmlNode node = appSettings.NewConnection(sourceName);
            appSettings.AddAttribute(node, "Data_Source", server);
            appSettings.AddAttribute(node, "Failover_Partner", failOver);
            appSettings.AddAttribute(node, "Database", database);
            appSettings.AddAttribute(node, "UserID", uid);
            appSettings.AddAttribute(node, "Password", Crypto.StringEncrypt(pwd));
            appSettings.AddAttribute(node, "Integrated_Security", trusted ? "SSPI" : "");
            // Example: a provider of "" is stored as the first installed entry of providers, or as
            // defprovider when none is found.
            appSettings.AddAttribute(node, "Provider", string.IsNullOrEmpty(provider) ? getDefaultProvider() : provider);
            appSettings.AddAttribute(node, "Auto_Translate", autoTranslate);
            appSettings.SetConnection(companyletter, node);
            // Every SaveDsn call writes the settings file at once; it does not wait for
            // CommitAppSettings.
            appSettings.SaveSettings();
        }

        /// <summary>
        /// Saves a folder where LoadPath reads it, with each flag given as "Y" or "".
        /// </summary>
        public static void SavePath(string companyletter, string SourceName, string folder, params (string name, bool value)[] flags)
        {
            XmlNode node = appSettings.NewConnection(SourceName);
            appSettings.AddAttribute(node, "Folder_Path", folder);
            foreach (var flag in flags)
            {
                appSettings.AddAttribute(node, flag.name, flag.value ? "Y" : "");
            }
            appSettings.SetConnection(companyletter, node);
            appSettings.SaveSettings();
        }

        /// <summary>
        /// Returns Folder_Path from the XML entry. With no entry and a non-empty RegistryName, it
        /// reads Local Path from the key named after RegistryName plus a space and the letter; the
        /// letter is added even for "@", unlike LoadDsn. The value is saved with SavePath even when
        /// it is "", so the entry exists afterwards. With no entry and an empty RegistryName it
        /// returns null.
        /// </summary>
        public static string LoadPath(string companyletter, string SourceName, string RegistryName)
        {
            XmlNode node;
            string folder;

            node = appSettings.GetConnection(companyletter, SourceName);
            if (node == null && RegistryName != "")
            {
                folder = ReadRegistryString("Data Sources\\\\" + RegistryName + " " + companyletter, RG_DS_LOCALPATH);
                SavePath(companyletter, SourceName, folder);
            }
            else
            {
                if (node != null)
                {
                    folder = node.Attributes?["Folder_Path"].Value;
                }
                else
                {
                    folder = null;
                }
            }

            return folder;
        }

        /// <summary>
        /// Returns the first entry of providers that has a key under HKEY_CLASSES_ROOT, or else
        /// defprovider; an exception also gives defprovider.
        /// </summary>
        public static string getDefaultProvider()
        {
            try
            {
                foreach (string s in providers)
                {
                    if (checkOLEDBProvider(s))
                    {
                        return s;
                    }
                }
                return defprovider;
            }
            // ReSharper disable once CatchAllClause
            catch (Exception e)
            {
                Console.WriteLine(e);
                return defprovider;
            }
            
        }
        /// <summary>
        /// True when HKEY_CLASSES_ROOT has a subkey named after the upper-cased provider name, in
        /// the registry view that matches the OS bitness. An exception gives false.
        /// </summary>
        public static bool checkOLEDBProvider(string providername)
        {
            // Established OLEDB Provider name to proceed with either SQLOLEDB.1 or SQLNCLI.1
            try
            {
                using (RegistryKey theKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
                {
                    using (RegistryKey theOLEDBProvider = theKey.OpenSubKey(providername.ToUpper()))
                    {
                        return theOLEDBProvider != null;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e); 
                return false;
            }
        }

        /// <summary>
        /// Machine-wide values are read first and per-user values second, so user settings override
        /// machine settings. Each value is used only when its registry kind matches. A missing key
        /// at either level is skipped.
        /// </summary>
        public static void loadProviders()
        {
            try
            {
                using (RegistryKey theKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
                {
                    using (RegistryKey theApp = theKey.OpenSubKey(@"SOFTWARE\Exponential"))
                    {
                        // A missing machine key gives no values; the HKEY_CURRENT_USER check below
                        // still runs.
                        foreach (string valueName in theApp?.GetValueNames() ?? new string[0])
                        {
                            if (valueName == "Providers" && theApp.GetValueKind("Providers") == RegistryValueKind.MultiString)
                            {
                                providers = (string[])theApp.GetValue("Providers");
                            }

                            if (valueName == "Default Provider" && theApp.GetValueKind("Default Provider") == RegistryValueKind.String)
                            {
                                defprovider = (string)theApp.GetValue("Default Provider");
                            }
                        }
                    }
                }

                // These per-user reads run after the machine-wide ones and so replace them. Both
                // parts share one try, so an exception in the machine part skips this part too.
                using (RegistryKey theKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
                {
                    using (RegistryKey theApp = theKey.OpenSubKey(@"SOFTWARE\Exponential"))
                    {
                        if (theApp == null)
                        {
                            return;
                        }

                        foreach (string valueName in theApp.GetValueNames())
                        {
                            if (valueName == "Providers" && theApp.GetValueKind("Providers") == RegistryValueKind.MultiString)
                            {
                                providers = (string[])theApp.GetValue("Providers");
                            }

                            if (valueName == "Default Provider" && theApp.GetValueKind("Default Provider") == RegistryValueKind.String)
                            {
                                defprovider = (string)theApp.GetValue("Default Provider");
                            }
                        }
                    }
                }
            }
            // ReSharper disable once CatchAllClause
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }

        /// <summary>
        /// Copies every data source subkey under HKEY_CURRENT_USER into the XML settings, one
        /// SaveRegistryKeyToFile call per subkey. An exception on any subkey ends the loop and is
        /// only written to the console.
        /// </summary>
        public static void SaveRegistryToFile()
        {
            try
            {
                using (RegistryKey theData = Registry.CurrentUser.OpenSubKey(@"Software\Exponential\TalveRa\2.0\Data Sources", false))
                {
                    if (theData != null)
                    {
                        foreach (string datakey in theData.GetSubKeyNames())
                        {
                            SaveRegistryKeyToFile(datakey);
                        }
                    }
                }
            }
            // ReSharper disable once CatchAllClause
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Goes the other way: writes every Connection in the XML back under HKCU
        /// Software\Exponential\TalveRa\2.0\Data Sources, creating each key level on the way
        /// if it is missing.
        /// </summary>
        public static void LoadRegistryFromFile()
        {
            // Each level is opened writable or created, and the parent handle is closed once the
            // child is open. theApp ends as the Data Sources key and is closed at the end.
            RegistryKey theKey = Registry.CurrentUser.OpenSubKey("Software\\Exponential", true) ?? Registry.CurrentUser.CreateSubKey("Software\\Exponential", true);
            RegistryKey theApp = theKey.OpenSubKey("TalveRa", true) ?? theKey.CreateSubKey("TalveRa", true);

            theKey.Close();
            theKey = theApp;
            theApp = theKey.OpenSubKey("2.0", true) ?? theKey.CreateSubKey("2.0", true);

            theKey.Close();
            theKey = theApp;
            theApp = theKey.OpenSubKey("Data Sources", true) ?? theKey.CreateSubKey("Data Sources", true);
            theKey.Close();

            XmlDocument appDoc = appSettings.AppDoc;

            // The first child of the document is taken as the root. Its CMCompany children carry a
            // Company letter and hold Connection elements whose ID is the XML source name.
            XmlNode cmload = appDoc.FirstChild;
            if (cmload.HasChildNodes)
            {
                foreach (XmlNode node in cmload.ChildNodes)
                {
                    if (node.Name == "CMCompany")
                    {
                        string companyLetter = node.Attributes?["Company"].Value;

                        if (node.HasChildNodes)
                        {
                            foreach (XmlNode node2 in node.ChildNodes)
                            {
                                if (node2.Name == "Connection")
                                {
                                    string databaseName = node2.Attributes?["ID"].Value;

                                    // Logic to select local_type for specific connections
                                    // aim is to have connections created for later releases from configure.
      
                                    string localType = node2.Attributes?["Local_Type"]?.Value;
                                    // With no Local_Type, a Folder_Path marks a folder entry
                                    // ("14") and a Data_Source marks a connection ("0"). With
                                    // neither, localType stays null, no case matches, and nothing
                                    // is written for that entry.
                                    if (localType == null)
                                    {
                                        if (node2.Attributes?["Folder_Path"]?.Value != null)
                                        {
                                            localType = "14";
                                        }
                                        else if (node2.Attributes?["Data_Source"]?.Value != null)
                                        {
                                            localType = "0";
                                        }
                                            
                                    }
                                    // Example: ID "ExportOrder" under company "A" becomes the key
                                    // "Export Order A". Under "@" the translated name gets no
                                    // suffix.
                                    databaseName = LookUpRegistryName(databaseName);

                                    if (companyLetter != "@")
                                    {
                                        databaseName = databaseName + " " + companyLetter;
                                    }


                                    // ReSharper disable MustUseReturnValue

                                    switch (localType)
                                    {
                                        case "0":

                                            #region Saving not xml file

                                            // The XML password is decrypted so EnCodeDsn can put
                                            // it into the string; both the password and the string
                                            // are encrypted again for the registry below.
                                            string dataSource = node2.Attributes["Data_Source"].Value;
                                            string failoverPartner = node2.Attributes["Failover_Partner"].Value;
                                            string database = node2.Attributes["Database"].Value;
                                            string userId = node2.Attributes["UserID"].Value;
                                            string password = Crypto.StringDecrypt(Convert.ToString(node2.Attributes["Password"].Value));
                                            bool integratedSecurity = node2.Attributes["Integrated_Security"].Value == "SSPI";
                                            string provider1 = node2.Attributes["Provider"].Value;
                                            string autoTranslate = node2.Attributes["Auto_Translate"].Value;

                                            // Uses EnCodeDsn rather than BuildDsn, so the stored
                                            // string keeps the Provider and auto translate parts
                                            // that DecodeDsn reads back. With empty uid and pwd
                                            // and no integrated security, the App.config default
                                            // login goes into it.
                                            string connectString = EnCodeDsn(dataSource, failoverPartner, database, userId, password, integratedSecurity, provider1, autoTranslate);

                                            #endregion

                                            #region Saving file to Registry

                                            theKey = theApp.OpenSubKey(databaseName, true) ?? theApp.CreateSubKey(databaseName, true);

                                            if (theKey != null)
                                            {
                                                // ReSharper disable once StringLiteralTypo
                                                byte[] ds_password = Encoding.ASCII.GetBytes(Crypto.StringEncrypt(password) + Convert.ToChar(0));
                                                // Both binary values end in a zero byte, the same
                                                // form that WriteRegistryBinary writes.
                                                byte[] ds_connectstring = Encoding.ASCII.GetBytes(Crypto.StringEncrypt(connectString) + Convert.ToChar(0));

                                                // This case writes the fixed values "2" for
                                                // connection type and "1" for server login. The
                                                // database name goes into Local Path and the server
                                                // into DS Name.
                                                theKey.SetValue(RG_DS_CONNECTIONTYPE, "2");
                                                theKey.SetValue(RG_DS_LOCALTYPE, localType);
                                                theKey.SetValue(RG_DS_PROVIDER, provider1);
                                                theKey.SetValue(RG_DS_LOCALPATH, database);
                                                theKey.SetValue(RG_DS_DSNAME, dataSource);
                                                theKey.SetValue(RG_DS_SVRLOGIN, "1");
                                                theKey.SetValue(RG_DS_USERID, Crypto.StringEncrypt(userId));
                                                theKey.SetValue(RG_DS_PASSWORD, ds_password, RegistryValueKind.Binary);
                                                theKey.SetValue(RG_DS_CONNECTSTRING, ds_connectstring, RegistryValueKind.Binary);
                                                // Closing writes the key out, so a following read sees it.
                                                theKey.Close();
                                            }

                                            #endregion

                                            break;
                                        // For folder entries only the path and local type carry
                                        // data. Connection type is "0", provider, name and user
                                        // are empty, and the password and connection string are
                                        // encrypted empty strings.
                                        case "1":
                                        case "14":
                                        case "15":
                                        case "17":
                                            var folderpath = node2.Attributes?["Folder_Path"]?.Value;
                                            theKey = theApp.OpenSubKey(databaseName, true) ?? theApp.CreateSubKey(databaseName, true);
                                            if (theKey != null)
                                            {
                                                byte[] ds_password = Encoding.ASCII.GetBytes(Crypto.StringEncrypt("") + Convert.ToChar(0));
                                                byte[] ds_connectstring = Encoding.ASCII.GetBytes(Crypto.StringEncrypt("") + Convert.ToChar(0));

                                                theKey.SetValue(RG_DS_CONNECTIONTYPE, "0");
                                                theKey.SetValue(RG_DS_LOCALTYPE, localType);
                                                theKey.SetValue(RG_DS_PROVIDER, "");
                                                theKey.SetValue(RG_DS_LOCALPATH, folderpath);
                                                theKey.SetValue(RG_DS_DSNAME, "");
                                                theKey.SetValue(RG_DS_SVRLOGIN, "0");
                                                theKey.SetValue(RG_DS_USERID, "");
                                                theKey.SetValue(RG_DS_PASSWORD, ds_password, RegistryValueKind.Binary);
                                                theKey.SetValue(RG_DS_CONNECTSTRING, ds_connectstring, RegistryValueKind.Binary);
                                                // Closing writes the key out, so a following read sees it.
                                                theKey.Close();
                                            }
                                            break;
                                    }

                                    // ReSharper restore MustUseReturnValue
                                }

                            }
                        }

                    }
                }
            }
            theApp.Close();
        }

        /// <summary>
        /// Turns one Data Sources subkey into an XML entry. The key name is split into a source
        /// name and a company letter, and the name is translated with LookUpSourceName. Local Type
        /// then chooses a connection entry ("0") or a folder entry ("1", "14", "15", "17"); any
        /// other type writes nothing.
        /// </summary>
        public static void SaveRegistryKeyToFile(string datakey)
        {
            // Have to account for seperate companies with '@' being a placeholder for a blank space
            // datakey is in the format <databaseName> <companyletter>
            // The companyletter is placed last
            string databasenamex;
            string company = "@";

            string[] companykeys = datakey.Split(' ');

            // A last word of one or two characters is taken as the company letter; otherwise the
            // whole name is kept under "@". Example: "Export Order A" gives company "A" and the
            // name "Export Order", which becomes "ExportOrder". "Export Invoice" ends in a
            // seven-letter word, so it becomes "ExportInvoice" under "@".
            if ((companykeys.Length > 1) && companykeys[companykeys.Length - 1].Length < 3)
            {
                // Mono's registry gives key names back in lower case, so the letter is upper-cased
                // to match the company letters that the settings use.
                company = companykeys[companykeys.Length - 1].ToUpper();
                companykeys = companykeys.Take(companykeys.Length - 1).ToArray();
                databasenamex = companykeys.Aggregate((a, b) => a + " " + b);
            }
            else
            {
                databasenamex = datakey;
            }

            databasenamex = LookUpSourceName(databasenamex);

            // The registry reads use the full subkey name, letter included.
            string localType = ReadRegistryString("Data Sources\\\\" + datakey, RG_DS_LOCALTYPE);

            XmlNode node;

            // ReSharper disable InconsistentNaming

            if (localType != null)
                switch (localType)
                {
                    case "0":


                        string ds_connectString = ReadRegistryBinary("Data Sources\\\\" + datakey, RG_DS_CONNECTSTRING);
                        // With no stored connection string, no entry is written.
                        if (string.IsNullOrEmpty(ds_connectString))
                        {
                            return;
                        }
                        ds_connectString = Crypto.StringDecrypt(ds_connectString);
                        DecodeDsn(ds_connectString, out string dataSource, out string failoverPartner, out string database, out string userId, out string password, out bool integratedSecurity, out string provider1, out string autoTranslate);

                        // Unlike SaveDsn, this stores Local_Type, so LoadRegistryFromFile can
                        // rebuild the same key type. Provider is stored as read, without the
                        // getDefaultProvider fallback.
                        node = appSettings.NewConnection(databasenamex);
                        appSettings.AddAttribute(node, "Data_Source", dataSource);
                        appSettings.AddAttribute(node, "Failover_Partner", failoverPartner);
                        appSettings.AddAttribute(node, "Database", database);
                        appSettings.AddAttribute(node, "UserID", userId);
                        appSettings.AddAttribute(node, "Password", Crypto.StringEncrypt(password));
                        appSettings.AddAttribute(node, "Integrated_Security", integratedSecurity ? "SSPI" : "");
                        appSettings.AddAttribute(node, "Provider", provider1);
                        appSettings.AddAttribute(node, "Auto_Translate", autoTranslate);
                        appSettings.AddAttribute(node, "Local_Type", localType);
                        appSettings.SetConnection(company, node);
                        appSettings.SaveSettings();
                        break;

                    case "1":
                    case "14":
                    case "15":
                    case "17":
                        string folder2 = ReadRegistryString("Data Sources\\\\" + datakey, RG_DS_LOCALPATH);
                        // A folder entry with an empty path is skipped.
                        if (!string.IsNullOrEmpty(folder2))
                        {
                            node = appSettings.NewConnection(databasenamex);
                            appSettings.AddAttribute(node, "Folder_Path", folder2);
                            appSettings.AddAttribute(node, "Local_Type", localType);
                            appSettings.SetConnection(company, node);
                            appSettings.SaveSettings();
                        }
                        break;
                }


            // ReSharper restore InconsistentNaming

        }

        /// <summary>
        /// Maps a registry data source name to its XML source name, ignoring case. A name not in
        /// the list comes back unchanged.
        /// </summary>
        public static string LookUpSourceName(string foundname)
        {
            switch (foundname.ToLower())
            {
                case "automatic reports folder for company": foundname = "AutoReports"; break;
                case "talvera company database": foundname = "Company Data Source"; break;
                case "talvera system database": foundname = "System Data Source"; break;

                case "custom reports folder for company": foundname = "CustomReports"; break;
                case "edi orderack for company": foundname = "EDIOrderAck"; break;
                case "edi delivery for company": foundname = "EdiDelivery"; break;
                case "edi invoicing for company": foundname = "EDIInvoice"; break;
                case "export invoice": foundname = "ExportInvoice"; break;
                case "export order": foundname = "ExportOrder"; break;
                case "generic export for company": foundname = "GenericExport"; break;
     
                case "images folder for company": foundname = "Images Folder"; break;
                case "internet services folder for company": foundname = "Internet Services"; break;
                case "overriding reports folder for company": foundname = "OverRidingReports"; break;
                case "planned display export folder for company": foundname = "PlannedDisplayExport"; break;
                case "sage line 50 export for company": foundname = "SageLine50Export"; break;
                case "sage line 50 import for company": foundname = "SageLine50Import"; break;
                case "sql server sql database for company": foundname = "SQL Stage Database"; break;

                case "": foundname = ""; break;

            }
            return foundname;
        }

        /// <summary>
        /// The reverse of LookUpSourceName, also matching on lower case, and unknown names pass
        /// through. Some results differ in casing from what LookUpSourceName matches, but it
        /// compares in lower case, so a round trip still gives the same XML name.
        /// </summary>
        public static string LookUpRegistryName(string foundname)
        {
            switch (foundname.ToLower())
            {

                case "autoreports": foundname = "Automatic Reports Folder For Company"; break;
                case "company data source": foundname = "TalveRa Company Database"; break;
                case "system data source": foundname = "TalveRa System Database"; break;


                case "customreports": foundname = "Custom Reports Folder For Company"; break;
                case "ediorderack": foundname = "Edi OrderAck For Company"; break;
                case "edidelivery": foundname = "Edi Delivery For Company"; break;
                case "ediinvoice": foundname = "Edi Invoicing For Company"; break;
                case "exportinvoice": foundname = "Export Invoice"; break;
                case "exportorder": foundname = "Export Order"; break;
                case "genericexport": foundname = "Generic Export For Company"; break;
                case "images folder": foundname = "images folder for company"; break;
                case "internet services": foundname = "Internet Services Folder For Company"; break;
                case "overridingreports": foundname = "Overriding Reports Folder For Company"; break;
                case "planneddisplayexport": foundname = "Planned Display Export Folder For Company"; break;
                case "sageline50export": foundname = "Sage Line 50 Export For Company"; break;
                case "sageline50import": foundname = "Sage Line 50 Import For Company"; break;
                case "sql stage database": foundname = "Sql Server Sql Database For Company"; break;

                case "": foundname = ""; break;

            }
            return foundname;
        }

        /// <summary>
        /// The private constructor prevents instances, so all access goes through the static
        /// members.
        /// </summary>
        private PSGlobals()
        { }
    }
}
