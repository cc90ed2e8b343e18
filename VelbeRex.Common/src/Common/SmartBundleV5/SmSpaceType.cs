using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public enum SmSpaceType
    {
        /// <summary>
        /// Drasanix is 0 and therefore the default.
        /// </summary>
        Drasanix,
        PublicPlatform
    }
}
