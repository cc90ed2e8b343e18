using System;
using System.Xml.Serialization;
using VelbeRex.Common;
using VelbeRex.Common.SmartDownloadV4;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// Base class for SmartDownload Objects. Contains serialization logic
    /// </summary>
    [Serializable()]
    public class SMBaseClass
    {
        /// <summary>
        /// Every SmartDownload model inherits this flag. Each element can therefore carry its own
        /// IgnoreErrors attribute, defaulting to false.
        /// </summary>
        private bool _ignoreErrors;
        /// <summary>
        /// Ignore Errors XML Attribue - used when parsed to service to determine if false data should be removed and not cause any errors.
        /// This is optional and is default set to false
        /// </summary>
        [XmlAttribute("IgnoreErrors")]
        public bool IgnoreErrors
        {
            get { return this._ignoreErrors; }
            set { this._ignoreErrors = value; }
        }
    }
}
