using Amazon;
using Amazon.CognitoIdentity;
using Amazon.S3;

namespace WelveRa.Backend
{
    /// <summary>
    /// Builds S3 clients for eu-central-1 with Cognito credentials.
    /// </summary>
    public static class S3ClientBuilder
    {
        /// <summary>
        /// Endpoint of an S3-compatible server, addressed path style; null means AWS itself.
        /// </summary>
        public static string ServiceUrl;

        public static IAmazonS3 Build()
        {
            var credentials = new CognitoAWSCredentials(CognitoConsts.COGNITO_CLIENT_USER_POOL_ID, RegionEndpoint.EUCentral1);
            var config = new AmazonS3Config {RegionEndpoint = RegionEndpoint.EUCentral1, ForcePathStyle = true};
            // Setting ServiceURL clears RegionEndpoint in the SDK, so it is set only when given.
            if (ServiceUrl != null)
            {
                config.ServiceURL = ServiceUrl;
            }
            return new AmazonS3Client(credentials, config);
        }
    }
}
