// Stand-in for Amazon.S3.Model.GetObjectRequest (AWS SDK for Unity).
namespace Amazon.S3.Model
{
    public class GetObjectRequest
    {
        public string BucketName { get; set; }

        public string Key { get; set; }
    }
}
