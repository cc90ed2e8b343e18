/*
 * A named URL, with both parts kept as plain strings.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmLink : SmBaseClass
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
