/*
 * Wraps one Revit family parameter in a family document, as seen through one family type, for the
 * VelbeRex property layer. The constructor builds a mapping key from the parameter (its GUID,
 * built-in name or definition name). It lets the document's RFA schema mapping replace that key
 * and the BAC property id, sets the data type and read-only flags, and then calls InitializeValues
 * to read the type's current value. The SetValue overloads and SetValueFromTypeCatalog write back
 * through the document's FamilyManager. MakeCopy builds a new wrapper for the same parameter under
 * another family type, found by name.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;


namespace VelbeRex.Revit.Addin
{
    public class RFAFamilyRevitParameter : BaseRevitParameter
    {
        /// <summary>
        /// The wrapped parameter; the FamilyParameter override hands it out as a plain object.
        /// </summary>
        public FamilyParameter mRvtParameter;
        public override object FamilyParameter { get { return mRvtParameter; } }
        /// <summary>
        /// The family type whose values InitializeValues reads and whose value strings SetValue
        /// compares against.
        /// </summary>
        public FamilyType mRvtFamilyType;
        private readonly Document mRvtDocument;

        // Constructor
        public RFAFamilyRevitParameter(Document inRvtDocument, FamilyParameter inRvtFamilyParameter, FamilyType inRvtFamilyType,
                                       BaseRevitObject inRevitObject)
            : base(inRvtDocument, inRvtFamilyParameter.Definition, inRvtFamilyParameter.IsInstance, inRevitObject)
        {
            mRvtParameter = inRvtFamilyParameter;
            mRvtFamilyType = inRvtFamilyType;
            mRvtDocument = inRvtDocument;

            // Both are taken from the wrapped parameter itself, so the base members match the
            // definition passed to the base constructor.
            RvtDefinition = mRvtParameter.Definition;
            RvtId = mRvtParameter.Id;

            // Mapping key and type
            string paramType;
            // paramType comes back as the shared, built-in or family type name that GetMappingKey
            // picked, and is stored with the property further down.
            VelbeRexProperty.MappingKey = GetMappingKey(inRvtFamilyParameter, out paramType);

            // Check schema mapping (using RFA schema)
            string rebindTargetMappingKey = "";
            string rebindTargetBacPropertyId = "";
            // Both outputs start empty, and an empty result means no rebinding, so the key from
            // GetMappingKey and any existing BACPropertyId stay in place.
            BACSchemaFamilyParameterMapping.Get(mRvtDocument, VelbeRexProperty.MappingKey, ref rebindTargetMappingKey, ref rebindTargetBacPropertyId);

            if (!String.IsNullOrEmpty(rebindTargetMappingKey))
            {
                VelbeRexProperty.MappingKey = rebindTargetMappingKey;
            }
            if (!String.IsNullOrEmpty(rebindTargetBacPropertyId))
            {
                VelbeRexProperty.BACPropertyId = rebindTargetBacPropertyId;
            }

            // Store platform-specific parameter type name in CAO custom data (where needed)
            VelbeRexProperty.PlatformSpecificCAOData.AddCustomData(ParametersMgr.sParamTypePlatformSpecificCAODataName, paramType);

            VelbeRexProperty.DataType = RvtToBACDataType(inRvtFamilyParameter.StorageType);
            VelbeRexProperty.EditType = BACObjectProperty.EEditType.kETInputData;
            // Any formula string, even an empty one, counts as formula-driven here; only a null
            // formula does not.
            VelbeRexProperty.IsDeterminedByFormula = (inRvtFamilyParameter.Formula != null);
            // ElementId parameters are always shown as read-only, in addition to parameters that
            // Revit itself reports as read-only or reporting.
            if (mRvtParameter.IsReadOnly ||
                (mRvtParameter.StorageType == StorageType.ElementId) ||
                inRvtFamilyParameter.IsReporting)
            {
                VelbeRexProperty.IsReadOnly = true;
            }

            InitializeValues();
        }

        public override void InitializeValues()
        {
            // If the type has no value for this parameter, InternalValue and DisplayValue are not
            // touched by this method.
            if (mRvtFamilyType.HasValue(mRvtParameter))
            {
                switch (mRvtParameter.StorageType)
                {
                    // Double
                    case StorageType.Double:
                        // The raw internal double is stored, not the unit-formatted text; the
                        // formatted text goes to DisplayValue below.
                        VelbeRexProperty.InternalValue = mRvtFamilyType.AsDouble(mRvtParameter) + "";
                        break;
                    // ElementId
                    case StorageType.ElementId:
                        // For an element reference the internal value is the id's integer, and the
                        // display value is resolved to the element's name below.
                        VelbeRexProperty.InternalValue = mRvtFamilyType.AsElementId(mRvtParameter).IntegerValue + "";
                        break;
                    // Integer
                    case StorageType.Integer:
                        VelbeRexProperty.InternalValue = mRvtFamilyType.AsInteger(mRvtParameter) + "";
                        break;
                    // None
                    case StorageType.None:
                        VelbeRexProperty.InternalValue = mRvtFamilyType.AsValueString(mRvtParameter);
                        break;
                    // String
                    case StorageType.String:
                        VelbeRexProperty.InternalValue = mRvtFamilyType.AsString(mRvtParameter);
                        break;
                }

                try
                {
                    // DisplayValue is first set to the internal value so that it keeps that
                    // fallback if the element lookup finds nothing.
                    VelbeRexProperty.DisplayValue = VelbeRexProperty.InternalValue;
                    if (mRvtParameter.StorageType == StorageType.ElementId)
                    {
                        var rvtElement = mRvtDocument.GetElement(mRvtFamilyType.AsElementId(mRvtParameter));
                        if (rvtElement != null)
                            VelbeRexProperty.DisplayValue = rvtElement.Name;
                    }
                    else
                        VelbeRexProperty.DisplayValue = mRvtFamilyType.AsValueString(mRvtParameter);
                }
                catch (Exception)
                {
                    VelbeRexProperty.DisplayValue = VelbeRexProperty.InternalValue;
                }
            }
        }

        // Returns a string for the key to lookup in the mapping lists
        private string GetMappingKey(FamilyParameter inRvtFamilyParameter, out string paramType)
        {
            // Shared parameter
            if (inRvtFamilyParameter.IsShared)
            {
                paramType = ParametersMgr.sParamTypeSharedName;
                // A shared parameter is keyed by its GUID, so the key stays the same whatever name
                // the parameter has in this family.
                return inRvtFamilyParameter.GUID + "";
            }
            // BuiltIn
            if (inRvtFamilyParameter.Definition is InternalDefinition)
            {
                // An internal definition with BuiltInParameter.INVALID is not treated as built-in
                // and falls through to the definition-name key below.
                BuiltInParameter rvtBuiltInProp = (inRvtFamilyParameter.Definition as InternalDefinition).BuiltInParameter;

                if (rvtBuiltInProp != BuiltInParameter.INVALID)
                {
                    paramType = ParametersMgr.sParamTypeBuiltInName;
                    Int64 rvtBuiltInPropId = (long)rvtBuiltInProp;

                    if (rvtBuiltInPropId == -1001205) //this def is used for both DSL_KEYNOTE and ALL_MODEL_COST - it seems the latter ID is the one reported.
                        return "ALL_MODEL_COST";

                    // The key is the enum member name of the built-in parameter, not its numeric
                    // id.
                    return rvtBuiltInProp.ToString();
                }
            }
            // Family parameter
            paramType = ParametersMgr.sParamTypeFamilyName;
            return inRvtFamilyParameter.Definition.Name;
        }

        private bool CanSetValue()
        {
            // Checks the Revit parameter's own flags, not the VelbeRexProperty flags, so an
            // ElementId parameter marked read-only in the constructor can still pass this test.
            return (!(mRvtParameter.IsDeterminedByFormula ||
                      mRvtParameter.IsReadOnly ||
                      mRvtParameter.IsReporting));
        }

        // Method used in calculations AND when setting value from BACSync
        public override void SetValue(string instringValue, string inValue, FamilyType inFamilyType)
        {
            if (!CanSetValue())
                return;

            // Need to check what family is selected
            if (mRvtFamilyType != null)
            {
                // Null as Family type for determined by formula?
                if (inFamilyType != null && mRvtFamilyType.Name != inFamilyType.Name &&
                    mRvtDocument.FamilyManager.CurrentType.Name != inFamilyType.Name) // Added to check for reverse or null property pass!
                {
                    // Switches the current type only when the requested type differs from both the
                    // wrapped type and the type already current, because FamilyManager writes go
                    // to the current type.
                    mRvtDocument.FamilyManager.CurrentType = inFamilyType;
                }
            }
            else if (mRvtDocument.FamilyManager.CurrentType.Name != mRvtFamilyType.Name)
            {
                mRvtDocument.FamilyManager.CurrentType = mRvtFamilyType;
            }
            // Try to set as string from control
            try
            {
                // The value-string route is tried first. If it does not throw, the method returns,
                // whether or not a write was needed, and the storage-type branches below run only
                // after an exception.
                if (mRvtFamilyType.AsValueString(mRvtParameter) != instringValue)
                {
                    mRvtDocument.FamilyManager.SetValueString(mRvtParameter, instringValue);
                }

                return;
            }
            catch (Exception)
            {
                // Do nothing, continue
            }

            switch (mRvtParameter.StorageType)
            {
                // String
                case StorageType.String:
                    // Uses String.Compare, which is culture-sensitive, so strings that compare as
                    // equal under the current culture are not rewritten.
                    if (String.Compare(VelbeRexProperty.InternalValue, inValue) != 0)
                    {
                        mRvtDocument.FamilyManager.Set(mRvtParameter, inValue);
                    }
                    break;

                // Double
                case StorageType.Double:
                    try
                    {
                        double currentValue = 1;
                        double newValue = 0;

                        //Make sure that neither of the values are converted with any other culture settings (for instance Development)
                        using (CultureScope lCultureScope = new CultureScope("")) // Culture ""=Invariant
                        {
                            currentValue = System.Convert.ToDouble(VelbeRexProperty.InternalValue);
                            newValue = System.Convert.ToDouble(inValue);
                        }

                        if (currentValue != newValue)
                        {
                            mRvtDocument.FamilyManager.SetValueString(mRvtParameter, inValue);
                        }
                    }
                    catch (Exception) // The value is not a number but a string; for instance a length converted to "1 m" as double equals 1.
                    {
                        // An empty incoming value is written as "0". Any other value that cannot
                        // be parsed is dropped without a write.
                        if (inValue == "")
                        {
                            // Autodesk Revit API reference says: "Note: may not be an empty string."
                            // Hence using 0 which is the default value for a double data type
                            mRvtDocument.FamilyManager.SetValueString(mRvtParameter, "0");
                        }
                        // Else do nothing
                    }
                    break;

                // Integer
                case StorageType.Integer:
                    // Done differently because of problems parsing integral NaN values
                    int valueParseResult;
                    var valueIsInt = int.TryParse(inValue, out valueParseResult);
                    int storedValueParseResult;
                    var storedValueIsInt = int.TryParse(VelbeRexProperty.InternalValue, out storedValueParseResult);

                    // Both strings must parse as integers to compare them. Otherwise a parsed inValue
                    // is written as is, and an unparsable inValue such as "abc" gives 0.
                    var shouldSet = storedValueIsInt && valueIsInt;

                    if (shouldSet)
                    {
                        // Example: stored "4" and incoming "4" cause no write, and stored "4" with
                        // incoming "7" writes 7. If the stored value is not an integer, the else
                        // branch writes the incoming value or 0.
                        var storedValue = storedValueParseResult;
                        var value = valueParseResult;

                        if (storedValue != value)
                        {
                            mRvtDocument.FamilyManager.Set(mRvtParameter, value);
                        }
                    }
                    else
                    {
                        mRvtDocument.FamilyManager.Set(mRvtParameter, valueIsInt ? valueParseResult : 0);
                    }
                    
                    break;

                default:
                    // Covers the ElementId and None storage types, whose incoming value is written
                    // as a string when it differs from the stored internal value.
                    if (VelbeRexProperty.InternalValue != inValue)
                    {
                        mRvtDocument.FamilyManager.Set(mRvtParameter, inValue);
                    }
                    break;
            }
        }

        public override void SetValueFromTypeCatalog(double internalValue, string stringValue)
        {
            if (!CanSetValue())
                return;

            if (VelbeRexProperty.DataType == BACObjectProperty.EDataType.kDTInteger)
            {
                // Integer properties take the catalog's double value through the double overload
                // of Set.
                mRvtDocument.FamilyManager.Set(mRvtParameter, internalValue);
            }
            else if (VelbeRexProperty.DataType == BACObjectProperty.EDataType.kDTUndefined ||
                     VelbeRexProperty.DataType == BACObjectProperty.EDataType.kDTString)   
            {
                // For undefined or string data types the catalog string must hold an integer;
                // int.Parse throws on anything else, and that exception is not caught here.
                var sValue = int.Parse(stringValue);
                mRvtDocument.FamilyManager.Set(mRvtParameter, sValue);
            }
            else if (VelbeRexProperty.DataType == BACObjectProperty.EDataType.kDTText)
            {
                // Data types other than the ones checked here cause no write at all.
                mRvtDocument.FamilyManager.Set(mRvtParameter, stringValue);
            }
        }

        public override void SetValue(VelbeRexDefaultParameter inParameter, string inValue, FamilyType inFamilyType)
        {
            if (inParameter.IsFormula)
            {
                // The value is wrapped in double quotes so that the formula evaluates to a text
                // literal. For example, abc becomes "abc". Unlike the other setters, this one does
                // not check CanSetValue first.
                inValue = "\"" + inValue + "\"";
                mRvtDocument.FamilyManager.SetFormula(mRvtParameter, inValue);
            }
            else
                mRvtDocument.FamilyManager.Set(mRvtParameter, inValue);
        }

        // For Family parameters (in the Family Editor) no need to rename
        public override void Rename(string inSharedParameterFileName, string inNewName)
        {
            return;
        }

        public override BaseRevitParameter MakeCopy(string inRvtTypeName)
        {
            // The first type whose name matches exactly is used. A copy runs the full constructor
            // again, so it repeats the schema lookup and reads that type's own values.
            foreach (FamilyType rvtFamilyType in mRvtDocument.FamilyManager.Types)
            {
                if (rvtFamilyType.Name == inRvtTypeName)
                {
                    return new RFAFamilyRevitParameter(mRvtDocument, mRvtParameter, rvtFamilyType, RevitObject);                    
                }
            }
            // Null means that no family type in the document has the requested name.
            return null;
        }


    }
}
