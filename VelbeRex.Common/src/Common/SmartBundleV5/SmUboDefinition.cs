/*
 * Holds UBO definition data as one string, Data.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmUboDefinition : SmBaseClass
    {
        public string Data { get; set; }
    }
}
