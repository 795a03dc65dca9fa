// Stand-in for Amazon.S3.Model.ListObjectsResponse (AWS SDK for Unity).
using System.Collections.Generic;

namespace Amazon.S3.Model
{
    public class ListObjectsResponse
    {
        public List<S3Object> S3Objects { get; } = new List<S3Object>();

        public List<string> CommonPrefixes { get; } = new List<string>();
    }
}
