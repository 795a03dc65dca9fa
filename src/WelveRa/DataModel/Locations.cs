using UnityEngine;

namespace WelveRa.DataModel
{
    /// <summary>
    /// The folder layout shared by S3, the disk cache and StreamingAssets/Embedded. Every directory
    /// ends in a slash, so file names can be appended directly.
    /// </summary>
    public static class Locations
    {
        public const string CategoriesDirectory = "Categories/";
        public const string CasesDirectory = "Cases/";
        public const string CaseElementsDirectory = "CaseElements/";
        public const string EquirectangularImageDirectory = "EquirectangularImages/";
        public const string MailDirectory = "Mail/";

        public static string GetCacheDirectory()
        {
            return Application.persistentDataPath + "/Cache/";
        }

        public static string GetPlatformDependentModelFileName()
        {
            return "Model_" + GetPlatformName();
        }

        public static string GetPlatformDependentGeoModelFileName()
        {
            return "GeoModel_" + GetPlatformName();
        }

        private static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                default:
                    return "Standalone";
            }
        }
    }
}
