/*
 * XML-serializable group of IFC property data: property set names, property name, description,
 * property type, data type and a list of values. Both list getters create an empty list on first
 * read, so callers never see null. Without ShouldSerialize methods here, those lists are read
 * through their getters when writing, so empty IFC_PropertySetNames and IFC_Values wrapper
 * elements still appear, unlike in SMVariantValueData.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
	[Serializable]
	public class SMVariantValueIFC : SMBaseClass
	{
		/// <summary>
		/// Only the two lists get lazy creation. The string fields stay null until set, and a null
		/// one is left out of the XML.
		/// </summary>
		private List<string> _ifc_property_set_names;
		private string _ifc_property_name;
		private string _ifc_property_description;
		private string _ifc_property_type;
		private string _ifc_data_type;
		private List<string> _ifc_values;

		[XmlArray("IFC_PropertySetNames")]
		[XmlArrayItem("IFC_PropertySetName")]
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
		[XmlElement("IFC_PropertyName")]
		public string IFC_PropertyName
        {
            get
            {
                return _ifc_property_name;
            }

            set { _ifc_property_name = value; }
        
        }
        [XmlElement("IFC_PropertyDescription")]
        public string IFC_PropertyDescription
        {
            get
            {
                return _ifc_property_description;
            }

            set { _ifc_property_description = value; }

        }
        [XmlElement("IFC_PropertyType")]
        public string IFC_PropertyType
        {
            get
            {
                return _ifc_property_type;
            }

            set { _ifc_property_type = value; }

        }
        [XmlElement("IFC_DataType")]
        public string IFC_DataType
        {
            get
            {
                return _ifc_data_type;
            }

            set { _ifc_data_type = value; }

        }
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
	}
}
