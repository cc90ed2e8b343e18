/*
 * Describes the object carried in a bundle as XML for the SmartDownload exchange. Scalar
 * identifiers become attributes on the element: Id, the Cao* strings, UboKind and the inherited
 * IgnoreErrors. Single child objects become elements, and every list becomes a wrapper element
 * with one item element per entry. SMBundleV4 carries one instance as its BimObject element. Each
 * list property creates its backing list on first read, so callers can add to Files, Variants,
 * Authorizations and the rest without a null check. Single objects such as Company or Software
 * have no such fallback and stay null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using VelbeRex.Common;
using VelbeRex.Common.SmartDownloadV4;

namespace VelbeRex.Core.Domain.SmartDownload
{
    [Serializable()]
    public class SMBimObjectV4 : SMBaseClass
    {
        /// <summary>
        /// Backing fields for the properties below. The fourteen list fields start null and are
        /// filled lazily by their getters, so code inside the class that reads a field directly can
        /// still see null.
        /// </summary>
        private int _id;
        private string _caoId;
        private string _caoDocumentId;
        private string _caoObjectId;
        private ObjectType _objectType;
        private List<SMDefinition> _definitions;
        /// <summary>
        /// _files backs Files, whose XML names are Models and Model rather than Files.
        /// </summary>
        private List<SMModel> _files;
        private List<SMDocument> _documents;
        private List<SMLink> _links;
        private List<SMPhoto> _photos;
        /// <summary>
        /// _properties backs RemovedProperties, the list written as RemovedProperties/Property; no
        /// other property uses it.
        /// </summary>
        private List<SMProperty> _properties;
        private List<SMCountry> _countries;
        private SMCompany _company;
        private SMManufacturer _manufacturer;
        private List<SMCatalog> _catalogs;
        private SMContentManagement _contentManagement;
        private SMPublicPlatform _publicPlatform;
        private List<SMGroup> _groups;
        private List<SMVariantV4> _variants;
        private SMSoftware _software;
        private List<SMAuthorization> _authorizations;
        private List<SMClassification> _classifications;
        private List<SMTag> _tags;
        private List<SMCaoParameter> _caoParameters;
        private string _revision;
        private string _caoClassification;
        private string _caoHost;

        [XmlElement("Revision")]
        public string Revision { get { return this._revision; } set { this._revision = value; } }

        /// <summary>
        /// ObjectType is written under the element name Type, not under its own property name.
        /// </summary>
        [XmlElement("Type")]
        public ObjectType ObjectType
        {
            get { return this._objectType; }
            set { this._objectType = value; }
        }

        [XmlArray("Models")]
        [XmlArrayItem("Model")]
        public List<SMModel> Files
        {
            get
            {
                // A null list, whether never set or assigned null through the setter, is replaced
                // here by a new empty list that is kept in the field, so the getter never returns
                // null.
                if (_files == null)
                {
                    _files = new List<SMModel>();
                }
                return _files;
            }
            // Assigning a list stores that same instance, so later changes made through the
            // caller's reference show up here too.
            set { this._files = value; }
        }

        [XmlArray("RemovedProperties")]
        [XmlArrayItem("Property")]
        public List<SMProperty> RemovedProperties
        {
            get
            {
                // Same create-on-read rule as Files: an object with nothing removed reports an
                // empty RemovedProperties list rather than null.
                if (_properties == null)
                {
                    _properties = new List<SMProperty>();
                }
                return _properties;
            }
            set { this._properties = value; }
        }

        [XmlArray("Catalogs")]
        [XmlArrayItem("Catalog")]
        public List<SMCatalog> Catalogs
        {
            get
            {
                if (_catalogs == null)
                {
                    _catalogs = new List<SMCatalog>();
                }
                return _catalogs;
            }
            set { this._catalogs = value; }
        }

        [XmlArray("Documents")]
        [XmlArrayItem("Document")]
        public List<SMDocument> Documents
        {
            get
            {
                if (_documents == null)
                {
                    _documents = new List<SMDocument>();
                }
                return _documents;
            }
            set { this._documents = value; }
        }

        [XmlArray("Links")]
        [XmlArrayItem("Link")]
        public List<SMLink> Links
        {
            get
            {
                if (_links == null)
                {
                    _links = new List<SMLink>();
                }
                return _links;
            }
            set { this._links = value; }
        }

        [XmlArray("Countries")]
        [XmlArrayItem("Country")]
        public List<SMCountry> Countries
        {
            get
            {
                if (_countries == null)
                {
                    _countries = new List<SMCountry>();
                }
                return _countries;
            }
            set { this._countries = value; }
        }

        [XmlArray("Photos")]
        [XmlArrayItem("Photo")]
        public List<SMPhoto> Photos
        {
            get
            {
                if (_photos == null)
                {
                    _photos = new List<SMPhoto>();
                }
                return _photos;
            }
            set { this._photos = value; }
        }

        /// <summary>
        /// Single child objects like Company are not created lazily; they stay null until assigned,
        /// and XmlSerializer leaves a null one out of the XML it writes.
        /// </summary>
        [XmlElement("Company")]
        public SMCompany Company
        {
            get { return this._company; }
            set { this._company = value; }
        }

        [XmlElement("Manufacturer")]
        public SMManufacturer Manufacturer
        {
            get { return this._manufacturer; }
            set { this._manufacturer = value; }
        }

        [XmlElement("ContentManagement")]
        public SMContentManagement ContentManagement
        {
            get { return this._contentManagement; }
            set { this._contentManagement = value; }
        }

        /// <summary>
        /// The element name is spelled PublicPlateform, and the property shares its type's name
        /// SMPublicPlatform; any XML read or written elsewhere must use that exact element name.
        /// </summary>
        [XmlElement("PublicPlateform")]
        public SMPublicPlatform SMPublicPlatform
        {
            get { return this._publicPlatform; }
            set { this._publicPlatform = value; }
        }

        [XmlArray("Groups")]
        [XmlArrayItem("Group")]
        public List<SMGroup> Groups
        {
            get
            {
                if (_groups == null)
                {
                    _groups = new List<SMGroup>();
                }
                return _groups;
            }
            set { this._groups = value; }
        }

        [XmlArray("Variants")]
        [XmlArrayItem("Variant")]
        public List<SMVariantV4> Variants
        {
            get
            {
                if (_variants == null)
                {
                    // Each variant added here is an SMVariantV4, serialized as a Variant element
                    // inside Variants.
                    _variants = new List<SMVariantV4>();
                }
                return _variants;
            }
            set { this._variants = value; }
        }

        [XmlElement("Software")]
        public SMSoftware Software
        {
            get { return this._software; }
            set { this._software = value; }
        }

        [XmlArray("Classifications")]
        [XmlArrayItem("Classification")]
        public List<SMClassification> Classifications
        {
            get
            {
                if (_classifications == null)
                {
                    _classifications = new List<SMClassification>();
                }
                return _classifications;
            }
            set { this._classifications = value; }
        }
        [XmlArray("Authorizations")]
        [XmlArrayItem("Authorization")]
        public List<SMAuthorization> Authorizations
        {
            get
            {
                // Each SMAuthorization carries UserId as an attribute and ActionId as an element;
                // its Allowed flag is marked XmlIgnore, so it is not part of this XML.
                if (_authorizations == null)
                {
                    _authorizations = new List<SMAuthorization>();
                }
                return _authorizations;
            }
            set { this._authorizations = value; }
        }

        /// <summary>
        /// Id is a plain int attribute with no ShouldSerialize method, so an object whose Id was
        /// never set is written with Id="0".
        /// </summary>
        [XmlAttribute("Id")]
        public int Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        /// <summary>
        /// The Cao* identifiers are strings. A null one produces no attribute at all, while an
        /// empty string is written as an empty attribute.
        /// </summary>
        [XmlAttribute("CaoId")]
        public string CaoId
        {
            get
            {
                return this._caoId;
            }
            set
            {
                this._caoId = value;
            }
        }

        [XmlAttribute("CaoDocumentId")]
        public string CaoDocumentId
        {
            get
            {
                return this._caoDocumentId;
            }
            set
            {
                this._caoDocumentId = value;
            }
        }

        [XmlAttribute("CaoObjectId")]
        public string CaoObjectId
        {
            get
            {
                return this._caoObjectId;
            }
            set
            {
                this._caoObjectId = value;
            }
        }

        [XmlAttribute("CaoClassification")]
        public string CaoClassification
        {
            get { return _caoClassification; }
            set { _caoClassification = value; }
        }

        [XmlAttribute("CaoHost")]
        public string CaoHost
        {
            get { return _caoHost; }
            set { _caoHost = value; }
        }

        /// <summary>
        /// Sets the linked UBO kind if this is a linked object (to one within the UBO). This is set to SMUboKind values
        /// </summary>
        [XmlAttribute("UboKind")]
        public string UboKind { get; set; }

        [XmlArray("Definitions")]
        [XmlArrayItem("Definition")]
        public List<SMDefinition> Definitions
        {
            get
            {
                if (_definitions == null)
                {
                    _definitions = new List<SMDefinition>();
                }
                return _definitions;
            }
            set { this._definitions = value; }
        }

        /// <summary>
        /// To be used only for HOST objects in which the manufacture has a way of tagging the objects in the host application
        /// </summary>
        [XmlElement("ManufacturerTag")]
        public string ManufacturerTag { get; set; }

        /// <summary>
        /// Tags, like every list here, is never null when read, so serializing a fresh object
        /// writes an empty Tags wrapper element.
        /// </summary>
        [XmlArray("Tags")]
        [XmlArrayItem("Tag")]
        public List<SMTag> Tags
        {
            get
            {
                if (_tags == null)
                {
                    _tags = new List<SMTag>();
                }
                return _tags;
            }
            set { this._tags = value; }
        }

        /// <summary>
        /// CaoParameters holds SMCaoParameter entries, each a flat set of CaoName, Name and Value
        /// attributes.
        /// </summary>
        [XmlArray("CaoParameters")]
        [XmlArrayItem("CaoParameter")]
        public List<SMCaoParameter> CaoParameters
        {
            get
            {
                if (_caoParameters == null)
                {
                    _caoParameters = new List<SMCaoParameter>();
                }
                return _caoParameters;
            }
            set { _caoParameters = value; }
        }

        /// <summary>
        /// UboDefinition and UpdateConfiguration are auto-properties with no backing field above.
        /// Like the other single objects, they default to null and are omitted from output until
        /// set.
        /// </summary>
        [XmlElement("UboDefinition")]
        public SMUboDefinition UboDefinition { get; set; }

        [XmlElement("UpdateConfiguration")]
        public SMUpdateConfiguration UpdateConfiguration { get; set; }

    }
}
