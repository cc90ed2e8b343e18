using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// A catalogue the object belongs to.
    /// </summary>
    [System.Serializable]
    public class SMCatalog : SMBaseClass
    {
    }
}
