namespace WelveRa.Services.Mail
{
    /// <summary>
    /// Defines an interface for the body of a mail.
    /// </summary>
    public interface IMailBody
    {
        /// <summary>
        /// Gets a value indicating if the body is in HTML or not.
        /// </summary>
        bool IsHTML { get; }

        /// <summary>
        /// Gets the subject of the mail body.
        /// </summary>
        string Subject { get; }

        /// <summary>
        /// Gets the actual body of the mail.
        /// </summary>
        string Body { get; }

        /// <summary>
        /// Gets a collection of URLs to files to be sent as attachments along with the mail.
        /// </summary>
        string[] Attachments { get; }
    }
}
