/*
 * Holds one country code string, CodeIso, and nothing else.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmCountry : SmBaseClass
    {
        public string CodeIso { get; set; }
    }
}
