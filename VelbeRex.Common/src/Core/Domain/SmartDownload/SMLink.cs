using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// A web link attached to the object.
    /// </summary>
    [System.Serializable]
    public class SMLink : SMBaseClass
    {
    }
}
