/*
 * Root XML document, element Bundle, that wraps one object description together with its bundle
 * and download types, version, user language and software. The public constructor fixes the bundle
 * type and an internal CAO flag. Each of the two AddRemoveAll flags is kept as a string, with a
 * bool field mirrored from it.
 */
using System;
using System.Xml.Serialization;
using VelbeRex.Common;

namespace VelbeRex.Core.Domain.SmartDownload
{
    [Serializable()]
    [XmlRoot("Bundle")]
    public class SMBundleV4
    {
        internal BundleType _type;
        internal string _version;
        internal DownloadType _downloadType;
        /// <summary>
        /// _isBundleCao is set by the constructor; as an internal field with no public property, it
        /// is not part of the XML.
        /// </summary>
        internal bool _isBundleCao;
        private SMBimObjectV4 _bimObject;
        private string _languageCode;
        internal SMSoftware _software;

        internal bool _addRemoveAllParameters;
        internal bool _addRemoveAllVariants;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">the bundle type</param>
        public SMBundleV4(BundleType type, bool isBundleCao = false)
        {
            this._type = type;
            this._isBundleCao = isBundleCao;
        }

        /// <summary>
        /// The parameterless constructor is private, so code outside the class must use the public
        /// one and supply a BundleType.
        /// </summary>
        private SMBundleV4()
        {
        }

        /// <summary>
        /// For future use when there may be more than one bundle type
        /// </summary>
        [XmlElement("BundleType")]
        public BundleType BundleType
        {
            get { return this._type; }
            set { this._type = value; }
        }

        [XmlElement("DownloadType")]
        public DownloadType DownloadType
        {
            get { return this._downloadType; }
            set { this._downloadType = value; }
        }

        [XmlElement("Version")]
        public string Version
        {
            get { return this._version; }
            set { this._version = value; }
        }

        [XmlElement("BimObject")]
        public SMBimObjectV4 BimObject
        {
            get { return this._bimObject; }
            set { this._bimObject = value; }
        }

        [XmlElement("UserLanguage")]
        public string UserLanguage
        {
            get { return this._languageCode; }
            set { this._languageCode = value; }
        }

        [XmlElement("Software")]
        public SMSoftware Software
        {
            get { return this._software; }
            set { this._software = value; }
        }

        [XmlElement("AddRemoveAllParameters")]
        private string AddRemoveAllParametersString { get; set; }

        public bool AddRemoveAllParameters
        {
            get
            {
                // The getter re-reads the string each time. TryParse sets the field to false when
                // the string is null or not a bool, so a direct write to the internal field is
                // overwritten here. Example: after the setter stores "True", TryParse yields true.
                bool.TryParse(AddRemoveAllParametersString, out _addRemoveAllParameters);
                return _addRemoveAllParameters;
            }
            set
            {
                _addRemoveAllParameters = value;
                // Storing the text form keeps the string and the field in step; bool.ToString
                // gives "True" or "False", which TryParse reads back.
                AddRemoveAllParametersString = value.ToString();
            }
        }

        [XmlElement("AddRemoveAllVariants")]
        private string AddRemoveAllVariantsString { get; set; }

        public bool AddRemoveAllVariants
        {
            get
            {
                // Same string-first rule as AddRemoveAllParameters: an unset string reads as
                // false.
                bool.TryParse(AddRemoveAllVariantsString, out _addRemoveAllVariants);
                return _addRemoveAllVariants;
            }
            set
            {
                _addRemoveAllVariants = value;
                AddRemoveAllVariantsString = value.ToString();
            }
        }
    }
}
