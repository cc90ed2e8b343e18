/*
 * Serializable file entry with name, string content and type, plus inherited base flags.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmBaseFile : SmBaseClass
    {
        public string Name { get; set; }
        public string Content { get; set; }
        public string Type { get; set; }
    }
}
