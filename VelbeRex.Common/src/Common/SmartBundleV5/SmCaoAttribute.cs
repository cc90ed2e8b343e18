/*
 * Host and classification strings, listed in SmModel.CaoAttributes; unlike its siblings it has no
 * base class.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmCaoAttribute
    {
        public string Host { get; set; }
        public string Classification { get; set; }
    }
}
