// Stand-in for Amazon.S3.Util.AmazonS3Util (AWS SDK for Unity); only the namespace is imported.
namespace Amazon.S3.Util
{
    public static class AmazonS3Util
    {
    }
}
