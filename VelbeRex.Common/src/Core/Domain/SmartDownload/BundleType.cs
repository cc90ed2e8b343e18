/*
 * Enum of bundle operations without the Serializable attribute; Download is the default value 0.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    public enum BundleType
    {
        Download,
        Upload,
        Update,
        Publish
    }
}
