/*
 * Maps a parameter, by name, to content of a given type; all three are kept as strings.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmParameterMapping : SmBaseClass
    {
        public string Type { get; set; }
        public string Content { get; set; }
        public string Name { get; set; }
    }
}
