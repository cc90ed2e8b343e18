/*
 * XML-serializable variant value record. It carries the same kinds of fields as SMVariantValueBIM
 * and the IFC fields of SMVariantValueIFC, plus a type, tag, nature, TypeId, VelbeRex property
 * identifiers and platform-specific CAO data. ShouldSerialize methods, which XmlSerializer finds
 * by name, keep the output lean. Id and VelbeRexPropertyId appear only when greater than zero, and
 * the two IFC lists only when they hold items. Nullable integers again travel through string
 * "AsText" properties that write nothing when null and read an empty element as 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using VelbeRex.Common.SmartBundleV5;

namespace VelbeRex.Core.Domain.SmartDownload
{
	[Serializable]
	public class SMVariantValueData : SMBaseClass
	{
		/// <summary>
		/// ShouldSerializeId writes the Id attribute only when Id is above 0, so 0 or a negative Id
		/// leaves it out. A missing attribute reads back as 0.
		/// </summary>
		private long _id;
		[XmlAttribute("Id")]
		public long Id
		{
			get { return _id; }
			set { _id = value; }
		}
		public bool ShouldSerializeId()
		{
			return _id > 0;
		}
		/// <summary>
		/// Type is an XML attribute rather than an element, and a null value leaves it out.
		/// </summary>
		private string _type;
		[XmlAttribute("Type")]
		public string Type
		{
			get { return _type; }
			set { _type = value; }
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

		/// <summary>
		/// Unlike in SMVariantValueBIM, Order is kept as raw text. A value such as "abc"
		/// deserializes without error and reaches callers unchanged.
		/// </summary>
		private string _order;
		[XmlElement("Order")]
		public string Order
		{
			get { return _order; }
			set { _order = value; }
		}

		private int? _domainId;
		[XmlIgnore]
		public int? DomainId
		{
			get { return _domainId; }
			set { _domainId = value; }
		}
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
		/// Both this property and EditTypeCodeAsText wrap EditTypeCode. Writing emits the same
		/// number in a TypeCode element and in an EditTypeCode element. Reading sets EditTypeCode
		/// once per element found, so if they differ, the one read last wins. Removing either
		/// property would leave EditTypeCode unset for XML that uses only that element name.
		/// </summary>
		[XmlElement("TypeCode")]
		public string EditTypeCodeAsTextPrevious
		{
			get
			{
				if (EditTypeCode == null)
					return null;
				return EditTypeCode.ToString();
			}
			set { EditTypeCode = !String.IsNullOrEmpty(value) ? Int32.Parse(value) : 0; }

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

		[XmlElement("EditTypeCode")]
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
		/// The getter creates an empty list on first access, so callers never get null.
		/// ShouldSerializeIFC_PropertySetNames checks the backing field directly, so a null or
		/// empty list stays out of the XML. IsNullable on the item attribute writes a null entry as
		/// an element marked xsi:nil instead of dropping it.
		/// </summary>
		private List<string> _ifc_property_set_names;
		[XmlArray("IFC_PropertySetNames", IsNullable = true)]
		[XmlArrayItem("IFC_PropertySetName", IsNullable = true)]
		public List<string> IFC_PropertySetNames
        {
            get
            {
                if (_ifc_property_set_names == null)
                {
                    _ifc_property_set_names = new List<string>();
                }
                return _ifc_property_set_names;
            }

            set { _ifc_property_set_names = value; }
        }
		public bool ShouldSerializeIFC_PropertySetNames()
		{
			return _ifc_property_set_names != null && _ifc_property_set_names.Any();
		}

		private string _ifc_property_name;
		[XmlElement("IFC_PropertyName")]
		public string IFC_PropertyName
        {
            get
            {
                return _ifc_property_name;
            }

            set { _ifc_property_name = value; }
        
        }
        private string _ifc_property_description;
        [XmlElement("IFC_PropertyDescription")]
        public string IFC_PropertyDescription
        {
            get
            {
                return _ifc_property_description;
            }

            set { _ifc_property_description = value; }

        }
        private string _ifc_property_type;
        [XmlElement("IFC_PropertyType")]
        public string IFC_PropertyType
        {
            get
            {
                return _ifc_property_type;
            }

            set { _ifc_property_type = value; }

        }
        private string _ifc_data_type;
        [XmlElement("IFC_DataType")]
        public string IFC_DataType
        {
            get
            {
                return _ifc_data_type;
            }

            set { _ifc_data_type = value; }

        }
		/// <summary>
		/// Uses the same lazy creation as IFC_PropertySetNames, and ShouldSerializeIFC_Values
		/// likewise omits the wrapper element when the list is null or empty.
		/// </summary>
		private List<string> _ifc_values;
		[XmlArray("IFC_Values")]
		[XmlArrayItem("IFC_Value")]
		public List<string> IFC_Values
        {
            get
            {
                if (_ifc_values == null)
                {
                    _ifc_values = new List<string>();
                }
                return _ifc_values;
            }

            set { _ifc_values = value; }

        }
		public bool ShouldSerializeIFC_Values()
		{
			return _ifc_values != null && _ifc_values.Any();
		}

        private string _tag;
        [XmlElement("Tag")]
        public string Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        /// <summary>
        /// This is written only when above 0, through ShouldSerializeVelbeRexPropertyId.
        /// VelbeRexPropertyCode has no such check and is left out only when null.
        /// </summary>
        private int _velbeRexPropertyId;
        [XmlElement("VelbeRexPropertyId")]
        public int VelbeRexPropertyId
        {
            get { return _velbeRexPropertyId; }
            set { _velbeRexPropertyId = value; }
        }
	    public bool ShouldSerializeVelbeRexPropertyId()
		{
			return _velbeRexPropertyId > 0;
		}

        private string _velbeRexPropertyCode;
		[XmlElement("VelbeRexPropertyCode")]
        public string VelbeRexPropertyCode
        {
            get { return _velbeRexPropertyCode; }
            set { _velbeRexPropertyCode = value; }
        }

		private string _nature;
        [XmlElement("Nature")]
        public string Nature
        {
            get { return _nature; }
            set { _nature = value; }
        }

        /// <summary>
        /// TypeId has no ShouldSerialize method, so it is always written, as TypeId="0" when never
        /// set.
        /// </summary>
        private int _typeId;
        [XmlAttribute("TypeId")]
        public int TypeId
        {
            get { return _typeId; }
            set { _typeId = value; }
        }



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
		private string _cadDisplayValue;
		[XmlElement("CAD_DisplayValue")]
		public string CAD_DisplayValue
		{
			get { return _cadDisplayValue; }
			set { _cadDisplayValue = value; }
		}

		/// <summary>
		/// Written as a child element named PlatformSpecificCAOData; a null value writes nothing.
		/// </summary>
		private SMPlatformSpecificCAOData _smPlaformCaoData;
		[XmlElement("PlatformSpecificCAOData")]
		public SMPlatformSpecificCAOData SMPlatformSpecificCAOData
		{
			get { return _smPlaformCaoData; }
			set { _smPlaformCaoData = value; }
		}

		private int? _propertyId;
		[XmlIgnore]
		public int? PropertyId
		{
			get { return _propertyId; }
			set { _propertyId = value; }
		}
		/// <summary>
		/// Same handling as the other AsText properties: null writes no element, empty text reads
		/// as 0, and non-numeric text fails deserialization.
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
	}
}
