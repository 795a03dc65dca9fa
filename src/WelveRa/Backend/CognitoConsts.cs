/*
 * Exposes one compile-time string constant so that every caller shares a single value.
 */
namespace WelveRa.Backend
{
    public static class CognitoConsts
    {
        public const string COGNITO_CLIENT_USER_POOL_ID = "eu-central-1:00000000-0000-0000-0000-000000000000";
    }
}
