/*
 * Holds three CAD-related strings, the parameter type, mapping type and old mapping type, each
 * written as an XML element named after its property.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    using System.Xml.Serialization;

    [System.Serializable]
    public class SMPlatformSpecificCAOData : SMBaseClass
    {
        #region Fields

        /// <summary>
        /// No defaults are set. A null value leaves its element out, and when reading, an absent
        /// element keeps its field null.
        /// </summary>
        private string _cadMappingType;
        private string _cadOldMappingType;
        private string _cadParameterType;

        #endregion

        #region Properties

        [XmlElement(@"CAD_ParameterType")]
        public string CAD_ParameterType
        {
            get => this._cadParameterType;
            set => this._cadParameterType = value;
        }

        [XmlElement(@"CAD_MappingType")]
        public string CAD_MappingType { get => this._cadMappingType; set => this._cadMappingType = value; }

        [XmlElement(@"CAD_OldMappingType")]
        public string CAD_OldMappingType
        {
            get => this._cadOldMappingType;
            set => this._cadOldMappingType = value;
        }

        #endregion
    }
}
