/*
 * Describes one variant value as XML. Identity and type are attributes; name, unit, value and
 * order, the lookup ids and codes, the CAD mapping strings and optional platform CAO data are
 * elements. The nullable integer lookups are kept out of the XML directly and travel through
 * string companions, which write nothing when the number is null and parse the text back on read.
 * Id is written only when positive. EditTypeCode has two companions, TypeCode and EditTypeCode,
 * and both read and write the same field.
 */
using System;
using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    [Serializable()]
    public class SMVariantValueDataV4 : SMBaseClass
    {
        /// <summary>
        /// _id starts at 0, which ShouldSerializeId treats as absent.
        /// </summary>
        private long _id = 0;
        private string _type;

        private string _name;
        private string _unit;
        private string _unit_code;
        private string _value;
        private string _order;

        //Lookups
        private int? _domainId;
        private string _domainCode;
        private string _domainName;
        private int? _propertyId;
        private string _propertyCode;
        private int? _editTypeCode;
        private int? _dataTypeCode;

        //CAD data:
        private string _cadClassificationName;
        private string _cadMappingKey;
        private string _cadPrivateData;
        private string _cadOldMappingKey;
        private string _cadOldPrivateData;
        private string _cadParameterGroup;
        private string _cadParameterTypeName;
        private string _cadValue;

        private SMPlatformSpecificCAOData _smPlaformCaoData;

        /// <summary>
        /// Id of property
        /// </summary>
        [XmlAttribute("Id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// XmlSerializer calls a public ShouldSerializeId method to decide whether to write Id. A
        /// value of 0 or below leaves the attribute out, while 42 writes Id="42". On read, a
        /// missing attribute leaves Id at 0.
        /// </summary>
        public bool ShouldSerializeId()
        {
            return _id > 0;
        }

        /// <summary>
        /// The variant type. Based on PropertyType.Type
        /// </summary>
        [XmlAttribute("Type")]
        public string Type { get { return _type; } set { _type = value; } }

        #region VariantValue Lookups
        /// <summary>
        /// Name of variant
        /// </summary>
        [XmlElement("Name")]
        public string Name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Unit of variant
        /// </summary>
        [XmlElement("Unit")]
        public string Unit { get { return _unit; } set { _unit = value; } }

        /// <summary>
        /// Unit Code of variant
        /// </summary>
        [XmlElement("UnitCode")]
        public string UnitCode { get { return _unit_code; } set { _unit_code = value; } }

        /// <summary>
        /// Value of variant
        /// </summary>
        [XmlElement("Value")]
        public string Value { get { return _value; } set { _value = value; } }

        /// <summary>
        /// List order
        /// </summary>
        [XmlElement("Order")]
        public string Order { get { return _order; } set { _order = value; } }

        /// <summary>
        /// DomainId
        /// </summary>
        [XmlIgnore()]
        public int? DomainId
        {
            get { return _domainId; }
            set { _domainId = value; }
        }

        /// <summary>
        /// DomainId
        /// </summary>
        [XmlElement("DomainId")]
        public string DomainIdAsText
        {
            // A null DomainId returns null, so no DomainId element is written; a value such as 7
            // is written as "7".
            get { return DomainId == null ? null : DomainId.ToString(); }
            // A null or empty string stores 0, not null, so an empty DomainId element reads back
            // as 0 and is later written as "0". Text that is not an integer, such as "abc", makes
            // int.Parse throw FormatException, and a number beyond the int range throws
            // OverflowException.
            set { DomainId = string.IsNullOrEmpty(value) ? 0 : int.Parse(value); }
        }

        /// <summary>
        /// DomainCode
        /// </summary>
        [XmlElement("DomainCode")]
        public string DomainCode { get { return _domainCode; } set { _domainCode = value; } }

        /// <summary>
        /// DomainName
        /// </summary>
        [XmlElement("DomainName")]
        public string DomainName { get { return _domainName; } set { _domainName = value; } }

        /// <summary>
        /// PropertyId
        /// </summary>
        [XmlIgnore()]
        public int? PropertyId
        {
            get { return _propertyId; }
            set { _propertyId = value; }
        }

        /// <summary>
        /// PropertyId
        /// </summary>
        [XmlElement("PropertyId")]
        public string PropertyIdAsText
        {
            get { return PropertyId == null ? null : PropertyId.ToString(); }
            // Same rule as DomainIdAsText: empty text becomes 0, and non-numeric text throws, so a
            // bad PropertyId aborts the whole read.
            set { PropertyId = string.IsNullOrEmpty(value) ? 0 : int.Parse(value); }
        }

        /// <summary>
        /// PropertyCode
        /// </summary>
        [XmlElement("PropertyCode")]
        public string PropertyCode { get { return _propertyCode; } set { _propertyCode = value; } }

        /// <summary>
        /// EditTypeCode
        /// </summary>
        [XmlIgnore()]
        public int? EditTypeCode
        {
            get { return _editTypeCode; }
            set { _editTypeCode = value; }
        }

        /// <summary>
        /// DataTypeCode
        /// </summary>
        [XmlIgnore()]
        public int? DataTypeCode
        {
            get { return _dataTypeCode; }
            set { _dataTypeCode = value; }
        }

        /// <summary>
        /// EditTypeCode
        /// </summary>
        [XmlElement("TypeCode")]
        public string EditTypeCodeAsTextPrevious
        {
            // TypeCode and the later EditTypeCode element both map onto EditTypeCode. Serializing
            // therefore writes the same number twice, and on read whichever of the two elements
            // comes last in the document sets the value.
            get { return EditTypeCode == null ? null : EditTypeCode.ToString(); }
            set { EditTypeCode = string.IsNullOrEmpty(value) ? 0 : int.Parse(value); }
        }

        /// <summary>
        /// DataTypeCode
        /// </summary>
        [XmlElement("DataTypeCode")]
        public string DataTypeCodeAsText
        {
            get { return DataTypeCode == null ? null : DataTypeCode.ToString(); }
            // DataTypeCode follows the same empty-to-0 and parse rules as the other lookup texts.
            set { DataTypeCode = string.IsNullOrEmpty(value) ? 0 : int.Parse(value); }
        }

        /// <summary>
        /// EditTypeCode
        /// </summary>
        [XmlElement("EditTypeCode")]
        public string EditTypeCodeAsText
        {
            get { return EditTypeCode == null ? null : EditTypeCode.ToString(); }
            // Example: reading TypeCode 3 and then EditTypeCode 5 leaves EditTypeCode at 5, and
            // writing then emits 5 under both names.
            set { EditTypeCode = string.IsNullOrEmpty(value) ? 0 : int.Parse(value); }
        }
        #endregion
        #region CAD Data

        /// <summary>
        /// CAD Classification Name
        /// </summary>
        [XmlElement("CAD_ClassificationName")]
        public string CAD_ClassificationName
        {
            // Each CAD_* property is a plain string passed through unchanged; a null one produces
            // no element.
            get { return _cadClassificationName; }
            set { _cadClassificationName = value; }
        }

        /// <summary>
        /// CAD Mapping Key
        /// </summary>
        [XmlElement("CAD_MappingKey")]
        public string CAD_MappingKey
        {
            get { return _cadMappingKey; }
            set { _cadMappingKey = value; }
        }

        /// <summary>
        /// CAD Private Data (Revit String)
        /// </summary>
        [XmlElement("CAD_PrivateData")]
        public string CAD_PrivateData
        {
            get { return _cadPrivateData; }
            set { _cadPrivateData = value; }
        }

        /// <summary>
        /// CAD Old Mapping Key
        /// </summary>
        [XmlElement("CAD_OldMappingKey")]
        public string CAD_OldMappingKey
        {
            // CAD_OldMappingKey and CAD_OldPrivateData are separate elements from CAD_MappingKey
            // and CAD_PrivateData; nothing in this class copies or compares values between the old
            // and current pairs.
            get { return _cadOldMappingKey; }
            set { _cadOldMappingKey = value; }
        }

        /// <summary>
        /// CAD Old Private Data (Revit String)
        /// </summary>
        [XmlElement("CAD_OldPrivateData")]
        public string CAD_OldPrivateData
        {
            get { return _cadOldPrivateData; }
            set { _cadOldPrivateData = value; }
        }

        /// <summary>
        /// CAD Parameter Group
        /// </summary>
        [XmlElement("CAD_ParameterGroup")]
        public string CAD_ParameterGroup
        {
            get { return _cadParameterGroup; }
            set { _cadParameterGroup = value; }
        }

        /// <summary>
        /// CAD Parameter Type Name
        /// </summary>
        [XmlElement("CAD_ParameterTypeName")]
        public string CAD_ParameterTypeName
        {
            get { return _cadParameterTypeName; }
            set { _cadParameterTypeName = value; }
        }

        /// <summary>
        /// CAD Value
        /// </summary>
        [XmlElement("CAD_Value")]
        public string CAD_Value
        {
            get { return _cadValue; }
            set { _cadValue = value; }
        }
        #endregion

        /// <summary>
        /// Additional platform specific CAO data information
        /// </summary>
        [XmlElement("PlatformSpecificCAOData")]
        public SMPlatformSpecificCAOData SMPlatformSpecificCAOData
        {
            // Optional nested object written as PlatformSpecificCAOData. The property shares its
            // type's name, and a null value is left out of the XML.
            get { return _smPlaformCaoData; }
            set { _smPlaformCaoData = value; }
        }
    }
}
