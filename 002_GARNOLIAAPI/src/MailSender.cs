using System.Net.Mail;


namespace GARNOLIA.API
{
    public class MailSender
    {
        public static void Send(string emailTo, string header, string message)
        {
        }
    }
}
