using System;
using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// The visibility flags are kept as strings, so that "not given" stays distinct from false.
    /// </summary>
    [Serializable()]
    public class SMVariantValueV4 : SMBaseClass
    {
        private SMVariantValueData _propertiesData;

        private string _type;
        private bool _isReadOnly;
        private bool _isDeterminedByFormula;
        private string _isPublicVisible;
        private string _isEditorVisible;
        private string _isTranslatable;
        private string _isSmartDownloadAvailable;

        /// <summary>
        /// The variant value type
        /// </summary>
        [XmlAttribute("Type")]
        public string Type { get { return _type; } set { _type = value; } }

        /// <summary>
        /// Is the value ReadOnly
        /// </summary>
        [XmlAttribute("IsReadOnly")]
        public bool IsReadOnly { get { return _isReadOnly; } set { _isReadOnly = value; } }

        /// <summary>
        /// Is the value determined by formula
        /// </summary>
        [XmlAttribute("IsDeterminedByFormula")]
        public bool IsDeterminedByFormula { get { return _isDeterminedByFormula; } set { _isDeterminedByFormula = value; } }

        /// <summary>
        /// Is the value visible in the public pages
        /// </summary>
        [XmlIgnore()]
        public bool? IsPublicVisibleAsBool => string.IsNullOrEmpty(_isPublicVisible) ? (bool?)null : bool.Parse(_isPublicVisible);

        /// <summary>
        /// The raw attribute text. IsPublicVisibleAsBool parses it: null or empty gives null,
        /// "true" or "false" gives a bool, and any other text makes that read throw
        /// FormatException.
        /// </summary>
        [XmlAttribute("IsPublicVisible")]
        public string IsPublicVisible { get { return _isPublicVisible; } set { _isPublicVisible = value; } }

        /// <summary>
        /// Is the value visible in the editor
        /// </summary>
        [XmlIgnore()]
        public bool? IsEditorVisibleAsBool => string.IsNullOrEmpty(_isEditorVisible) ? (bool?)null : bool.Parse(_isEditorVisible);

        /// <summary>
        /// Same parsing rule as IsPublicVisible: empty gives null, and text other than a boolean
        /// throws on the bool read.
        /// </summary>
        [XmlAttribute("IsEditorVisible")]
        public string IsEditorVisible { get { return _isEditorVisible; } set { _isEditorVisible = value; } }

        /// <summary>
        /// Is the value translatable
        /// </summary>
        [XmlIgnore()]
        public bool? IsTranslatableAsBool => string.IsNullOrEmpty(_isTranslatable) ? (bool?)null : bool.Parse(_isTranslatable);

        /// <summary>
        /// Same parsing rule: empty gives null, and text other than a boolean throws on the bool
        /// read.
        /// </summary>
        [XmlAttribute("IsTranslatable")]
        public string IsTranslatable { get { return _isTranslatable; } set { _isTranslatable = value; } }

        /// <summary>
        /// Is the value available for SmartDownload?
        /// </summary>
        [XmlIgnore()]
        public bool? IsSmartDownloadAvailableAsBool => string.IsNullOrEmpty(_isSmartDownloadAvailable) ? (bool?)null : bool.Parse(_isSmartDownloadAvailable);

        /// <summary>
        /// Same parsing rule: empty gives null, and text other than a boolean throws on the bool
        /// read.
        /// </summary>
        [XmlAttribute("IsSmartDownloadAvailable")]
        public string IsSmartDownloadAvailable { get { return _isSmartDownloadAvailable; } set { _isSmartDownloadAvailable = value; } }

        /// <summary>
        /// Variant value data
        /// </summary>
        [XmlElement("PropertyData")]
        public SMVariantValueData PropertiesData
        {
            get { return _propertiesData; }
            set { _propertiesData = value; }
        }
    }
}
