/*
 * Name and value of a parameter together with a CaoName; SmModel holds these in CaoParameters.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmCaoParameter : SmBaseClass
    {
        public string CaoName { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
