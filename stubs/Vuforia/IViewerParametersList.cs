// Stand-in for Vuforia.IViewerParametersList (Vuforia AR SDK).
using System.Collections.Generic;

namespace Vuforia
{
    public interface IViewerParametersList
    {
        IEnumerable<IViewerParameters> GetAllViewers();
    }
}
