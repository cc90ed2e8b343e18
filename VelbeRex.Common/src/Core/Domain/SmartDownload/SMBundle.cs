/*
 * The root of a download bundle, serialized as a Bundle XML document that wraps one BIM object
 * with the download type, version, user language, software and an optional property list. The
 * bundle type and the CAO flag are set only through the constructor. Having no public members,
 * they are neither written to nor read from the XML.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [System.Serializable]
    [XmlRoot(@"Bundle")]
    public class SMBundle
    {
        #region Fields

        // ReSharper disable once InconsistentNaming
        internal BundleType _type;
        internal string _version;
        internal DownloadType _downloadType;
        internal bool _isBundleCao;
        internal SMSoftware _software;
        /// <summary>
        /// Not created on read: a null list stays null, and ShouldSerializeProperties then drops
        /// the Properties element entirely.
        /// </summary>
        internal List<SMVariantValue> _properties;
        private SMBimObject _bimObject;
        private string _languageCode;

        #endregion

        #region Properties

        [XmlElement(@"DownloadType")]
        public DownloadType DownloadType
        {
            get => this._downloadType;
            set => this._downloadType = value;
        }

        [XmlElement(@"Version")]
        public string Version
        {
            get => this._version;
            set => this._version = value;
        }

        [XmlElement(@"BimObject")]
        public SMBimObject BimObject
        {
            get => this._bimObject;
            set => this._bimObject = value;
        }

        [XmlArray(@"Properties")]
        [XmlArrayItem(@"Property")]
        public List<SMVariantValue> Properties { get => this._properties; set => this._properties = value; }
        /// <summary>
        /// XmlSerializer finds this method through its ShouldSerialize naming pattern. An empty but
        /// non-null list still writes an empty Properties element.
        /// </summary>
        public bool ShouldSerializeProperties()
        {
            return this._properties != null;
        }

        [XmlElement(@"UserLanguage")]
        public string UserLanguage { get => this._languageCode; set => this._languageCode = value; }

        [XmlElement(@"Software")]
        public SMSoftware Software
        {
            get => this._software;
            set => this._software = value;
        }

        #endregion

        #region Constructor

        public SMBundle(BundleType type, bool isBundleCao = false)
        {
            this._type = type;
            this._isBundleCao = isBundleCao;
        }

        /// <summary>
        /// Private, so other code must supply a BundleType. An instance built here keeps _type at
        /// the enum default and _isBundleCao false.
        /// </summary>
        private SMBundle() { }

        #endregion
    }
}
