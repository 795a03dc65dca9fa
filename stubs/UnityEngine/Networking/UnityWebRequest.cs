// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine), over HttpClient.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly string _url;
        private readonly WWWForm _form;

        private UnityWebRequest(string url, WWWForm form)
        {
            _url = url;
            _form = form;
        }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public bool isError { get; private set; }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, formData);
        }

        /// <summary>
        /// Each call starts another request in this stub, whereas Unity throws
        /// InvalidOperationException when a request is sent twice.
        /// </summary>
        public AsyncOperation Send()
        {
            var operation = new AsyncOperation();
            Task.Run(async () =>
            {
                byte[] body = null;
                var failed = false;
                try
                {
                    using (var response = await Client.PostAsync(_url, new FormUrlEncodedContent(_form.Fields)))
                    {
                        body = await response.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (Exception)
                {
                    failed = true;
                }

                Host.Post(() =>
                {
                    isError = failed;
                    downloadHandler.Data = body;
                    operation.SetDone();
                });
            });
            return operation;
        }
    }
}
