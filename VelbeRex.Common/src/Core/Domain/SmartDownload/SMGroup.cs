using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// A group of objects the object belongs to.
    /// </summary>
    [System.Serializable]
    public class SMGroup : SMBaseClass
    {
    }
}
