/*
 * Keeps two S3 bucket names as constants, one for test and one for live.
 */
namespace WelveRa.Backend
{
    public static class S3Consts
    {
        public const string BUCKET_NAME_TEST = "dravazaapptest";
        public const string BUCKET_NAME_LIVE = "dravazaapplive";
    }
}
