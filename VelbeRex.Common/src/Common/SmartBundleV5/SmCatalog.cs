/*
 * Refers to a catalog by an integer Id, which is 0 until set.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmCatalog : SmBaseClass
    {
        public int Id { get; set; }
    }
}
