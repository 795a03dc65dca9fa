/*
 * Loads image files through AsyncRequest and returns the Texture2D that WWW decodes from each one.
 */
using System;
using UnityEngine;

namespace WelveRa.Services.Data.Async
{
    internal sealed class AsyncTexture2DRequest : AsyncRequest<Texture2D>
    {
        public AsyncTexture2DRequest(Action<float> onProgress) : base(onProgress)
        {
        }

        protected override Texture2D ConvertFromWww(UnityEngine.WWW localFile)
        {
            return localFile.texture;
        }
    }
}
