/*
 * Decodes each loaded file as UTF-8 and parses it into T with JsonUtility. A parse exception is
 * caught and logged by the base routine, and that file is left out.
 */
using System;

namespace WelveRa.Services.Data.Async
{
    internal sealed class AsyncJsonRequest<T> : AsyncRequest<T>
    {
        public AsyncJsonRequest(Action<float> onProgress) : base(onProgress)
        {
        }

        protected override T ConvertFromWww(UnityEngine.WWW localFile)
        {
            var fileContents = System.Text.Encoding.UTF8.GetString(localFile.bytes);
            return UnityEngine.JsonUtility.FromJson<T>(fileContents);
        }
    }
}
