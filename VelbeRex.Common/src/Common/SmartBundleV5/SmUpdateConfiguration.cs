/*
 * Chooses an UpdateType for each content area: variants, tags, classifications, photos, documents,
 * files and management cloud.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmUpdateConfiguration : SmBaseClass
    {
        /// <summary>
        /// Every setting is UpdateType.Full, the enum's 0 value, unless set.
        /// </summary>
        public UpdateType VariantUpdateConfiguration { get; set; }
        public UpdateType TagUpdateConfiguration { get; set; }
        public UpdateType ClassificationUpdateConfiguration { get; set; }
        public UpdateType PhotoUpdateConfiguration { get; set; }
        public UpdateType DocumentUpdateConfiguration { get; set; }
        public UpdateType FileUpdateConfiguration { get; set; }
        public UpdateType ManagementCloudUpdateConfiguration { get; set; }
    }
}
