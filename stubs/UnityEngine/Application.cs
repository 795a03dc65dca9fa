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
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11
    }
}
