/*
 * Describes the authoring software and the model's identifiers within it: ids, classification and
 * host, UBO data and CAD attributes.
 */
using System;
using System.Collections.Generic;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmSoftware : SmBaseClass
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string CadId { get; set; }
        public string CadDocumentId { get; set; }
        public string CadObjectId { get; set; }
        public string CadClassification { get; set; }
        public string CadHost { get; set; }
        /// <summary>
        /// SmModel also has UboKind and UboDefinition; the two pairs are separate properties and
        /// are not linked.
        /// </summary>
        public string UboKind { get; set; }
        public SmUboDefinition UboDefinition { get; set; }
        /// <summary>
        /// Starts empty, so attributes can be added straight away; each one is a name and value
        /// pair.
        /// </summary>
        public List<SmCadAttribute> CadAttributes { get; set; } = new List<SmCadAttribute>();
    }
}
