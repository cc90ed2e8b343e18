using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// The software (CAD program) an object, a model or a bundle was made with.
    /// </summary>
    [System.Serializable]
    public class SMSoftware : SMBaseClass
    {
        #region Properties

        [XmlElement(@"Name")]
        public string Name { get; set; }

        [XmlElement(@"Version")]
        public string Version { get; set; }

        #endregion
    }
}
