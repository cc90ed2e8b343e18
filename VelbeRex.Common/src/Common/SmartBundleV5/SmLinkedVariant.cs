/*
 * Points to another variant by integer Id; SmVariant.LinkedVariants lists these.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmLinkedVariant : SmBaseClass
    {
        public int Id { get; set; }
    }
}
