/*
 * Describes one BIM object as an XML tree for XmlSerializer. Scalar identifiers and CAO values
 * become attributes on the object's element, while related models, documents, variants,
 * classifications and other sub-objects become child elements or wrapped arrays. Each list
 * property creates and stores an empty list the first time it is read while null, so callers can
 * add items without a null check, and the wrapper element is still written when it holds nothing.
 * Single sub-objects such as Company or Software stay null until set, and a null one is left out
 * of the XML.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using VelbeRex.Common;

    [System.Serializable]
    public class SMBimObject : SMBaseClass
    {
        #region Fields

        /// <summary>
        /// Written as the Id attribute. Being a non-nullable int, it is emitted even when never
        /// set, as 0.
        /// </summary>
        private int _id;
        /// <summary>
        /// These CAO strings and the other string attributes have no defaults; a null one is left
        /// out of the XML rather than written empty.
        /// </summary>
        private string _caoId;
        private string _caoDocumentId;
        private string _caoObjectId;
        /// <summary>
        /// Serialized under the element name Type, not ObjectType, as the enum member name.
        /// </summary>
        private ObjectType _objectType;
        private List<SMDefinition> _definitions;
        /// <summary>
        /// Backs Files, whose XML is the Models wrapper with Model items. The C# property name and
        /// the XML names are independent of each other.
        /// </summary>
        private List<SMModel> _files;
        private List<SMDocument> _documents;
        private List<SMLink> _links;
        private List<SMPhoto> _photos;
        /// <summary>
        /// Backs RemovedProperties; no other member reads or writes it.
        /// </summary>
        private List<SMProperty> _properties;
        private List<SMCountry> _countries;
        private SMCompany _company;
        private SMManufacturer _manufacturer;
        private List<SMCatalog> _catalogs;
        private SMContentManagement _contentManagement;
        private List<SMVariant> _variants;
        private SMSoftware _software;
        private List<SMAuthorization> _authorizations;
        private List<SMClassification> _classifications;
        private List<SMTag> _tags;
        private List<SMCaoParameter> _caoParameters;
        private string _revision;
        private string _caoClassification;
        private string _caoHost;
        /// <summary>
        /// Backs UboDefinition. Unlike the list fields it is not created on read and stays null
        /// until assigned.
        /// </summary>
        private SMUboDefinition _smUboDefinition;

        #endregion

        #region Properties

        [XmlElement(@"Revision")]
        public string Revision
        {
            get => this._revision;
            set => this._revision = value;
        }

        [XmlElement(@"Type")]
        public ObjectType ObjectType
        {
            get => this._objectType;
            set => this._objectType = value;
        }

        /// <summary>
        /// Files related to the BIM Object.
        /// </summary>
        [XmlArray(@"Models")]
        [XmlArrayItem(@"Model")]
        public List<SMModel> Files
        {
            // The getter assigns through null-coalescing, so the first read on a null field stores
            // a new list. Later reads return that same instance, and items added to it stay in the
            // object. Setting null is allowed, but the next read replaces it with a fresh empty
            // list.
            get => this._files = this._files ?? new List<SMModel>();
            set => this._files = value;
        }

        /// <summary>
        /// Removed properties by the user in the partenering app.
        /// </summary>
        [XmlArray(@"RemovedProperties")]
        [XmlArrayItem(@"Property")]
        public List<SMProperty> RemovedProperties
        {
            // The XML names RemovedProperties and Property come from the attributes; the field
            // name _properties does not appear in the XML.
            get => this._properties = this._properties ?? new List<SMProperty>();
            set => this._properties = value;
        }

        /// <summary>
        /// Catalogs associated to the BIM Object.
        /// </summary>
        [XmlArray(@"Catalogs")]
        [XmlArrayItem(@"Catalog")]
        public List<SMCatalog> Catalogs
        {
            get => this._catalogs = this._catalogs ?? new List<SMCatalog>();
            set => this._catalogs = value;
        }

        /// <summary>
        /// Documents of the BIM Object.
        /// </summary>
        [XmlArray(@"Documents")]
        [XmlArrayItem(@"Document")]
        public List<SMDocument> Documents
        {
            get => this._documents = this._documents ?? new List<SMDocument>();
            set => this._documents = value;
        }

        /// <summary>
        /// Links related to the BIM Object.
        /// </summary>
        [XmlArray(@"Links")]
        [XmlArrayItem(@"Link")]
        public List<SMLink> Links
        {
            get => this._links = this._links ?? new List<SMLink>();
            set => this._links = value;
        }

        /// <summary>
        /// Countries where the BIM Object is available.
        /// </summary>
        [XmlArray(@"Countries")]
        [XmlArrayItem(@"Country")]
        public List<SMCountry> Countries
        {
            get => this._countries = this._countries ?? new List<SMCountry>();
            set => this._countries = value;
        }

        /// <summary>
        /// Photos associated to the BIM Object.
        /// </summary>
        [XmlArray(@"Photos")]
        [XmlArrayItem(@"Photo")]
        public List<SMPhoto> Photos
        {
            get => this._photos = this._photos ?? new List<SMPhoto>();
            set => this._photos = value;
        }

        /// <summary>
        /// The company associated to the BIM Object.
        /// </summary>
        [XmlElement(@"Company")]
        public SMCompany Company
        {
            get => this._company;
            set => this._company = value;
        }

        /// <summary>
        /// The manufacturer associated to the BIM Object.
        /// </summary>
        [XmlElement(@"Manufacturer")]
        public SMManufacturer Manufacturer
        {
            get => this._manufacturer;
            set => this._manufacturer = value;
        }

        /// <summary>
        /// Content management of the BIM Object.
        /// </summary>
        [XmlElement(@"ContentManagement")]
        public SMContentManagement ContentManagement
        {
            get => this._contentManagement;
            set => this._contentManagement = value;
        }

        /// <summary>
        /// Variants of the BIM Object.
        /// </summary>
        [XmlArray(@"Variants")]
        [XmlArrayItem(@"Variant")]
        public List<SMVariant> Variants
        {
            get => this._variants = this._variants ?? new List<SMVariant>();
            set => this._variants = value;
        }

        /// <summary>
        /// Software associated to the BIM Object.
        /// </summary>
        [XmlElement(@"Software")]
        public SMSoftware Software
        {
            get => this._software;
            set => this._software = value;
        }

        /// <summary>
        /// Classifications wrapper holding Classification items. Each SMClassification writes its
        /// id as an attribute and its node id as text.
        /// </summary>
        [XmlArray(@"Classifications")]
        [XmlArrayItem(@"Classification")]
        public List<SMClassification> Classifications
        {
            get => this._classifications = this._classifications ?? new List<SMClassification>();
            set => this._classifications = value;
        }

        [XmlArray(@"Authorizations")]
        [XmlArrayItem(@"Authorization")]
        public List<SMAuthorization> Authorizations
        {
            get => this._authorizations = this._authorizations ?? new List<SMAuthorization>();
            set => this._authorizations = value;
        }

        /// <summary>
        /// The members from here through CaoHost are attributes on this object's own element.
        /// Changing an attribute string changes the XML contract; renaming the C# property does
        /// not.
        /// </summary>
        [XmlAttribute(@"Id")]
        public int Id
        {
            get => this._id;
            set => this._id = value;
        }

        [XmlAttribute(@"CaoId")]
        public string CaoId
        {
            get => this._caoId;
            set => this._caoId = value;
        }

        [XmlAttribute(@"CaoDocumentId")]
        public string CaoDocumentId
        {
            get => this._caoDocumentId;
            set => this._caoDocumentId = value;
        }

        [XmlAttribute(@"CaoObjectId")]
        public string CaoObjectId
        {
            get => this._caoObjectId;
            set => this._caoObjectId = value;
        }

        [XmlAttribute(@"CaoClassification")]
        public string CaoClassification
        {
            get => this._caoClassification;
            set => this._caoClassification = value;
        }

        [XmlAttribute(@"CaoHost")]
        public string CaoHost
        {
            get => this._caoHost;
            set => this._caoHost = value;
        }

        /// <summary>
        /// Auto-property with no field in the list above; a null UboKind leaves the attribute out.
        /// </summary>
        [XmlAttribute(@"UboKind")]
        public string UboKind { get; set; }

        [XmlArray(@"Definitions")]
        [XmlArrayItem(@"Definition")]
        public List<SMDefinition> Definitions
        {
            get => this._definitions = this._definitions ?? new List<SMDefinition>();
            set => this._definitions = value;
        }

        /// <summary>
        /// A plain string element, separate from both the Manufacturer object and the Tags list.
        /// </summary>
        [XmlElement(@"ManufacturerTag")]
        public string ManufacturerTag { get; set; }

        [XmlArray(@"Tags")]
        [XmlArrayItem(@"Tag")]
        public List<SMTag> Tags
        {
            get => this._tags = this._tags ?? new List<SMTag>();
            set => this._tags = value;
        }

        /// <summary>
        /// Uses the same SMCaoParameter item type as SMModel.CaoAttributes, but under different
        /// element names.
        /// </summary>
        [XmlArray(@"CaoParameters")]
        [XmlArrayItem(@"CaoParameter")]
        public List<SMCaoParameter> CaoParameters
        {
            get => this._caoParameters = this._caoParameters ?? new List<SMCaoParameter>();
            set => this._caoParameters = value;
        }

        [XmlElement(@"UboDefinition")]
        public SMUboDefinition UboDefinition
        {
            get => this._smUboDefinition;
            set => this._smUboDefinition = value;
        }

        #endregion
    }
}
