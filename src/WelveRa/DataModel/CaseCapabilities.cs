/*
 * Flags, read with a case manifest, telling which view modes a case supports.
 */
using System;

namespace WelveRa.DataModel
{
    [Serializable]
    public class CaseCapabilities
    {
        public bool IsARCapable;
        public bool IsVRCapable;
        public bool Is360Capable;
        public bool IsGeopositionalCapable;
    }
}
