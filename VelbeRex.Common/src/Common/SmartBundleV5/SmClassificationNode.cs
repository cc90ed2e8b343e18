/*
 * Identifies a classification node by integer Id and Name; SmClassification.Node points here.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmClassificationNode : SmBaseClass
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
