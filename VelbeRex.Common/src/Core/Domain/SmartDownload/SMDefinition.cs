using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// The name of the object in one language.
    /// </summary>
    [System.Serializable]
    public class SMDefinition : SMBaseClass
    {
        #region Properties

        [XmlElement(@"Name")]
        public string Name { get; set; }

        [XmlElement(@"LanguageCode")]
        public string LanguageCode { get; set; }

        #endregion
    }
}
