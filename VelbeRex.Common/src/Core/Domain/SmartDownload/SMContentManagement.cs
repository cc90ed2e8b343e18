/*
 * Holds a content-management id as an Id child element rather than an attribute. It also holds a
 * tag list that is created empty on first read, so reading it never yields null.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [System.Serializable]
    public class SMContentManagement : SMBaseClass
    {
        #region Fields

        private int _id;
        private List<SMTag> _tags;

        #endregion

        #region Properties

        [XmlElement(@"Id")]
        public int Id
        {
            get => this._id;
            set => this._id = value;
        }

        /// <summary>
        /// Tags associated to the Content Management element
        /// </summary>
        [XmlArray(@"Tags")]
        [XmlArrayItem(@"Tag")]
        public List<SMTag> Tags
        {
            get => this._tags = this._tags ?? new List<SMTag>();
            set => this._tags = value;
        }

        #endregion
    }
}
