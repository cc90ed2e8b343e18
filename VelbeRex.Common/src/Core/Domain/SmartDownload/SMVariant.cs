/*
 * Describes one variant, with its id and name as attributes and its property values and linked
 * variants as wrapped lists. It also has an in-memory order that is not serialized.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [System.Serializable]
    public class SMVariant : SMBaseClass
    {
        #region Fields

        private int _id;
        private int _order;
        private List<SMVariantValue> _variantValues;
        private List<SMLinkedVariant> _linkedVariants;
        private string _name;

        #endregion

        #region Properties

        /// <summary>
        /// XmlIgnore keeps Order out of the XML, so after reading it is 0 until code sets it.
        /// </summary>
        [XmlIgnore]
        public int Order { get => this._order; set => this._order = value; }

        [XmlAttribute(@"Id")]
        public int Id
        {
            get => this._id;
            set => this._id = value;
        }

        [XmlAttribute(@"Name")]
        public string Name
        {
            get => this._name;
            set => this._name = value;
        }

        [XmlArray(@"LinkedVariants")]
        [XmlArrayItem(@"LinkedVariant")]
        public List<SMLinkedVariant> LinkedVariants
        {
            // Linked variants are created lazily on read, unlike VariantValues, which the
            // constructor fills in.
            get => this._linkedVariants = this._linkedVariants ?? new List<SMLinkedVariant>();
            set => this._linkedVariants = value;
        }

        [XmlArray(@"Properties")]
        [XmlArrayItem(@"Property")]
        public List<SMVariantValue> VariantValues { get => this._variantValues; set => this._variantValues = value; }

        #endregion

        #region Constructor

        public SMVariant()
        {
            // The values list is made here, not lazily in the getter. Assigning null through
            // VariantValues therefore leaves it null, and the Properties element is then left out.
            this._variantValues = new List<SMVariantValue>();
        }

        #endregion
    }
}
