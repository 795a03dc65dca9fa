// Stand-in for Amazon.S3.Model.S3Object (AWS SDK for Unity).
namespace Amazon.S3.Model
{
    public class S3Object
    {
        public string Key { get; set; }
    }
}
