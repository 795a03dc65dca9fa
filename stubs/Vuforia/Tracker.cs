// Stand-in for Vuforia.Tracker (Vuforia AR SDK).
namespace Vuforia
{
    public abstract class Tracker
    {
        public abstract bool IsActive { get; }

        public abstract bool Start();

        public abstract void Stop();
    }
}
