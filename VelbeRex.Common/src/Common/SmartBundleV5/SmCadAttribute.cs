/*
 * A name and value pair, held in the list SmSoftware.CadAttributes.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmCadAttribute : SmBaseClass
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
