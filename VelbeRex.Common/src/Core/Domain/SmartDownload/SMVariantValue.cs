namespace VelbeRex.Core.Domain.SmartDownload
{
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// One property value. A value can hold a VELBEREX part and an IFC part, each optional, plus
    /// any number of data entries.
    /// </summary>
    [System.Serializable]
    public class SMVariantValue : SMBaseClass
    {
        #region Fields

        private SMVariantValueBIM _sm_variant_value_bim;
        private SMVariantValueIFC _sm_variant_value_ifc;
        private List<SMVariantValueData> _propertiesData;
        private string _type;
        private bool _isReadOnly;
        private bool _isDeterminedByFormula;

        #endregion

        #region Properties

        [XmlAttribute(@"Type")]
        public string Type
        {
            get => this._type;
            set => this._type = value;
        }

        [XmlAttribute(@"IsReadOnly")]
        public bool IsReadOnly
        {
            get => this._isReadOnly;
            set => this._isReadOnly = value;
        }

        [XmlAttribute(@"IsDeterminedByFormula")]
        public bool IsDeterminedByFormula
        {
            get => this._isDeterminedByFormula;
            set => this._isDeterminedByFormula = value;
        }

        /// <summary>
        /// The element is named PropertyVELBEREX while the field is typed SMVariantValueBIM.
        /// Renaming either one changes the XML contract.
        /// </summary>
        [XmlElement(@"PropertyVELBEREX")]
        public SMVariantValueBIM PropertyVELBEREX
        {
            get => this._sm_variant_value_bim;
            set => this._sm_variant_value_bim = value;
        }

        /// <summary>
        /// XmlSerializer calls this by name, and it leaves the element out when the part is null.
        /// </summary>
        public bool ShouldSerializePropertyVELBEREX()
        {
            return this._sm_variant_value_bim != null;
        }

        [XmlElement(@"PropertyIFC")]
        public SMVariantValueIFC PropertyIFC
        {
            get => this._sm_variant_value_ifc;
            set => this._sm_variant_value_ifc = value;
        }

        /// <summary>
        /// Same as for PropertyVELBEREX. When no IFC part is set, the element is left out.
        /// </summary>
        public bool ShouldSerializePropertyIFC()
        {
            return this._sm_variant_value_ifc != null;
        }

        /// <summary>
        /// XmlElement on a list writes each item as a sibling PropertyData element with no wrapper.
        /// Reading the property creates the list, so a null list is never exposed.
        /// </summary>
        [XmlElement(@"PropertyData")]
        public List<SMVariantValueData> PropertiesData
        {
            get => this._propertiesData = this._propertiesData ?? new List<SMVariantValueData>();
            set => this._propertiesData = value;
        }


        #endregion
    }
}
