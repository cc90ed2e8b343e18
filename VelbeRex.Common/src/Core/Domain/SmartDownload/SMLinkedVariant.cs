using System;
using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// Class for linked variants in SmartDownload
    /// </summary>
    [Serializable()]
    public class SMLinkedVariant : SMBaseClass
    {
        /// <summary>
        /// A reference to another variant by id. A missing attribute reads as 0.
        /// </summary>
        private int _id;
        /// <summary>
        /// Id of Linked Variant
        /// </summary>
        [XmlAttribute("Id")]
        public int Id { get { return _id; } set { _id = value; } }
    }
}
