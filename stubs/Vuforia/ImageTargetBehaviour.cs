// Stand-in for Vuforia.ImageTargetBehaviour (Vuforia AR SDK).
namespace Vuforia
{
    public class ImageTargetBehaviour : TrackableBehaviour
    {
    }
}
