using System;

namespace WelveRa.Backend
{
    /// <summary>
    /// Defines a service providing data used for composing mails.
    /// </summary>
    public interface IMailDataService
    {
        /// <summary>
        /// Retrieves the HTML template of the mail.
        /// </summary>
        /// <param name="onHtmlTemplateReady">Callback invoked with the HTML template.</param>
        void GetMailHtmlTemplate(Action<string> onHtmlTemplateReady);

        /// <summary>
        /// Retrieves the URL of the marker image of a case.
        /// </summary>
        /// <param name="casePath">Path of the case.</param>
        /// <param name="onCaseMarkerUrlReady">Callback invoked with the marker URL.</param>
        void GetCaseMarkerUrl(string casePath, Action<string> onCaseMarkerUrlReady);
    }
}
