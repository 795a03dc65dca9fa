// Stand-in for Amazon.S3.Model.ListObjectsRequest (AWS SDK for Unity).
namespace Amazon.S3.Model
{
    public class ListObjectsRequest
    {
        public string BucketName { get; set; }

        public string Prefix { get; set; }

        public string Delimiter { get; set; }
    }
}
