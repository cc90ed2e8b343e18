/*
 * A file, through SmBaseFile, tagged with a document type, language code and display name.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmDocument : SmBaseFile
    {
        public string DocumentType { get; set; }
        public string LanguageCode { get; set; }
        public string DisplayName { get; set; }
    }
}
