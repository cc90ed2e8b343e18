using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// The preview of a model shown in the platform's viewer.
    /// </summary>
    [System.Serializable]
    public class SMModelViewer : SMBaseClass
    {
    }
}
