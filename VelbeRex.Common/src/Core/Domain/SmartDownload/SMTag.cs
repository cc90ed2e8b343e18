using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// A tag that classifies the object on the platform.
    /// </summary>
    [System.Serializable]
    public class SMTag : SMBaseClass
    {
    }
}
