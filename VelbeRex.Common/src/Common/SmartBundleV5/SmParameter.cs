/*
 * Describes a parameter by id, domain, data type, kind and name, with a nature and with read-only
 * and formula flags.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmParameter : SmBaseClass
    {
        public string ParameterId { get; set; }
        public string ParameterDomain { get; set; }
        public string ParameterDataType { get; set; }
        public string ParameterKind { get; set; }
        /// <summary>
        /// Defaults to ParameterNature.Type; both flags below default to false.
        /// </summary>
        public ParameterNature ParameterNature { get; set; }
        public bool IsReadOnly { get; set; }   
        public bool IsDeterminedByFormula { get; set; }
        public string Name { get; set; }
    }
}
