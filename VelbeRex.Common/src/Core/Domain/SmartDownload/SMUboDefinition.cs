/*
 * Wraps one untyped string, written as the UboUntypedData element, for the UboDefinition members
 * of SMBimObject and SMModel.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    using System.Xml.Serialization;

    [System.Serializable]
    public class SMUboDefinition : SMBaseClass
    {
        #region Properties

        [XmlElement(@"UboUntypedData")]
        public string Data { get; set; }

        #endregion
    }
}
