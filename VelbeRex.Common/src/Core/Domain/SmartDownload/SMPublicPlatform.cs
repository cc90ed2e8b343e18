/*
 * Carries a single Include flag as an XML attribute.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    using System.Xml.Serialization;

    [System.Serializable]
    public class SMPublicPlatform : SMBaseClass
    {
        #region Fields

        private bool _include;

        #endregion

        #region Properties

        /// <summary>
        /// A bool attribute is written in every case, as true or false; if it is absent when
        /// reading, it stays false.
        /// </summary>
        [XmlAttribute(@"Include")]
        public bool Include
        {
            get => this._include;
            set => this._include = value;
        }

        #endregion
    }
}
