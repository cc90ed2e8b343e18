using System;
using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// One permission entry: a user, an action, and whether it is allowed.
    /// </summary>
    [Serializable()]
    public class SMAuthorization : SMBaseClass
    {
        private int _userId;
        private int _actionId;
        private bool _allowed;

        /// <summary>
        /// User Id of authorized
        /// </summary>
        [XmlAttribute("UserId")]
        public int UserId
        {
            get
            {
                return this._userId;
            }
            set
            {
                this._userId = value;
            }
        }

        /// <summary>
        /// Action Id of the action (like DOWNLOAD and EDIT)
        /// </summary>
        [XmlElement("ActionId")]
        public int ActionId
        {
            // Written as a child element while UserId is an attribute. The XML shape depends on
            // this split.
            get
            {
                return this._actionId;
            }
            set
            {
                this._actionId = value;
            }
        }

        /// <summary>
        /// Whether the action is allowed or not
        /// </summary>
        [XmlIgnore()]
        public bool Allowed
        {
            // Marked XmlIgnore, so it never appears in the XML. After deserialization it is always
            // false until code sets it.
            get
            {
                return this._allowed;
            }
            set
            {
                this._allowed = value;
            }
        }
    }
}
