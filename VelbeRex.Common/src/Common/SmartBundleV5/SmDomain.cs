/*
 * Domain with a code and name; Id is nullable, so an absent id stays null rather than 0.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmDomain : SmBaseClass
    {
        public int? Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
