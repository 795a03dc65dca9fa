/*
 * Holds the fields of one case manifest. Its LastModified text decides which of two copies of the
 * same manifest is newer.
 */
using System;
using System.Globalization;
using BelvoTo.Creator;

namespace WelveRa.DataModel
{
    /// <summary>
    /// The Manifest.json of one case folder, e.g. Path "Categories/Water/Cases/Harbour/".
    /// </summary>
    [Serializable]
    public class CaseManifest
    {
        public string Name;
        public string Path;
        public string Category;
        public string Description;
        public string LastModified;
        public CaseCapabilities Capabilities = new CaseCapabilities();
        public float Scale = 1f;
        public Range ZoomRange = new Range();
        public Context Context;
        public Layer[] Layers;
        public bool HasAccess;
        public bool HasPublicAccess;

        /// <summary>
        /// A null other counts as older, so any manifest is newer than none; equal times give
        /// false.
        /// </summary>
        public bool IsNewerThan(CaseManifest other)
        {
            return other == null || ParseTime(LastModified) > ParseTime(other.LastModified);
        }

        internal static DateTime ParseTime(string time)
        {
            DateTime result;
            // A null or unparsable time leaves result at DateTime.MinValue, so it loses every
            // comparison. A time without a zone is taken as UTC, and a time with an offset is
            // converted to UTC.
            DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result);
            return result;
        }
    }
}
