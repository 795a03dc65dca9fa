// Stand-in for Amazon.S3.AmazonS3Exception (AWS SDK for Unity).
using System;

namespace Amazon.S3
{
    public class AmazonS3Exception : Exception
    {
        public AmazonS3Exception(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
