/*
 * Holds a property's code plus its old CAD mapping key and private data; these are the Property
 * items of SMBimObject.RemovedProperties.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    using System.Xml.Serialization;

    [System.Serializable]
    public class SMProperty : SMBaseClass
    {
        #region Fields

        private string _cadOldMappingKey;
        private string _cadOldPrivateData;
        /// <summary>
        /// PropertyCode is the only member without the CAD prefix. All three are free strings with
        /// no format checks.
        /// </summary>
        private string _propertyCode;

        #endregion

        #region Properties

        [XmlElement(@"CAD_OldMappingKey")]
        public string CAD_OldMappingKey { get => this._cadOldMappingKey; set => this._cadOldMappingKey = value; }

        [XmlElement(@"CAD_OldPrivateData")]
        public string CAD_OldPrivateData { get => this._cadOldPrivateData; set => this._cadOldPrivateData = value; }

        [XmlElement(@"PropertyCode")]
        public string PropertyCode { get => this._propertyCode; set => this._propertyCode = value; }

        #endregion
    }
}
