/*
 * Describes one variant as XML. Id and Name are attributes, linked variants go under
 * LinkedVariants and values under Properties, and IgnoreErrors is inherited from SMBaseClass.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    [Serializable()]
    public class SMVariantV4 : SMBaseClass
    {
        private int _id;
        private string _name;
        private List<SMVariantValueV4> _variantValues;
        private List<SMLinkedVariant> _linkedVariants;

        /// <summary>
        /// Id of variant
        /// </summary>
        [XmlAttribute("Id")]
        public int Id { get { return _id; } set { _id = value; } }

        /// <summary>
        /// Variant Name, language code and value
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get { return _name; } set { _name = value; } }

        [XmlArray("LinkedVariants")]
        [XmlArrayItem("LinkedVariant")]
        public List<SMLinkedVariant> LinkedVariants
        {
            get
            {
                // LinkedVariants creates and keeps its list on first read, so it is never null
                // when read.
                if (_linkedVariants == null)
                {
                    _linkedVariants = new List<SMLinkedVariant>();
                }
                return _linkedVariants;
            }
            set { _linkedVariants = value; }
        }

        /// <summary>
        /// List of variant properties. 
        /// The name of the properties
        /// localized variant values
        /// </summary>
        [XmlArray("Properties")]
        [XmlArrayItem("Property")]
        public List<SMVariantValueV4> VariantValues { get { return _variantValues; } set { _variantValues = value; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public SMVariantV4()
        {
            // VariantValues is created here rather than in its getter, which has no null fallback;
            // assigning null through the setter leaves the getter returning null.
            _variantValues = new List<SMVariantValueV4>();
        }
    }
}
