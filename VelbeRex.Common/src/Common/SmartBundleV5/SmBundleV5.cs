/*
 * Top-level version 5 bundle wrapping one BIM object, with its bundle and download types, user
 * language and software.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmBundleV5 : SmBaseClass
    {
        /// <summary>
        /// This is the only constructor, so BundleType must be given at creation, and serializers
        /// that require a parameterless constructor cannot build this type.
        /// </summary>
        public SmBundleV5(BundleType type)
        {
            BundleType = type;
        }

        public int Version { get; set; } = 5; // class serialization version for backward compatibility
        public BundleType BundleType { get; set; }
        public DownloadType DownloadType { get; set; }
        public SmBimObjectV5 BimObject { get; set; }
        public string UserLanguage { get; set; }
        public SmSoftware Software { get; set; }
    }
}
