namespace VelbeRex.Core.Domain.SmartDownload
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Class that represents all available information about a Model
    /// </summary>
    [System.Serializable]
    public class SMModel : SMBaseClass
    {
        #region Fields

        /// <summary>
        /// The model carries its own list of references, embedded files and parameter mapping.
        /// </summary>
        private string _name;
        private string _content;
        private string _type;
        private string _lod;
        private string _id;
        private SMParameterMapping _parameterMapping;
        private SMModelViewer _preview;
        private List<SMModelComplement> _complements;
        private SMSoftware _software;
        private List<string> _references;
        private List<SMEmbeddedFile> _embeddedFiles;
        /// <summary>
        /// New models default to "3d". A ModelType element that is missing from the XML leaves this
        /// default in place after reading.
        /// </summary>
        private string _modelType = "3d";
        #endregion

        #region Properties

        /// <summary>
        /// Always written, because the default keeps the value from being null unless it is set to
        /// null.
        /// </summary>
        [XmlElement(@"ModelType")]
        public string ModelType
        {
            get => this._modelType;
            set => this._modelType = value;
        }

        /// <summary>
        /// Unique key that identifies the Model.
        /// </summary>
        [XmlElement(@"Id")]
        public string Id { get => this._id; set => this._id = value; }

        /// <summary>
        /// Preview of the Model.
        /// </summary>
        [XmlElement(@"Preview")]
        public SMModelViewer Preview
        {
            get => this._preview;
            set => this._preview = value;
        }

        /// <summary>
        /// Complements of the Model.
        /// </summary>
        [XmlArray(@"Complements")]
        [XmlArrayItem(@"Complement")]
        public List<SMModelComplement> Complements
        {
            // Lazily created like the other lists here, so even a model with no complements writes
            // an empty Complements element.
            get => this._complements = this._complements ?? new List<SMModelComplement>();
            set => this._complements = value;
        }

        /// <summary>
        /// Name of the Model.
        /// </summary>
        [XmlElement(@"Name")]
        public string Name
        {
            get => this._name;
            set => this._name = value;
        }

        /// <summary>
        /// File type of the Mode.
        /// </summary>
        [XmlElement(@"Type")]
        public string Type
        {
            get => this._type;
            set => this._type = value;
        }

        /// <summary>
        /// Filename of the Model.
        /// </summary>
        [XmlElement(@"Content")]
        public string Content
        {
            // Content holds the file name, while Name holds the model's name.
            get => this._content;
            set => this._content = value;
        }

        /// <summary>
        /// Level of the Model.
        /// </summary>
        [XmlElement(@"LOD")]
        public string Lod { get => this._lod; set => this._lod = value; }

        /// <summary>
        /// Parameters mapping of the model.
        /// </summary>
        [XmlElement(@"ParameterMapping")]
        public SMParameterMapping ParameterMapping
        {
            get => this._parameterMapping;
            set => this._parameterMapping = value;
        }

        /// <summary>
        /// References of the Model.
        /// </summary>
        [XmlArray(@"References")]
        [XmlArrayItem(@"Reference")]
        public List<string> References
        {
            // Each string is written as its own Reference element inside References.
            get => this._references = this._references ?? new List<string>();
            set => this._references = value;
        }

        /// <summary>
        /// List of extra files attached to this model.
        /// </summary>
        [XmlArray(@"EmbeddedFiles")]
        [XmlArrayItem(@"EmbeddedFile")]
        public List<SMEmbeddedFile> EmbeddedFiles
        {
            get => this._embeddedFiles = this._embeddedFiles ?? new List<SMEmbeddedFile>();
            set => this._embeddedFiles = value;
        }

        /// <summary>
        /// Auto-property. A null value leaves the attribute out.
        /// </summary>
        [XmlAttribute(@"UboKind")]
        public string UboKind { get; set; }


        /// <summary>
        /// Declared next to its property rather than in the Fields region. XmlSerializer ignores
        /// private fields, so where it is declared does not change the output.
        /// </summary>
        private SMUboDefinition _smUboDefinition;

        [XmlElement(@"UboDefinition")]
        public SMUboDefinition UboDefinition
        {
            get => this._smUboDefinition;
            set => this._smUboDefinition = value;
        }

        private List<SMCaoParameter> _caoAttributes;

        /// <summary>
        /// Written as CaoAttributes, yet it holds the same SMCaoParameter type as the object's
        /// CaoParameters.
        /// </summary>
        [XmlArray(@"CaoAttributes")]
        [XmlArrayItem(@"CaoAttribute")]
        public List<SMCaoParameter> CaoAttributes
        {
            get => this._caoAttributes = this._caoAttributes ?? new List<SMCaoParameter>();
            set => this._caoAttributes = value;
        }

        /// <summary>
        /// Software of the model.
        /// </summary>
        [XmlElement(@"Software")]
        public SMSoftware Software
        {
            // Software at model level, kept apart from the object's and the bundle's Software.
            get => this._software;
            set => this._software = value;
        }

        #endregion
    }
}
