using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// The company that owns the object.
    /// </summary>
    [System.Serializable]
    public class SMCompany : SMBaseClass
    {
    }
}
