// Stand-in for Amazon.S3.AmazonS3Config (AWS SDK for Unity); ServiceURL null means AWS for RegionEndpoint.
namespace Amazon.S3
{
    public class AmazonS3Config
    {
        public RegionEndpoint RegionEndpoint { get; set; }

        public string ServiceURL { get; set; }

        public bool ForcePathStyle { get; set; }
    }
}
