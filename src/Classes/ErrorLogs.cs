/*
 * Logs errors for the whole program through static methods. Each message is appended with a
 * timestamp and module name to the file named in strLogFileName. Logit can also show a message
 * box, while LogitOnly only writes. LogTidy deletes old WebShop log files.
 */
using System;
using System.IO;
using System.Windows.Forms;
namespace TalveRa.CMConfigure.Classes
{
    internal sealed class ErrorLogs
    {
        /// <summary>
        /// While this is empty, both log methods return before writing anything.
        /// </summary>
        public static string strLogFileName = "";
        /// <summary>
        /// While true, Logit writes to the file only and shows no message box.
        /// </summary>
        public static bool blnNoMessageBox = true;
        /// <summary>
        /// Returns false on every path, and any exception, including a failed file write, is
        /// swallowed.
        /// </summary>
        public static bool Logit(string strMess, string strModule)
        {
            try
            {
                if (!blnNoMessageBox)
                {
                    MessageBox.Show(strMess, strModule + " - System Error");
                }
                if (string.IsNullOrEmpty(strLogFileName))
                {
                    return false;
                }
                // Each entry is one CRLF-ended line: general date and time, module, then message.
                File.AppendAllText(strLogFileName, string.Format("{0:G} {1} {2}\r\n", DateTime.Now, strModule, strMess));
            }
            // ReSharper disable once CatchAllClause
            catch (Exception)
            { }
            return false;
        }
        public static bool LogitOnly(string strMess, string strModule)
        {
            try
            {
                if (string.IsNullOrEmpty(strLogFileName))
                {
                    return false;
                }
                File.AppendAllText(strLogFileName, string.Format("{0:G} {1} {2}\r\n", DateTime.Now, strModule, strMess));
            }
            // ReSharper disable once CatchAllClause
            catch (Exception)
            { }
            return false;
        }
        public static void LogTidy(string strFolder)
        {
            try
            {
                DirectoryInfo theFolder = new DirectoryInfo(strFolder);
                FileInfo[] theFiles = theFolder.GetFiles("WebShopLog*.log");
                // A file is deleted only if it was last written more than 14 days before now. An
                // exception on any file ends the whole loop through the catch.
                DateTime oldestDate = DateTime.Now.AddDays(-14);

                foreach (FileInfo theFile in theFiles)
                {
                    if (theFile.LastWriteTime < oldestDate)
                    {
                        theFile.Delete();
                    }
                }
            }
            // ReSharper disable once CatchAllClause
            catch (Exception)
            { }
        }
    }
}
