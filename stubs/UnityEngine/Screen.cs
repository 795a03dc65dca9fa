// Stand-in for UnityEngine.Screen, ScreenOrientation and QualitySettings (Unity engine); sizes come from Host.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => Host.ScreenWidth;

        public static int height => Host.ScreenHeight;

        public static float dpi => Host.ScreenDpi;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        AutoRotation = 5
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
