/*
 * Names and describes something in one language, with a flag that marks the default definition.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmDefinition : SmBaseClass
    {
        public string Name { get; set; }
        public string LanguageCode { get; set; }
        public string Description { get; set; }
        public bool IsDefault { get; set; }

        /// <summary>
        /// Follows the ShouldSerialize{Property} pattern that XmlSerializer and Json.NET honour:
        /// IsDefault is written only when LanguageCode is non-null, so a definition without a
        /// language leaves the flag out.
        /// </summary>
        public bool ShouldSerializeIsDefault()
        {
            return this.LanguageCode != null;
        }
    }
}
