using System;
using System.Collections.Generic;

namespace WelveRa.DataModel
{
    /// <summary>
    /// The Manifest.json of one category folder. Path is relative with a trailing slash, e.g.
    /// "Categories/Water/", and LastModified is an ISO-8601 UTC time.
    /// </summary>
    [Serializable]
    public class CategoryManifest
    {
        public string Name;
        public string Path;
        public string LastModified;
        public bool IsEmpty;
        public bool HasAccess;
        public List<CaseManifest> Cases;

        public bool IsNewerThan(CategoryManifest other)
        {
            return other == null || CaseManifest.ParseTime(LastModified) > CaseManifest.ParseTime(other.LastModified);
        }
    }
}
