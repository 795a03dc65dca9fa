// Stand-in for UnityEngine.Time (Unity engine): simulated time advanced by Host frames.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Host.FrameTime;
    }
}
