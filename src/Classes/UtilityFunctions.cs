using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;

namespace TalveRa.CMConfigure.Classes
{
    /// <summary>
    /// Every database call of the program. Each call opens and closes its own connection on the
    /// connection string that PSGlobals builds, and passes its values as parameters. Failures are
    /// logged and give "" or false.
    /// </summary>
    public static class UtilityFunctions
    {
        /// <summary>
        /// True when a connection to the database opens.
        /// </summary>
        public static bool CheckSystemLogon(string dsn)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(dsn))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorLogs.LogitOnly(ex.Message, "CheckSystemLogon");
                return false;
            }
        }

        /// <summary>
        /// Checks, before the first window is made, that drawing works on this machine, and logs
        /// when it does not.
        /// </summary>
        public static void CheckSystemDrawing(string dsn)
        {
            try
            {
                using (Bitmap bitmap = new Bitmap(16, 16))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                }
            }
            catch (Exception ex)
            {
                ErrorLogs.LogitOnly(ex.Message, "CheckSystemDrawing");
            }
        }

        public static string ReadSettings(string dsn, string name)
        {
            return ReadValue(dsn, "ReadSettings", "SELECT value FROM Settings WHERE name = @name", "@name", name);
        }

        /// <summary>
        /// Updates the setting, or inserts it when there was none.
        /// </summary>
        public static bool SaveSetting(string dsn, string name, string value)
        {
            return SaveValue(dsn, "SaveSetting",
                "UPDATE Settings SET value = @value WHERE name = @name",
                "INSERT INTO Settings (name, value) VALUES (@name, @value)",
                value, "@name", name);
        }

        public static string LoadWebService(string dsn) => ReadSettings(dsn, "WebService");

        public static string LoadWebSiteKey(string dsn) => ReadSettings(dsn, "WebSiteKey");

        public static string LoadLastWebServiceConnection(string dsn) => ReadSettings(dsn, "LastWebService");

        public static bool SaveLastWebServiceConnection(string dsn, string webService) => SaveSetting(dsn, "LastWebService", webService);

        public static bool SaveLastVersion(string dsn, string version) => SaveSetting(dsn, "LastVersion", version);

        public static void LoadWebProxy(string dsn, out string address, out string port, out string user, out string password, out string domain)
        {
            address = ReadSettings(dsn, "ProxyAddress");
            port = ReadSettings(dsn, "ProxyPort");
            user = ReadSettings(dsn, "ProxyUser");
            password = ReadSettings(dsn, "ProxyPassword");
            domain = ReadSettings(dsn, "ProxyDomain");
        }

        public static string LoadLicenseKey(string systemDsn) => ReadSystemTable(systemDsn, "W", "MAIN", "0001");

        public static string LoadCMLicenseKey(string systemDsn) => ReadSystemTable(systemDsn, "S", "MAIN", "0002");

        private static string ReadSystemTable(string dsn, string type, string section, string code)
        {
            return ReadValue(dsn, "ReadSystemTable",
                "SELECT value FROM SystemTable WHERE type = @type AND section = @section AND code = @code",
                "@type", type, "@section", section, "@code", code);
        }

        /// <summary>
        /// Updates the row, or inserts it when there was none.
        /// </summary>
        public static bool SaveSystemTable(string dsn, string type, string section, string code, string value)
        {
            return SaveValue(dsn, "SaveSystemTable",
                "UPDATE SystemTable SET value = @value WHERE type = @type AND section = @section AND code = @code",
                "INSERT INTO SystemTable (type, section, code, value) VALUES (@type, @section, @code, @value)",
                value, "@type", type, "@section", section, "@code", code);
        }

        /// <summary>
        /// The companies of the system database, letter and name, in letter order.
        /// </summary>
        public static List<KeyValuePair<string, string>> LoadCompanies(string systemDsn)
        {
            List<KeyValuePair<string, string>> companies = new List<KeyValuePair<string, string>>();
            try
            {
                using (SqlConnection connection = new SqlConnection(systemDsn))
                using (SqlCommand command = new SqlCommand("SELECT letter, name FROM Companies ORDER BY letter", connection))
                {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            companies.Add(new KeyValuePair<string, string>(Convert.ToString(reader[0]), Convert.ToString(reader[1])));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogs.LogitOnly(ex.Message, "LoadCompanies");
            }
            return companies;
        }

        private static SqlCommand NewCommand(SqlConnection connection, string sql, string[] parameters)
        {
            SqlCommand command = new SqlCommand(sql, connection);
            for (int i = 0; i < parameters.Length; i += 2)
                command.Parameters.AddWithValue(parameters[i], (object)parameters[i + 1] ?? "");
            return command;
        }

        /// <summary>
        /// The first column of the first row, or "" when there is none or the query fails.
        /// </summary>
        private static string ReadValue(string dsn, string area, string sql, params string[] parameters)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(dsn))
                using (SqlCommand command = NewCommand(connection, sql, parameters))
                {
                    connection.Open();
                    object value = command.ExecuteScalar();
                    return value == null || value == DBNull.Value ? "" : Convert.ToString(value);
                }
            }
            catch (Exception ex)
            {
                ErrorLogs.LogitOnly(ex.Message, area);
                return "";
            }
        }

        private static bool SaveValue(string dsn, string area, string update, string insert, string value, params string[] keys)
        {
            string[] parameters = new string[keys.Length + 2];
            keys.CopyTo(parameters, 0);
            parameters[keys.Length] = "@value";
            parameters[keys.Length + 1] = value;
            try
            {
                using (SqlConnection connection = new SqlConnection(dsn))
                {
                    connection.Open();
                    using (SqlCommand command = NewCommand(connection, update, parameters))
                    {
                        if (command.ExecuteNonQuery() > 0)
                            return true;
                    }
                    using (SqlCommand command = NewCommand(connection, insert, parameters))
                    {
                        command.ExecuteNonQuery();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogs.LogitOnly(ex.Message, area);
                return false;
            }
        }
    }
}
