/*
 * Describes a property: Guid, Id, code and name, its unit and domain, type codes, nature, and
 * read-only and formula flags.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmProperty : SmBaseClass
    {
        /// <summary>
        /// Guid.Empty unless set.
        /// </summary>
        public Guid Guid { get; set; }
        public int Id { get; set; }
        public SmUnit Unit { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public SmDomain Domain { get; set; }
        /// <summary>
        /// Both codes are nullable, so null means the code was not given, which is distinct from
        /// code 0.
        /// </summary>
        public int? EditTypeCode { get; set; }
        public int? DataTypeCode { get; set; }
        public ParameterNature Nature { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsDeterminedByFormula { get; set; }
    }
}
