// Stand-in for UnityEngine.Application and UnityEngine.RuntimePlatform (Unity engine); values come from Host.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor => Host.IsEditor;

        public static RuntimePlatform platform => Host.Platform;

        public static string streamingAssetsPath => Host.StreamingAssetsPath;

        public static string persistentDataPath => Host.PersistentDataPath;

        public static string version => Host.Version;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }
}
