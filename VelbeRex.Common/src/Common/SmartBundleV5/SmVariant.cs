/*
 * A named variant with an Id, links to other variants, and its values; both lists start empty, so
 * they are not null unless reassigned.
 */
using System;
using System.Collections.Generic;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmVariant : SmBaseClass
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<SmLinkedVariant> LinkedVariants { get; set; } = new List<SmLinkedVariant>();
        public List<SmVariantValue> VariantValues { get; set; } = new List<SmVariantValue>();
    }
}
