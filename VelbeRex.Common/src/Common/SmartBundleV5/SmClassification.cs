/*
 * Ties a classification, by Id and name, to one SmClassificationNode, and carries IFC export
 * settings as plain strings.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmClassification : SmBaseClass
    {
        public int ClassificationId { get; set; }
        public string ClassificationName { get; set; }
        /// <summary>
        /// Null until assigned; the node carries its own Id and Name.
        /// </summary>
        public SmClassificationNode Node { get; set; }
        public string IfcExportAs { get; set; }
        public string IfcExportType { get; set; }
    }
}
