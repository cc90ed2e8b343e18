/*
 * Refers to a company by Id, with a type whose default is Manufacturer.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmCompany : SmBaseClass
    {
        public SmCompanyType Type { get; set; }
        public int Id { get; set; }
    }
}
