// Stand-in for Vuforia.TrackerManager (Vuforia AR SDK): only the ObjectTracker is initialised.
namespace Vuforia
{
    public class TrackerManager
    {
        private readonly ObjectTracker _objectTracker = new ObjectTracker();

        public static TrackerManager Instance { get; } = new TrackerManager();

        private TrackerManager()
        {
        }

        public T GetTracker<T>() where T : Tracker => _objectTracker as T;
    }
}
