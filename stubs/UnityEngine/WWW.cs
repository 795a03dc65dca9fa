// Stand-in for UnityEngine.WWW (Unity engine): file:// URLs only, done in a later frame.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private const string FilePrefix = "file://";

        private bool _isDone;

        /// <summary>
        /// Reads only local files, unlike Unity, which also fetches http URLs.
        /// </summary>
        public WWW(string url)
        {
            var path = url.StartsWith(FilePrefix, StringComparison.Ordinal) ? url.Substring(FilePrefix.Length) : url;
            if (!File.Exists(path))
            {
                path = Uri.UnescapeDataString(path);
            }

            try
            {
                bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                bytes = new byte[0];
                error = "Cannot read file " + path + ": " + e.Message;
            }

            Host.Post(() => _isDone = true);
        }

        public override bool keepWaiting => !_isDone;

        // The stand-in holds no native request to release.
        public void Dispose()
        {
        }

        public string error { get; }

        public byte[] bytes { get; }

        public Texture2D texture
        {
            get
            {
                var result = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                result.LoadImage(bytes);
                return result;
            }
        }
    }
}
