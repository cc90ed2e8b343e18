/*
 * Wraps one Revit parameter definition together with a VelbeRex property object that describes it.
 * The constructor creates that property through the global engine, tags it as instance or type,
 * and then fills its name, description, group and data type from the Revit definition. Subclasses
 * supply the actual value writing. The concrete SetValue overload turns an incoming creation
 * property into a display string and a raw value, and then hands both to the abstract
 * SetValue(string, string, FamilyType).
 */
using System;
using Autodesk.Revit.DB;
using SharedTorveLor;


namespace VelbeRex.Revit.Addin
{
    public abstract class BaseRevitParameter
    {
        public abstract void SetValue(string inStringValue, string inValue, Autodesk.Revit.DB.FamilyType inFamilyType);

        public abstract void SetValueFromTypeCatalog(double internalValue, string stringValue);

        public abstract void InitializeValues();

        public abstract void Rename(string inSharedParameterFileName, string inNewName);

        /// <summary>
        /// Specific Value Setter when set with VelbeRexDefaultParameter
        /// VelbeRexDefaultParameter.Name != Revit Parameter.Definition.Name
        /// Otherwise same as SetValue(inVelbeRexProperty ...)
        /// </summary>
        public abstract void SetValue(VelbeRexDefaultParameter inVelbeRexDefaultParameter, string inValue, FamilyType inFamilyType);


        /// <summary>
        /// The property is created before InitBACPropertyWithRvtDefinition runs, because that
        /// method writes into it. The instance/type flag is stored both on this object and as
        /// custom data on the property.
        /// </summary>
        public BaseRevitParameter(Document inRvtDocument, Definition inRvtDefinition, bool inIsInstanceParameter, BaseRevitObject inRevitObject)
        {
            this.RvtDocument = inRvtDocument;
            this.IsInstanceParameter = inIsInstanceParameter;
            this.RevitObject = inRevitObject;

            this.VelbeRexProperty = GlobalApplication.sBacEngineMgr.CreationTools.CreateBACObjectProperty();
            this.VelbeRexProperty.PlatformSpecificCAOData.AddCustomData(ParametersMgr.sParamIsInstancePlatformSpecificCAODataName, inIsInstanceParameter ? ParametersMgr.sParamIsInstanceName : ParametersMgr.sParamIsTypeName);

            this.InitBACPropertyWithRvtDefinition(inRvtDefinition);

        }
        public abstract BaseRevitParameter MakeCopy(string inRvtTypeName);

        /// <summary>
        /// Copies the definition's name, parameter group (as the raw enum name and as its localized
        /// label) and data type onto the property. A description is copied only for an
        /// ExternalDefinition; other definitions leave it unchanged.
        /// </summary>
        protected void InitBACPropertyWithRvtDefinition(Definition inRvtDefinition)
        {
            this.VelbeRexProperty.Name = inRvtDefinition.Name;
            if (inRvtDefinition is ExternalDefinition)
                this.VelbeRexProperty.CAODescription = (inRvtDefinition as ExternalDefinition).Description;
            this.VelbeRexProperty.CAOParameterGroupName = inRvtDefinition.ParameterGroup.ToString();
            this.VelbeRexProperty.CAOParameterLocalisedGroupName = LabelUtils.GetLabelFor(inRvtDefinition.ParameterGroup);

            this.VelbeRexProperty.CAOTypeName = ParametersMgr.ParameterTypeToSharedString(inRvtDefinition.GetDataType());
            this.VelbeRexProperty.CAOParameterLocalisedGroupName = LabelUtils.GetLabelFor(inRvtDefinition.ParameterGroup);
        }

        /// <summary>
        /// Maps the Revit storage type to the VelbeRex data type: Double becomes numerical, Integer
        /// becomes integer and String becomes string. Every other storage type, such as ElementId
        /// or None, becomes undefined.
        /// </summary>
        protected VelbeRex.BACObjectProperty.EDataType RvtToBACDataType(StorageType inRvtStorageType)
        {
            if (inRvtStorageType == StorageType.Double)
            {
                return VelbeRex.BACObjectProperty.EDataType.kDTNumerical;
            }
            else if (inRvtStorageType == StorageType.Integer)
            {
                return VelbeRex.BACObjectProperty.EDataType.kDTInteger;
            }
            else if (inRvtStorageType == StorageType.String)
            {
                return VelbeRex.BACObjectProperty.EDataType.kDTString;
            }

            return VelbeRex.BACObjectProperty.EDataType.kDTUndefined;
        }

        // pointer to the associated revit object
        public BaseRevitObject RevitObject { get; set; }

        // pointer to the revit document
        public Document RvtDocument { get; set; }

        // velberex info
        //
        public VelbeRex.BACObjectProperty VelbeRexProperty { get; set; }

        // Revit info
        //
        public Definition RvtDefinition { get; set; }
        public bool IsInstanceParameter { get; set; }

        public ElementId RvtId { get; set; }

        // the wrapped Revit parameter: a Parameter, or a FamilyParameter in a family document
        public virtual object FamilyParameter { get { return null; } }

        /// <summary>
        /// A null incoming value becomes an empty string. Unless forceValue is set, nothing is
        /// written when the wrapped property is formula-driven or read-only.
        /// </summary>
        public void SetValue(VelbeRex.BACObjectCreation.Property inVelbeRexProperty, FamilyType inFamilyType, bool forceValue = false)
        {
            string lValue = "";
            if (inVelbeRexProperty.Value != null)
                lValue = inVelbeRexProperty.Value;
            if (!forceValue) // we should not modify the ReadOnly parameter
            {
                if (this.VelbeRexProperty.IsDeterminedByFormula || this.VelbeRexProperty.IsReadOnly)
                {
                    return;
                }
            }
            // Dashes and spaces become dots for this key, so "23-13 11" becomes "23.13.11".
            if (inVelbeRexProperty.MappingKey == "OMNICLASS_CODE")
            {
                lValue = lValue.Replace("-", ".").Replace(" ", ".");
            }

            string lStringValue = "";
            switch (inVelbeRexProperty.DataType)
            {
                // A comma decimal separator is normalised, so "1,5" becomes "1.5" for both strings
                // passed on.
                case VelbeRex.BACObjectProperty.EDataType.kDTNumerical:
                    // ensure decimal separator is '.'
                    lValue = lValue.Replace(',', '.');
                    lStringValue = lValue;
                    break;
                case VelbeRex.BACObjectProperty.EDataType.kDTString:
                    lStringValue = lValue;
                    break;
                // The comparison ignores case and uses the original Value, so "TRUE" gives "1",
                // while "no", an empty value or null gives "0".
                case VelbeRex.BACObjectProperty.EDataType.kDTBoolean:
                    if (string.Compare(inVelbeRexProperty.Value, "true", true) == 0)
                    {
                        lStringValue = "1";
                    }
                    else
                    {
                        lStringValue = "0";
                    }
                    break;
                // Other data types pass the original Value through unchanged, which can be null,
                // while lValue holds the null-safe copy.
                default:
                    lStringValue = inVelbeRexProperty.Value;
                    break;
            }
            this.SetValue(lStringValue, lValue, inFamilyType);
        }

    }
}
