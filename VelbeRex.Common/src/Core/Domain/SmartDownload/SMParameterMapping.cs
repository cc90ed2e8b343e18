using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    /// <summary>
    /// How the model's parameters map to the object's properties.
    /// </summary>
    [System.Serializable]
    public class SMParameterMapping : SMBaseClass
    {
    }
}
