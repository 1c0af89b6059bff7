using System;
using System.IO;
using System.Text;
using System.Xml;
using Exponential.Shared.Utility;
using TalveRa.CMConfigure.Classes;
using Xunit;

namespace CMConfigure.Tests
{
    /// <summary>
    /// The console runs of CMConfigure.exe: /?, /L:file and /S:file, each in a process of its own.
    /// </summary>
    public class CommandLineTests
    {
        [Fact]
        public void HelpPrintsTheOptions()
        {
            string output = TestSupport.RunProgram(TestSupport.NewFolder(), "/?");

            Assert.Contains("Command line options:", output);
            Assert.Contains("/D:x", output);
            Assert.Contains("/S:file", output);
            Assert.Contains("/L:file", output);
        }

        [Fact]
        public void LoadPutsTheSettingsIntoTheRegistryAndSaveWritesThemBack()
        {
            string home = TestSupport.NewFolder();
            string folder = TestSupport.NewFolder();
            string file = Path.Combine(folder, "in.xml");
            File.WriteAllText(file,
                "<CMLoad><CMCompany Company=\"@\">" +
                "<Connection ID=\"System Data Source\" Data_Source=\"sys,1433\" Failover_Partner=\"\" Database=\"CMSystem\" UserID=\"sa\" Password=\"" + Crypto.StringEncrypt("pa'ss") + "\" Integrated_Security=\"\" Provider=\"SQLOLEDB.1\" Auto_Translate=\"\" />" +
                "</CMCompany><CMCompany Company=\"A\">" +
                "<Connection ID=\"Company Data Source\" Data_Source=\"srv\" Failover_Partner=\"fo\" Database=\"CMCompA\" UserID=\"u\" Password=\"" + Crypto.StringEncrypt("pw") + "\" Integrated_Security=\"\" Provider=\"SQLOLEDB.1\" Auto_Translate=\"false\" Local_Type=\"0\" />" +
                "<Connection ID=\"Images Folder\" Folder_Path=\"/data/images\" />" +
                "<Connection ID=\"CustomReports\" Folder_Path=\"/data/custom\" Local_Type=\"15\" />" +
                "</CMCompany></CMLoad>");

            TestSupport.RunProgram(home, "/L:" + file);

            // The registry keeps the password and the connection string encrypted, each ending in NUL.
            XmlDocument values = new XmlDocument();
            values.Load(Path.Combine(home, ".mono/registry/CurrentUser/software/exponential/talvera/2.0/data sources/talvera system database/values.xml"));
            string Binary(string name) => Encoding.ASCII.GetString(Convert.FromBase64String(values.SelectSingleNode($"//value[@name='{name}']").InnerText));
            Assert.EndsWith("\0", Binary("DS Pwd"));
            Assert.Equal("pa'ss", Crypto.StringDecrypt(Binary("DS Pwd")));
            Assert.DoesNotContain("pa'ss", Binary("DS Connection"));
            Assert.Contains("Password=pa'ss", Crypto.StringDecrypt(Binary("DS Connection")));

            string saved = Path.Combine(folder, "out.xml");
            TestSupport.RunProgram(home, "/S:" + saved);

            AppSettings settings = new AppSettings(saved);
            XmlNode system = settings.GetConnection("@", "System Data Source");
            Assert.Equal("sys,1433", system.Attributes["Data_Source"].Value);
            Assert.Equal("pa'ss", Crypto.StringDecrypt(system.Attributes["Password"].Value));
            XmlNode company = settings.GetConnection("A", "Company Data Source");
            Assert.Equal("fo", company.Attributes["Failover_Partner"].Value);
            Assert.Equal("CMCompA", company.Attributes["Database"].Value);
            Assert.Equal("false", company.Attributes["Auto_Translate"].Value);
            Assert.Equal("pw", Crypto.StringDecrypt(company.Attributes["Password"].Value));
            Assert.Equal("/data/images", settings.GetConnection("A", "Images Folder").Attributes["Folder_Path"].Value);
            Assert.Equal("14", settings.GetConnection("A", "Images Folder").Attributes["Local_Type"].Value);
            Assert.Equal("/data/custom", settings.GetConnection("A", "CustomReports").Attributes["Folder_Path"].Value);
            Assert.Equal("15", settings.GetConnection("A", "CustomReports").Attributes["Local_Type"].Value);
        }
    }
}
