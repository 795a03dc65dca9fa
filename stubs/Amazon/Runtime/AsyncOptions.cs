// Stand-in for Amazon.Runtime.AsyncOptions (AWS SDK for Unity); callbacks always run on the main loop.
namespace Amazon.Runtime
{
    public class AsyncOptions
    {
        public bool ExecuteCallbackOnMainThread { get; set; } = true;
    }
}
