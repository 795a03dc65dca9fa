// Stand-in for Vuforia.DeviceTracker (Vuforia AR SDK); never initialised here.
namespace Vuforia
{
    public abstract class DeviceTracker : Tracker
    {
    }
}
