/*
 * Binds a property or parameter to per-language SmValue entries and reads or writes them by
 * language code. Reads look for an exact code match and fall back to the first entry; writes
 * update the matching entry or append a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmVariantValue : SmBaseClass
    {
        public SmProperty Property { get; set; }
        public SmParameter Parameter { get; set; }
        public SmParameter OriginParameter { get; set; }

        /// <summary>
        /// Returns null when Values is empty. The fallback also applies when the matching entry's
        /// Value is null: with [{en,"A"},{de,null}], Get("de") returns "A".
        /// </summary>
        public string Get(string languageCode)
        {
            var value = this.Values.FirstOrDefault(x => x.LanguageCode == languageCode)?.Value;

            return value ?? this.Values.FirstOrDefault()?.Value;
        }

        /// <summary>
        /// Unlike Get, this falls back only when no entry matches, so a matching entry with a null
        /// DisplayValue gives null.
        /// </summary>
        public string GetDisplayValueForLanguageOrDefault(string userLanguage)
        {
            var smValue = this.Values.FirstOrDefault(x => x.LanguageCode == userLanguage);

            if (smValue == null)
            {
                smValue = this.Values.FirstOrDefault();
            }

            return smValue?.DisplayValue;
        }

        /// <summary>
        /// Codes are compared with ==, so matching is case-sensitive. An existing entry gets only
        /// its Value replaced and keeps its DisplayValue; a new entry has both set to the name and
        /// is appended.
        /// </summary>
        public void Set(string smvariantName, string languageCode)
        {
            var isSameLanguageCode = true;

            var smvalue = this.Values.FirstOrDefault(x => x.LanguageCode == languageCode);

            if (smvalue == null)
            {
                isSameLanguageCode = false;
                smvalue = new SmValue
                {
                    LanguageCode = languageCode,
                    DisplayValue = smvariantName,
                    Value = smvariantName
                };
            }

            smvalue.Value = smvariantName;

            if (!isSameLanguageCode)
            {
                this.Values.Add(smvalue);
            }
        }

        public List<SmValue> Values { get; set; } = new List<SmValue>();
    }
}
