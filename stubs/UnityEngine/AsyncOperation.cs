// Stand-in for UnityEngine.AsyncOperation (Unity engine). A coroutine yielding it resumes once isDone is true;
// subclasses (UnityWebRequest.Send(), AssetBundleRequest) and the scene loader complete it with SetDone() (or the protected internal isDone setter).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; }

        internal void SetDone() => isDone = true;
    }
}
