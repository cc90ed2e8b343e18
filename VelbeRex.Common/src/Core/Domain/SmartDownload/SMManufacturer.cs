using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// The manufacturer of the object.
    /// </summary>
    [System.Serializable]
    public class SMManufacturer : SMBaseClass
    {
    }
}
