using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// A picture of the object, its Content in base64.
    /// </summary>
    [System.Serializable]
    public class SMPhoto : SMBaseClass
    {
        #region Properties

        [XmlElement(@"Name")]
        public string Name { get; set; }

        [XmlElement(@"Content")]
        public string Content { get; set; }

        [XmlElement(@"Type")]
        public string Type { get; set; }

        #endregion
    }
}
