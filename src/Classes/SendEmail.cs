using System;
using System.Net.Mail;
using System.Threading;

namespace TalveRa.CMConfigure.Classes
{
    /// <summary>
    /// Sends alert e-mail over SMTP with the values SMTPServer, SMTPPort, EmailFrom and EmailTo of
    /// the settings under "@". Progress and failure are reported through updatestatus.
    /// </summary>
    public class SendEmail
    {
        public delegate void StatusMessage(string message);

        public event StatusMessage updatestatus;

        private void status(string message)
        {
            updatestatus?.Invoke(message);
        }

        /// <summary>
        /// Sends the message and waits until it is sent or has failed.
        /// </summary>
        public void Send(string message)
        {
            try
            {
                AppSettings settings = PSGlobals.appSettings;
                int.TryParse(settings.GetValue("@", "SMTPPort"), out int port);
                status("Sending alert e-mail to " + settings.GetValue("@", "EmailTo"));
                using (SmtpClient client = new SmtpClient(settings.GetValue("@", "SMTPServer"), port > 0 ? port : 25))
                using (MailMessage mail = new MailMessage(settings.GetValue("@", "EmailFrom"), settings.GetValue("@", "EmailTo")))
                {
                    mail.Subject = "CM Configure alert from " + Environment.MachineName;
                    mail.Body = message;
                    client.Send(mail);
                }
                status("Alert e-mail sent");
            }
            catch (Exception ex)
            {
                ErrorLogs.LogitOnly(ex.ToString(), "SendEmail");
                status("Alert e-mail failed: " + (ex.InnerException?.Message ?? ex.Message));
            }
        }

        /// <summary>
        /// Returns at once; the message is sent, and reported, from a worker thread.
        /// </summary>
        public void SendEMailASync(string message)
        {
            new Thread(() => Send(message)) { IsBackground = true }.Start();
        }
    }
}
