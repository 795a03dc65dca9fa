// Stand-in for Vuforia.ObjectTracker (Vuforia AR SDK).
namespace Vuforia
{
    /// <summary>
    /// Start always returns true here, unlike Vuforia, which reports failure.
    /// </summary>
    public sealed class ObjectTracker : Tracker
    {
        internal ObjectTracker()
        {
        }

        public TargetFinder TargetFinder { get; } = new TargetFinder();

        public override bool IsActive => VuforiaHost.TrackerActive;

        public override bool Start() => VuforiaHost.TrackerActive = true;

        public override void Stop() => VuforiaHost.TrackerActive = false;
    }
}
