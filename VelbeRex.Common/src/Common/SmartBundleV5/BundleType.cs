/*
 * Serializable enum of bundle operations; Download is the default value 0.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public enum BundleType
    {
        Download,
        Upload,
        Update,
        Publish
    }
}
