// Stand-in for Vuforia.IViewerParameters (Vuforia AR SDK).
namespace Vuforia
{
    public interface IViewerParameters
    {
        string GetName();
    }
}
