/*
 * Wraps one Revit parameter of a system family element or type so the rest of the add-in can read
 * and write it through BaseRevitParameter. The constructor derives a mapping key from the kind of
 * parameter: the GUID for shared ones, the enum name for built-in ones, otherwise the definition
 * name. It lets BACSchemaFamilyParameterMapping override that key and the property id, sets the
 * data type and read-only flag, then copies the current value into VelbeRexProperty. SetValue
 * tries Revit's own string parsing first and falls back to typed writes, compared against the
 * cached InternalValue. MakeCopy finds the same-named parameter on another element type of the
 * same category.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace VelbeRex.Revit.Addin
{
    public class SystemFamilyRevitParameter : BaseRevitParameter
    {
        /// <summary>
        /// Also returned, as an object, by the FamilyParameter property.
        /// </summary>
        public  Parameter mRvtParameter;
        public override object FamilyParameter { get { return mRvtParameter; } }
        /// <summary>
        /// Kept so InitializeValues can resolve ElementId values to element names.
        /// </summary>
        private readonly  Document mRvtDocument;

          public SystemFamilyRevitParameter(Document inRvtDocument,
                                            Parameter inRvtParameter,
                                            bool inIsInstanceParameter,
                                            BaseRevitObject inRevitObject) : base(inRvtDocument, inRvtParameter.Definition, inIsInstanceParameter, inRevitObject)
        {
              mRvtParameter = inRvtParameter;
              mRvtDocument = inRvtDocument;
              RvtDefinition = mRvtParameter.Definition;
              RvtId = mRvtParameter.Id;
              string locParamType;
              // GetMappingKey also reports the kind of parameter through its out argument; it is
              // stored as platform-specific data so later code can tell shared, built-in and
              // project parameters apart.
              VelbeRexProperty.MappingKey = GetMappingKey(inRvtParameter, out locParamType);
              VelbeRexProperty.PlatformSpecificCAOData.AddCustomData(ParametersMgr.sParamTypePlatformSpecificCAODataName, locParamType);

              string locMappingKey = "";
              string lBACPropId = "";
              // The lookup is keyed on the raw key just computed; an empty result leaves the
              // derived key or property id as it was.
              BACSchemaFamilyParameterMapping.Get(inRvtDocument, VelbeRexProperty.MappingKey, ref locMappingKey, ref lBACPropId);
              if (!string.IsNullOrEmpty(locMappingKey))
              {
                  VelbeRexProperty.MappingKey = locMappingKey;
              }
              if (!string.IsNullOrEmpty(lBACPropId))
              {
                  VelbeRexProperty.BACPropertyId = lBACPropId;
              }

              VelbeRexProperty.DataType = RvtToBACDataType(inRvtParameter.StorageType);

              VelbeRexProperty.EditType = BACObjectProperty.EEditType.kETInputData;
              VelbeRexProperty.IsDeterminedByFormula = false;
              // ElementId parameters are marked read-only even when Revit reports them as
              // writable.
              if(inRvtParameter.IsReadOnly || inRvtParameter.StorageType == StorageType.ElementId)
              {
                  VelbeRexProperty.IsReadOnly = true;
              }
              // Runs last because it reads mRvtParameter and mRvtDocument, both assigned above.
              InitializeValues();
        }
        public override void InitializeValues()
        {
            // A parameter with no value leaves InternalValue and DisplayValue untouched.
            if (mRvtParameter.HasValue)
            {
                switch (mRvtParameter.StorageType)
                {
                    case StorageType.Double:
                        // AsDouble gives the number in Revit internal units, formatted with the
                        // current culture; the unit-formatted text goes to DisplayValue below.
                        VelbeRexProperty.InternalValue = mRvtParameter.AsDouble().ToString();
                        break;
                    case StorageType.ElementId:
                        VelbeRexProperty.InternalValue = mRvtParameter.AsElementId().IntegerValue.ToString();
                        break;
                    case StorageType.Integer:
                        VelbeRexProperty.InternalValue = mRvtParameter.AsInteger().ToString();
                        break;
                    case StorageType.None:
                        VelbeRexProperty.InternalValue = mRvtParameter.AsValueString();
                        break;
                    case StorageType.String:
                        VelbeRexProperty.InternalValue = mRvtParameter.AsString();
                        break;
                }
                try
                {
                    // Assigned first so that an ElementId that resolves to no element keeps its
                    // integer as the display text.
                    VelbeRexProperty.DisplayValue = VelbeRexProperty.InternalValue;
                    if (mRvtParameter.StorageType == StorageType.ElementId)
                    {
                        Element rvtElement = mRvtDocument.GetElement(mRvtParameter.AsElementId());
                        if (rvtElement != null)
                        {
                            VelbeRexProperty.DisplayValue = rvtElement.Name;
                        }
                    }
                    else
                    {
                        VelbeRexProperty.DisplayValue = mRvtParameter.AsValueString();
                    }
                }
                catch (Exception )
                {
                    VelbeRexProperty.DisplayValue = VelbeRexProperty.InternalValue;
                }
            }
        }
        public override void SetValue(string inStringValue, string inValue, FamilyType inFamilyType)
        {
            try
            {
                // Revit's formatted string is compared first, and SetValueString parses units; if
                // it returns false or throws, the typed write below runs with inValue.
                if (mRvtParameter.AsValueString() == inStringValue)
                {
                    return;
                }
                else
                {
                    if (mRvtParameter.SetValueString(inStringValue))
                    {
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Comparisons use the InternalValue cached by InitializeValues rather than re-reading
            // the parameter.
            string lValue = VelbeRexProperty.InternalValue;
            switch (mRvtParameter.StorageType)
            {
                case StorageType.String:
                    if (String.Compare(lValue, inValue) != 0)
                    {
                        mRvtParameter.Set(inValue);
                    }
                    break;
                case StorageType.Double:
                    // The starting values only matter when lValue is non-empty. For example, ""
                    // always writes, while "2.5" stored with "2.5" incoming skips the write.
                    Double lStoredValueDouble = 1;
                    Double lValueDouble = 0;
                    // Both strings are parsed inside the same CultureScope, so the stored and
                    // incoming values are read under one culture.
                    using (var scope = new CultureScope(""))
                    {
                        if (lValue.Length > 0)
                        {
                            lStoredValueDouble = Convert.ToDouble(lValue);
                        }
                        lValueDouble = Convert.ToDouble(inValue);
                    }
                    if (lValue.Length == 0 || lStoredValueDouble != lValueDouble)
                    {
                        // The parsed number is passed to Set here, so the Double branch compares
                        // and writes numbers.
                        mRvtParameter.Set(lValueDouble);
                    }
                    break;
                case StorageType.Integer:
                    // Parsed without a CultureScope. Text such as "2.5" makes Convert.ToInt32
                    // throw, and the exception reaches the caller because this branch has no
                    // catch.
                    int lStoredValueInt = 1;
                    if (lValue.Length > 0)
                    {
                        lStoredValueInt = Convert.ToInt32(lValue);
                    }
                    int lValueInt = Convert.ToInt32(inValue);
                    if (lValue.Length == 0 || lStoredValueInt != lValueInt)
                    {
                        mRvtParameter.Set(lValueInt);
                    }
                    break;
                default:
                    if (lValue.Length == 0 || lValue != inValue)
                    {
                        mRvtParameter.Set(inValue);
                    }
                    break;
            }
        }
        public override void SetValue(VelbeRexDefaultParameter inParameter, string inValue, FamilyType inFamilyType)
        {
            // Writes inValue as a string directly, with no comparison or fallback; the parameter
            // argument and the family type are not used.
            mRvtParameter.Set(inValue);
        }

        public override void SetValueFromTypeCatalog(double internalValue, string stringValue)
        {
           
        }
        public override void Rename(string inSharedParameterFileName, string inNewName)
        {
        }

        private string GetMappingKey(Parameter inRvtParameter, out string inParamType)
        {
            if (inRvtParameter.IsShared)
            {
                inParamType = ParametersMgr.sParamTypeSharedName;
                // Shared parameter
                return inRvtParameter.GUID.ToString();
            }
            else
            {
                // instance or type parameter

                // if we have a BuiltIn parameter
                if ((inRvtParameter.Definition as InternalDefinition) != null)
                {
                    BuiltInParameter lBuiltInParam = (inRvtParameter.Definition as InternalDefinition).BuiltInParameter;
                    if (lBuiltInParam != BuiltInParameter.INVALID)
                    {
                        inParamType = ParametersMgr.sParamTypeBuiltInName;

                        if (lBuiltInParam == BuiltInParameter.ALL_MODEL_COST)
                            return "ALL_MODEL_COST";

                        return lBuiltInParam.ToString();
                    }
                }

                // otherwise, assume it is a project parameter
                inParamType = ParametersMgr.sParamTypeSystemName;
                // Non-shared parameters that are not built-in are keyed by name alone, so two with
                // the same name get the same key.
                return inRvtParameter.Definition.Name;
            }
        }
        public override BaseRevitParameter MakeCopy(string inRvtTypeName)
        {
            // Without a category there is nothing to filter element types by, so no copy is made.
            if (RevitObject.RvtCategory == null)
            {
                return null;
            }
            FilteredElementCollector colfamilytypes = new FilteredElementCollector(RvtDocument);
            colfamilytypes.OfCategory((BuiltInCategory)RevitObject.RvtCategory.Id.IntegerValue);
            colfamilytypes.WhereElementIsElementType();
            foreach (Element lRvtTempElement in colfamilytypes)
            {
                ElementType lRvtTempType = lRvtTempElement as ElementType;
                if (lRvtTempType != null)
                {
                    // An empty type name matches the first element type, in collector order, that
                    // has a parameter with this name.
                    if (lRvtTempType.Name == inRvtTypeName || string.IsNullOrEmpty(inRvtTypeName))
                    {
                        foreach (Parameter lRvtParam in lRvtTempType.Parameters)
                        {
                            // The copy keeps this wrapper's instance flag and owning RevitObject,
                            // even though its parameter belongs to another type.
                            if (lRvtParam.Definition.Name == mRvtParameter.Definition.Name)
                                return new SystemFamilyRevitParameter(RvtDocument, lRvtParam, IsInstanceParameter, RevitObject);
                        }
                    }
                }
            }
            return null;
        }
    }
}
