/*
 * Refers to a collection by integer Id, which is 0 when unset.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmCollection : SmBaseClass
    {
        public int Id { get; set; }
    }
}
