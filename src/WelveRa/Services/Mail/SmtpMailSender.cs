using System.Net.Mail;
using System.Threading.Tasks;

namespace WelveRa.Services.Mail
{
    /// <summary>
    /// Sends mails over SMTP with the settings of an ISmtpProfile.
    /// </summary>
    public sealed class SmtpMailSender
    {
        private readonly ISmtpProfile _profile;
        private readonly string _senderAddress;

        public SmtpMailSender(ISmtpProfile profile, string senderAddress)
        {
            _profile = profile;
            _senderAddress = senderAddress;
        }

        /// <summary>
        /// Sends the mail in the background; attachments are local file paths.
        /// </summary>
        public async Task SendAsync(string recipient, IMailBody mailBody)
        {
            using (var message = new MailMessage(_senderAddress, recipient, mailBody.Subject, mailBody.Body))
            using (var client = new SmtpClient(_profile.Host, _profile.Port))
            {
                message.IsBodyHtml = mailBody.IsHTML;
                foreach (string attachment in mailBody.Attachments)
                {
                    message.Attachments.Add(new Attachment(attachment));
                }

                client.EnableSsl = _profile.EnableSsl;
                await client.SendMailAsync(message);
            }
        }
    }
}
