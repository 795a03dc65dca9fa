// Stand-in for UnityEngine.Networking.DownloadHandler (Unity engine).
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] Data;

        public string text => Data == null ? "" : Encoding.UTF8.GetString(Data);
    }
}
