/*
 * Prompts for an e-mail address and sends the case's AR marker link to it. ShowMarkerPromptFor
 * stores the manifest and resets the prompt. OnSendClicked fetches the backend mail template, then
 * the marker URL for the manifest's Path, and builds an HTML body from them. A coroutine then
 * polls the SMTP send task each frame and writes the outcome to the status text.
 */
using System.Collections;
using System.Threading.Tasks;
using WelveRa.Backend;
using WelveRa.DataModel;
using WelveRa.Services.Mail;
using UnityEngine;
using UnityEngine.UI;

namespace WelveRa.UI.ExplorationView
{
    /// <summary>
    /// Asks for an e-mail address and mails it the AR marker of a case: the backend mail template
    /// with the case's marker URL in place of the placeholder, sent over SMTP.
    /// </summary>
    internal sealed class MarkerEmailPrompt : MenuElement
    {
        /// <summary>
        /// Every occurrence in the template is replaced with the marker URL.
        /// </summary>
        private const string MARKER_URL_PLACEHOLDER = "{{MarkerUrl}}";

        [SerializeField] private InputField _addressField;
        [SerializeField] private Button _sendButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Text _statusText;
        [SerializeField] private SmtpProfile _smtpProfile;

        /// <summary>
        /// Set by ShowMarkerPromptFor, which must be called before sending.
        /// </summary>
        private CaseManifest _manifest;

        private void Awake()
        {
            _sendButton.onClick.AddListener(OnSendClicked);
            _closeButton.onClick.AddListener(Hide);
        }

        public void ShowMarkerPromptFor(CaseManifest manifest)
        {
            _manifest = manifest;
            Show();
            _statusText.text = string.Empty;
            _sendButton.interactable = true;
        }

        private void OnSendClicked()
        {
            // Trimming drops spaces picked up when typing or pasting the address.
            string address = _addressField.text.Trim();

            // The button stays disabled until Send has finished, so a second click cannot start a
            // parallel send.
            _sendButton.interactable = false;
            _statusText.text = "Sending...";

            string subject = "AR marker for " + _manifest.Name;
            IMailDataService mailDataService = new BackendDataLoader();
            // Requests are nested: the marker URL is requested only once the template has arrived.
            mailDataService.GetMailHtmlTemplate(template =>
                mailDataService.GetCaseMarkerUrl(_manifest.Path, markerUrl =>
                {
                    // Without a template, the mail body is the bare marker URL.
                    string body = string.IsNullOrEmpty(template)
                        ? markerUrl
                        : template.Replace(MARKER_URL_PLACEHOLDER, markerUrl);
                    StartCoroutine(Send(address, new MailBody(subject, body, true)));
                }));
        }

        private IEnumerator Send(string address, IMailBody mailBody)
        {
            Task sending = new SmtpMailSender(_smtpProfile, _smtpProfile.SenderAddress).SendAsync(address, mailBody);
            // Polling each frame keeps the status and button updates on Unity's main thread.
            while (!sending.IsCompleted)
            {
                yield return null;
            }

            // GetBaseException unwraps the AggregateException of the failed task, so the SMTP
            // error text is shown.
            _statusText.text = sending.IsFaulted
                ? "Sending failed: " + sending.Exception.GetBaseException().Message
                : "Marker sent to " + address + ".";
            _sendButton.interactable = true;
        }
    }
}
