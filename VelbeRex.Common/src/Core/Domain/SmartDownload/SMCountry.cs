/*
 * Carries one country's ISO code, written as the CodeIso element; a null code leaves the element
 * out.
 */
using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    [System.Serializable]
    public class SMCountry : SMBaseClass
    {
        #region Fields

        private string _codeIso;

        #endregion

        #region Properties

        [XmlElement(@"CodeIso")]
        public string CodeIso
        {
            get => this._codeIso;
            set => this._codeIso = value;
        }

        #endregion
    }
}
