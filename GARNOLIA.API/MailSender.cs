/*
 * Sends a plain email with the SMTP settings from the application configuration. An empty
 * recipient is ignored, and send failures are logged rather than thrown.
 */
using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;


namespace GARNOLIA.API
{
    public class MailSender
    {
        /// <summary>
        /// Отправляет письмо через SmtpClient с настройками mailSettings из Web.config.
        /// </summary>
        public static void Send(string emailTo, string header, string message)
        {
            if (string.IsNullOrEmpty(emailTo))
            {
                return;
            }
            try
            {
                using (var client = new SmtpClient())
                using (var mail = new MailMessage())
                {
                    // Mono's SmtpClient does not read the delivery method from mailSettings itself.
                    var settings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                    // Only a pickup-directory delivery method is copied, together with its folder;
                    // for any other method the client keeps the values it set up itself.
                    if (settings != null && settings.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        client.DeliveryMethod = settings.DeliveryMethod;
                        client.PickupDirectoryLocation = settings.SpecifiedPickupDirectory.PickupDirectoryLocation;
                    }
                    // MailAddressCollection.Add parses the address, so an invalid recipient throws
                    // here and ends up in the log.
                    mail.To.Add(emailTo);
                    mail.Subject = header;
                    mail.Body = message;
                    client.Send(mail);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(string.Format("Mail to '{0}' not sent.", emailTo), ex);
            }
        }
    }
}
