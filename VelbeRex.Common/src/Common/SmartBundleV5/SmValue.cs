/*
 * One language's value and display value; SmVariantValue.Values holds these entries.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmValue : SmBaseClass
    {
        public string Value { get; set; }
        public string DisplayValue { get; set; }
        public string LanguageCode { get; set; }
    }
}
