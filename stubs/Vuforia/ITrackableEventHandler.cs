// Stand-in for Vuforia.ITrackableEventHandler (Vuforia AR SDK).
namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }
}
