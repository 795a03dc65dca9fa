/*
 * A loader built on AsyncRequest that returns each loaded file's raw bytes unchanged.
 */
using System;

namespace WelveRa.Services.Data.Async
{
    internal sealed class AsyncFileRequest : AsyncRequest<byte[]>
    {
        public AsyncFileRequest(Action<float> onProgress) : base(onProgress)
        {
        }

        protected override byte[] ConvertFromWww(UnityEngine.WWW localFile)
        {
            return localFile.bytes;
        }
    }
}
