using System.Data.SqlClient;
using TalveRa.CMConfigure.Classes;
using Xunit;

namespace CMConfigure.Tests
{
    /// <summary>
    /// UtilityFunctions against the SQL Server stand-in.
    /// </summary>
    public class DatabaseTests
    {
        [Fact]
        public void SettingsAndSystemTableKeepQuotesAndNonAsciiValues()
        {
            string dsn = TestSupport.NewDatabase(out _);

            Assert.True(UtilityFunctions.CheckSystemLogon(dsn));
            Assert.Equal("", UtilityFunctions.ReadSettings(dsn, "WebService"));
            Assert.True(UtilityFunctions.SaveSetting(dsn, "WebService", "first"));
            Assert.True(UtilityFunctions.SaveSetting(dsn, "WebService", "http://o'neil.example/ü€"));
            Assert.Equal("http://o'neil.example/ü€", UtilityFunctions.LoadWebService(dsn));

            Assert.True(UtilityFunctions.SaveSystemTable(dsn, "W", "MAIN", "0001", "key 'ä'"));
            Assert.True(UtilityFunctions.SaveSystemTable(dsn, "S", "MAIN", "0002", "cm key"));
            Assert.True(UtilityFunctions.SaveSystemTable(dsn, "W", "MAIN", "0001", "key 'å'"));
            Assert.Equal("key 'å'", UtilityFunctions.LoadLicenseKey(dsn));
            Assert.Equal("cm key", UtilityFunctions.LoadCMLicenseKey(dsn));
        }

        [Fact]
        public void FailuresGiveEmptyOrFalse()
        {
            string dsn = TestSupport.NewDatabase(out _);
            using (SqlConnection connection = new SqlConnection(dsn))
            {
                connection.Open();
                new SqlCommand("DROP TABLE Settings", connection).ExecuteNonQuery();
            }

            Assert.Equal("", UtilityFunctions.ReadSettings(dsn, "WebService"));
            Assert.False(UtilityFunctions.SaveSetting(dsn, "WebService", "x"));
        }
    }
}
