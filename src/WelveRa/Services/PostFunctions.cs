namespace WelveRa.Services
{
    /// <summary>
    /// Names of the functions posted to the backend.
    /// </summary>
    public static class PostFunctions
    {
        public const string GetToken = "gettoken";
        public const string GetCategories = "getcategories";
        public const string GetCases = "getcases";
        /// <summary>
        /// The member name and the posted string differ; only the string is sent.
        /// </summary>
        public const string GetCaseAccess = "checkcaseaccess";
    }
}
