// Stand-in for Vuforia.VuforiaRuntimeUtilities (Vuforia AR SDK): in the editor the simulated camera counts as a webcam.
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaRuntimeUtilities
    {
        public static bool IsVuforiaEnabled() => true;

        public static bool IsWebCamUsed() => Application.isEditor;
    }
}
