/*
 * Holds a single string property, BundlePath, and no behavior.
 */
namespace VelbeRex.Common
{
    public class SynchroConvertFileModel
    {
        public string BundlePath { get; set; }
    }
}
