using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// A file embedded in a model.
    /// </summary>
    [System.Serializable]
    public class SMEmbeddedFile : SMBaseClass
    {
    }
}
