/*
 * Space reference whose Type defaults to Drasanix, with a nullable DrasanixId.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmSpace : SmBaseClass
    {
        public SmSpaceType Type { get; set; }
        public int? DrasanixId { get; set; }
    }
}
