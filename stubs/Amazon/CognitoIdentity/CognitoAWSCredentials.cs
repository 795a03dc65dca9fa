// Stand-in for Amazon.CognitoIdentity.CognitoAWSCredentials (AWS SDK for Unity); requests stay anonymous.
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
        }
    }
}
