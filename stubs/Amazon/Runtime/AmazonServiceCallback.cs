// Stand-in for Amazon.Runtime.AmazonServiceCallback (AWS SDK for Unity).
namespace Amazon.Runtime
{
    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);
}
