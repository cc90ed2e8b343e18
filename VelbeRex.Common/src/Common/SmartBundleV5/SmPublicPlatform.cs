/*
 * Carries one flag, Include, which defaults to false.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmPublicPlatform : SmBaseClass
    {
        public bool Include { get; set; }
    }
}
