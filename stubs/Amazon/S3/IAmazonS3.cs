// Stand-in for Amazon.S3.IAmazonS3 (AWS SDK for Unity, callback style).
using Amazon.Runtime;
using Amazon.S3.Model;

namespace Amazon.S3
{
    /// <summary>
    /// Only listing and getting objects are declared here, unlike the SDK's IAmazonS3, which also
    /// has uploads, deletes and many more operations.
    /// </summary>
    public interface IAmazonS3
    {
        void ListObjectsAsync(ListObjectsRequest request, AmazonServiceCallback<ListObjectsRequest, ListObjectsResponse> callback, AsyncOptions options = null);

        void GetObjectAsync(GetObjectRequest request, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options = null);
    }
}
