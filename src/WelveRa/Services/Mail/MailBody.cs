/*
 * Holds the subject, the body, whether the body is HTML, and the attachment file paths of one
 * mail.
 */
namespace WelveRa.Services.Mail
{
    /// <summary>
    /// Subject, body and attachment paths of one mail.
    /// </summary>
    public sealed class MailBody : IMailBody
    {
        /// <summary>
        /// Because of params, callers may leave out attachments and get an empty array, which the
        /// sender then iterates without adding any.
        /// </summary>
        public MailBody(string subject, string body, bool isHtml, params string[] attachments)
        {
            Subject = subject;
            Body = body;
            IsHTML = isHtml;
            Attachments = attachments;
        }

        public bool IsHTML { get; }

        public string Subject { get; }

        public string Body { get; }

        public string[] Attachments { get; }
    }
}
