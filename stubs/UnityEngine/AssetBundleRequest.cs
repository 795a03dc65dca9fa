// Stand-in for UnityEngine.AssetBundleRequest (Unity engine): done in a later frame.
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
            Host.Post(SetDone);
        }

        public Object asset { get; }
    }
}
