/*
 * XML-serializable record for one BIM variant value: identity, name, unit, value, domain and
 * property references, and CAD mapping fields. Nullable integers are marked XmlIgnore and reach
 * the XML through string "AsText" twins. XmlSerializer leaves out a null string element, so an
 * unset number writes no element. On reading, an element sets the integer, but an empty element
 * gives 0 rather than null.
 */
using System;
using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
	[Serializable]
	public class SMVariantValueBIM : SMBaseClass
	{
		/// <summary>
		/// Id is a non-nullable long with no ShouldSerialize method, so the Id attribute is always
		/// written, as 0 when never set.
		/// </summary>
		private long _id;
		[XmlAttribute("Id")]
		public long Id
		{
			get { return _id; }
			set { _id = value; }
		}

		private string _name;
		[XmlElement("Name")]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		private string _unit;
		[XmlElement("Unit")]
		public string Unit
		{
			get { return _unit; }
			set { _unit = value; }
		}

		private string _unit_code;
		[XmlElement("UnitCode")]
		public string UnitCode
		{
			get { return _unit_code; }
			set { _unit_code = value; }
		}

		private string _value;
		[XmlElement("Value")]
		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		private int? _order;
		[XmlIgnore]
		public int? Order
		{
			get { return _order; }
			set { _order = value; }
		}
        /// <summary>
        /// The getter returns Order as text, or null when Order is unset. The setter uses
        /// Int32.Parse: "7" gives 7 and "" gives 0, while "7.5" or "abc" throws FormatException and
        /// "99999999999" throws OverflowException. XmlSerializer reports either of these as an
        /// InvalidOperationException during deserialization.
        /// </summary>
        [XmlElement("Order")]
        public string OrderAsText
        {
            get
            {
                if (Order == null)
                    return null;
                return Order.ToString();
            }
            set { Order = !String.IsNullOrEmpty(value) ? Int32.Parse(value) : 0; }
        }

		private int? _domainId;
		[XmlIgnore]
		public int? DomainId
		{
			get { return _domainId; }
			set { _domainId = value; }
		}
		/// <summary>
		/// Same null-to-absent and empty-to-0 handling as OrderAsText, applied to DomainId.
		/// </summary>
		[XmlElement("DomainId")]
		public string DomainIdAsText
		{
			get
			{
				if (DomainId == null)
					return null;
				return DomainId.ToString();
			}
			set { DomainId = !String.IsNullOrEmpty(value) ? Int32.Parse(value) : 0; }
		}
		private string _domainCode;
		[XmlElement("DomainCode")]
		public string DomainCode
		{
			get { return _domainCode; }
			set { _domainCode = value; }
		}

		private string _domainName;
		[XmlElement("DomainName")]
		public string DomainName
		{
			get { return _domainName; }
			set { _domainName = value; }
		}

		private string _propertyCode;
		[XmlElement("PropertyCode")]
		public string PropertyCode
		{
			get { return _propertyCode; }
			set { _propertyCode = value; }
		}

		private int? _editTypeCode;
		[XmlIgnore]
		public int? EditTypeCode
		{
			get { return _editTypeCode; }
			set { _editTypeCode = value; }
		}
		private int? _dataTypeCode;
		[XmlIgnore]
		public int? DataTypeCode
		{
			get { return _dataTypeCode; }
			set { _dataTypeCode = value; }
		}
		/// <summary>
		/// The element name is TypeCode, not EditTypeCode, so XML for this class carries the edit
		/// type under TypeCode.
		/// </summary>
		[XmlElement("TypeCode")]
		public string EditTypeCodeAsText
		{
            get
            {
                if (EditTypeCode == null)
                    return null;
                return EditTypeCode.ToString();
            }
            set { EditTypeCode = !String.IsNullOrEmpty(value) ? Int32.Parse(value) : 0; }

		}
		/// <summary>
		/// Returns true only when DataTypeCode holds a value. DataTypeCodeAsText already yields
		/// null in the opposite case, which keeps the DataTypeCode element out of the output.
		/// </summary>
		public bool ShouldSerializeDataTypeCode()
		{
			return DataTypeCode != null;
		}
		[XmlElement("DataTypeCode")]
		public string DataTypeCodeAsText
		{
			get
			{
				if (DataTypeCode == null)
					return null;
				return DataTypeCode.ToString();
			}
			set { DataTypeCode = !String.IsNullOrEmpty(value) ? Int32.Parse(value) : 0; }

		}

		private int? _propertyId;
		[XmlIgnore]
		public int? PropertyId
		{
			get { return _propertyId; }
			set { _propertyId = value; }
		}
		/// <summary>
		/// Same conversion as the other AsText properties, for PropertyId: null writes no element,
		/// empty text reads as 0, and non-numeric text fails deserialization.
		/// </summary>
		[XmlElement("PropertyId")]
		public string PropertyIdAsText
		{
			get
			{
				if (PropertyId == null)
					return null;
				return PropertyId.ToString();
			}
			set { PropertyId = !String.IsNullOrEmpty(value) ? Int32.Parse(value) : 0; }
		}

		/// <summary>
		/// CAD_ properties are plain strings passed through unchanged, each under an element of the
		/// same name; a null one is left out of the XML.
		/// </summary>
		private string _cadClassificationName;
		[XmlElement("CAD_ClassificationName")]
		public string CAD_ClassificationName
		{
			get { return _cadClassificationName; }
			set { _cadClassificationName = value; }
		}
		
		private string _cadMappingKey;
		[XmlElement("CAD_MappingKey")]
		public string CAD_MappingKey
		{
			get { return _cadMappingKey; }
			set { _cadMappingKey = value; }
		}

		private string _cadPrivateData;
		[XmlElement("CAD_PrivateData")]
		public string CAD_PrivateData
		{
			get { return _cadPrivateData; }
			set { _cadPrivateData = value; }
		}

		private string _cadOldMappingKey;
		[XmlElement("CAD_OldMappingKey")]
		public string CAD_OldMappingKey
		{
			get { return _cadOldMappingKey; }
			set { _cadOldMappingKey = value; }
		}
		
		private string _cadOldPrivateData;
		[XmlElement("CAD_OldPrivateData")]
		public string CAD_OldPrivateData
		{
			get { return _cadOldPrivateData; }
			set { _cadOldPrivateData = value; }
		}

		private string _cadParameterGroup;
		[XmlElement("CAD_ParameterGroup")]
		public string CAD_ParameterGroup
		{
			get { return _cadParameterGroup; }
			set { _cadParameterGroup = value; }
		}
		private string _cadParameterTypeName;
		[XmlElement("CAD_ParameterTypeName")]
		public string CAD_ParameterTypeName
		{
			get { return _cadParameterTypeName; }
			set { _cadParameterTypeName = value; }
		}
		private string _cadValue;
		[XmlElement("CAD_Value")]
		public string CAD_Value
		{
			get { return _cadValue; }
			set { _cadValue = value; }
		}
	}
}
