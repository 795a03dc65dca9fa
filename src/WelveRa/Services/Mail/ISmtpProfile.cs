namespace WelveRa.Services.Mail
{
    /// <summary>
    /// Defines an interface for an SMTP provider profile.
    /// </summary>
    public interface ISmtpProfile
    {
        /// <summary>
        /// Gets the host name of the smtp server.
        /// </summary>
        string Host { get; }

        /// <summary>
        /// Gets the SMTP server port.
        /// </summary>
        int Port { get; }

        /// <summary>
        /// Gets a value indicating if Server Secure Layer is enabled or not.
        /// </summary>
        bool EnableSsl { get; }
    }
}
