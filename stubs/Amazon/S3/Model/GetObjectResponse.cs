// Stand-in for Amazon.S3.Model.GetObjectResponse (AWS SDK for Unity).
using System.IO;

namespace Amazon.S3.Model
{
    public class GetObjectResponse
    {
        public string Key { get; set; }

        public Stream ResponseStream { get; set; }
    }
}
