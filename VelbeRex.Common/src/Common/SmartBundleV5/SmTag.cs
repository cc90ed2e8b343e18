/*
 * A tag with only a name; SmContentManagement.Tags lists these.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmTag : SmBaseClass
    {
        public string Name { get; set; }
    }
}
