/*
 * Holds one classification entry for XML, with its id as an attribute and its names and IFC export
 * values as elements. It also has a nullable node id that travels in the XML as text.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    using System.Xml.Serialization;

    [System.Serializable]
    public class SMClassification : SMBaseClass
    {
        #region Fields

        private int _classificationId;
        private string _classificationName;
        private int? _classificationNodeId;
        private string _classificationNodeName;
        private string _ifc_export_as;
        private string _ifc_export_type;

        #endregion

        #region Properties

        [XmlAttribute(@"Id")]
        public int ClassificationId { get => this._classificationId; set => this._classificationId = value; }

        [XmlElement(@"Name")]
        public string ClassificationName { get => this._classificationName; set => this._classificationName = value; }

        /// <summary>
        /// Not serialized directly; ClassificationNodeIdAsText below carries it as the NodeId
        /// element.
        /// </summary>
        [XmlIgnore]
        public int? ClassificationNodeId
        {
            get => this._classificationNodeId;
            set => this._classificationNodeId = value;
        }

        [XmlElement(@"NodeId")]
        public string ClassificationNodeIdAsText
        {
            // A null node id gives a null string, so the NodeId element is left out; a value of 42
            // is written as "42".
            get => this.ClassificationNodeId.HasValue ? this.ClassificationNodeId.ToString() : null;
            // Text "42" parses to 42, and an empty NodeId element reads back as 0, not null. An
            // absent element never calls this setter, so the id stays null. Non-numeric text makes
            // int.Parse throw.
            set => this.ClassificationNodeId = string.IsNullOrEmpty(value) ? 0 : int.Parse(value);
        }

        [XmlElement(@"NodeName")]
        public string ClassificationNodeName
        {
            get => this._classificationNodeName;
            set => this._classificationNodeName = value;
        }

        [XmlElement(@"IFC_ExportAs")]
        public string IFC_ExportAs { get => this._ifc_export_as; set => this._ifc_export_as = value; }
        [XmlElement(@"IFC_ExportType")]
        public string IFC_ExportType { get => this._ifc_export_type; set => this._ifc_export_type = value; }

        #endregion
    }
}
