/*
 * A unit of measure, given by name and code.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmUnit : SmBaseClass
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
