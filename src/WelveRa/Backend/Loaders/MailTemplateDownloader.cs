/*
 * Fetches the HTML mail template from the mail folder in the bucket and returns its text through a
 * callback. GetMailHtmlTemplate stores the callback and starts the load through DownloadUtil.
 * FileLoadedCallback reads the whole stream as a string or, if nothing came back, passes an empty
 * string.
 */
using System.IO;
using Amazon.S3;
using Amazon.S3.Model;
using WelveRa.DataModel;
using UnityEngine;

namespace WelveRa.Backend.Loaders
{
    public sealed class MailTemplateDownloader
    {
        private readonly IAmazonS3 _amazonS3;
        private readonly string _bucketName;
        
        private System.Action<string> _onHtmlTemplateReady;

        public MailTemplateDownloader(string bucketName)
        {
            _amazonS3 = S3ClientBuilder.Build();
            _bucketName = bucketName;
        }

        public void GetMailHtmlTemplate(System.Action<string> onHtmlTemplateReady)
        {
            _onHtmlTemplateReady = onHtmlTemplateReady;
            
            var relativePath = Locations.MailDirectory + "Template.html";
            // Path.GetExtension returns the part from the last dot onward, which is ".html" here.
            var fileExtension = Path.GetExtension(relativePath);
            
            DownloadUtil.LoadFile(_amazonS3, _bucketName, relativePath, fileExtension, FileLoadedCallback);
        }

        private void FileLoadedCallback(GetObjectResponse getObjectResponse)
        {
            if (getObjectResponse == null || getObjectResponse.ResponseStream == null)
            {
                Debug.LogWarning(GetType().Name + " found no mail html template file on backend");
                // Callers get string.Empty rather than null, so a missing template must be
                // detected by its length.
                _onHtmlTemplateReady(string.Empty);
                return;
            }

            string htmlTemplate;
            // Disposing the reader also disposes the response stream it wraps.
            using (StreamReader reader = new StreamReader(getObjectResponse.ResponseStream)) 
                htmlTemplate = reader.ReadToEnd();
            
            _onHtmlTemplateReady(htmlTemplate);
        }
    }
}
