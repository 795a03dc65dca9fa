// Stand-in for Amazon.Runtime.AmazonServiceResult (AWS SDK for Unity): Response is null when Exception is set.
using System;

namespace Amazon.Runtime
{
    public class AmazonServiceResult<TRequest, TResponse>
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception)
        {
            Request = request;
            Response = response;
            Exception = exception;
        }

        public TRequest Request { get; }

        public TResponse Response { get; }

        public Exception Exception { get; }
    }
}
