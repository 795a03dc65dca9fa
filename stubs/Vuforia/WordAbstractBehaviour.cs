// Stand-in for Vuforia.WordAbstractBehaviour (Vuforia 6 base of the project's WordBehaviour).
namespace Vuforia
{
    public abstract class WordAbstractBehaviour : TrackableBehaviour
    {
    }
}
