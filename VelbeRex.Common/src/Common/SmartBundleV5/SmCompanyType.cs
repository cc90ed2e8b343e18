/*
 * Serializable enum of company roles; Manufacturer is the default value 0.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public enum SmCompanyType
    {
        Manufacturer,
        ContentPartner,
        SoftwarePartner
    }
}
