/*
 * Describes one document attached to a BIM object. Its name, content, file type, document type,
 * language code and display name are each written as their own XML element.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    using System.Xml.Serialization;

    [System.Serializable]
    public class SMDocument : SMBaseClass
    {
        #region Fields

        /// <summary>
        /// All six members are plain strings with no checks or defaults, so any of them may be
        /// null, and a null one is left out of the XML.
        /// </summary>
        private string _content;
        private string _name;
        private string _type;
        private string _displayName;
        private string _documentType;
        private string _languageCode;

        #endregion

        #region Properties

        [XmlElement(@"Name")]
        public string Name
        {
            get => this._name;
            set => this._name = value;
        }

        [XmlElement(@"Content")]
        public string Content { get => this._content; set => this._content = value; }

        [XmlElement(@"Type")]
        public string Type
        {
            get => this._type;
            set => this._type = value;
        }

        [XmlElement(@"DocumentType")]
        public string DocumentType
        {
            get => this._documentType;
            set => this._documentType = value;
        }

        [XmlElement(@"LanguageCode")]
        public string LanguageCode
        {
            get => this._languageCode;
            set => this._languageCode = value;
        }

        [XmlElement(@"DisplayName")]
        public string DisplayName
        {
            get => this._displayName;
            set => this._displayName = value;
        }

        #endregion
    }
}
