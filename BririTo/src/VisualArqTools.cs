/*
 * Translates between VisualARQ objects and the BAC object model from VelbeRex. Reading starts at
 * VisualArcDataToBacObject, which classifies the Rhino object. For walls and furniture only, it
 * adds read-only properties to a BACObjectVariant, converting lengths, areas and volumes from
 * model units to millimetres, square metres and cubic metres. Writing goes through
 * BacPropertyToVisualArcData, which sets an existing parameter of the same name or creates a new
 * one. Type mapping runs both ways between VisualARQ parameter types and the CAO type-name strings
 * in Definitions, and one way to BAC data types; unit scales always come from RhinoDoc.ActiveDoc.
 */
using System;
using VelbeRex;
using static VisualARQ.Script;
using Rhino.DocObjects;
using Rhino;

namespace BririTo
{
  /// <summary>
///  Helpers for VisualArq's params and properties
/// </summary>
  static public class VisualArqTools
  {

    /// <summary>
    ///  Checks the required VisualArq API version
    /// </summary>
    static public bool IsVisualArqVersionOk()
    {
      // Accepts 2.10 or any later major version. Minor is an integer, so 2.9 fails, 2.10 passes,
      // and 3.0 passes through the first branch.
      System.Version version = VisualARQ.Script.GetVersion();

      if (version.Major > 2)
      {
        return true;
      }
      else if (version.Major == 2 && version.Minor >= 10)
      {
        return true;
      }

      return false;
    }

    static public bool IsVisualArqObject (RhinoObject inRhinoObject)
    {
      // Only the object's Id is used, so inRhinoObject must not be null.
      return VisualARQ.Script.IsProduct(inRhinoObject.Id);
    }
    /// <summary>
    ///  Converts VA.Parameter values (always double) to mm for Length, m2 for area and m3 for volume
    /// </summary>
    static public string ConvertVisualArqValue(ParameterType inParameterType , Object inValue)
    {
      // Types other than Area, Volume and Length fall through and return this plain ToString of
      // the value.
      string lString = inValue.ToString();

      // UnitScale gives the factor from model units to the target unit; an area scales by its
      // square and a volume by its cube. For a model in centimetres, the factor to metres is 0.01,
      // so an area of 20000 returns 2. The factor to millimetres is 10, so a length of 250 returns
      // 2500.
      double lAreaVolumeUnitScale = Rhino.RhinoMath.UnitScale(RhinoDoc.ActiveDoc.ModelUnitSystem, Rhino.UnitSystem.Meters);
      double lLengthUnitScale = Rhino.RhinoMath.UnitScale(RhinoDoc.ActiveDoc.ModelUnitSystem, Rhino.UnitSystem.Millimeters);

      switch (inParameterType)
      {
        case ParameterType.Area:
          {
            // The unboxing cast requires inValue to be a boxed double; any other boxed type throws
            // InvalidCastException, here and in the Volume and Length cases.
            double lConversion = (double) inValue * Math.Pow(lAreaVolumeUnitScale, 2);
            lString = lConversion.ToString();      
          }
          break;
        case ParameterType.Volume:
          {
            double lConversion = (double)inValue * Math.Pow(lAreaVolumeUnitScale, 3);
            lString = lConversion.ToString();
          }
          break;
        case ParameterType.Length:
          {
            lString = ((double)inValue * lLengthUnitScale).ToString();
          }
          break;
      }

      return lString;
    }

    /// <summary>
    /// Appends one new property to the variant; no check is made here for an existing property of
    /// the same name. The mapping key prefixes the name and the group name prefixes the category.
    /// The custom-data entry tags the property as a VisualARQ parameter. Every property added here
    /// is read-only and not formula-driven.
    /// </summary>
    static private void AddPropertyToVariant (string inName, string inRealValue, ParameterType inType, string inCategory, ref BACObjectVariant outVariant)
    {
      BACObjectProperty lBACProperty = outVariant.Properties.Add();

      lBACProperty.IsDeterminedByFormula = false;
      lBACProperty.Name = inName;
      lBACProperty.InternalValue = inRealValue;
      lBACProperty.MappingKey = Definitions.sVisualArqMappingKeyPrefix + lBACProperty.Name;
      lBACProperty.IsReadOnly = true;
      lBACProperty.CAOParameterGroupName = Definitions.sVA_BaseName + inCategory;
      lBACProperty.DataType = BACDataTypeFromVisualArqDataType(inType);
      lBACProperty.CAOTypeName = CaoTypeNameFromVisualArqDataType(inType);
      lBACProperty.PlatformSpecificCAOData.AddCustomData(Definitions.sCustomDataMappingType, Definitions.sVisualArqParameter); 
    }
    /// <summary>
    ///  Converts VA.Parameter.type to BAC.DataType
    /// </summary>
    static public BACObjectProperty.EDataType BACDataTypeFromVisualArqDataType (ParameterType inParameterType)
    {
      // All measured and numeric types collapse to kDTNumerical, so the exact VisualARQ type
      // survives only in the CAO type name. Point becomes kDTText, and Unknown or any unlisted
      // type becomes kDTUndefined.
      BACObjectProperty.EDataType lDataType;

      switch (inParameterType)
      {
        case ParameterType.Text:
          lDataType = BACObjectProperty.EDataType.kDTString;
          break;
        case ParameterType.Integer:
          lDataType = BACObjectProperty.EDataType.kDTInteger;
          break;
        case ParameterType.Number:
          lDataType = BACObjectProperty.EDataType.kDTNumerical;
          break;
        case ParameterType.Length:
        case ParameterType.Area:
        case ParameterType.Volume:
        case ParameterType.Angle:
        case ParameterType.Scale:
        case ParameterType.Ratio:
        case ParameterType.Percentage:
          lDataType = BACObjectProperty.EDataType.kDTNumerical;
          break;
        case ParameterType.Boolean:
          lDataType = BACObjectProperty.EDataType.kDTBoolean; 
          break;
        case ParameterType.Currency:
          lDataType = BACObjectProperty.EDataType.kDTNumerical; 
          break;
        case ParameterType.Point:
          lDataType = BACObjectProperty.EDataType.kDTText;
          break;
        default:
          lDataType = BACObjectProperty.EDataType.kDTUndefined;
          break;

      }
      return lDataType;
    }
    /// <summary>
    ///  Converts CAO.Type to VA.Parameter.type
    /// </summary>
    static public ParameterType VisualArqDataTypeFromCaoTypeName (string inCaoTypeName)
    {
      // Inverse of CaoTypeNameFromVisualArqDataType. The comparisons are exact and case-sensitive,
      // and any name matching none of the Definitions strings, null included, yields Unknown.
      if (inCaoTypeName == Definitions.sRhino_Unknown)
      {
        return ParameterType.Unknown;
      }
      if (inCaoTypeName == Definitions.sRhino_Text)
      {
        return ParameterType.Text;
      }
      else if (inCaoTypeName == Definitions.sRhino_Integer)
      {
        return ParameterType.Integer;
      }
      else if (inCaoTypeName == Definitions.sRhino_Number)
      {
        return ParameterType.Number;
      }
      else if (inCaoTypeName == Definitions.sRhino_Length)
      {
        return ParameterType.Length;
      }
      else if (inCaoTypeName == Definitions.sRhino_Area)
      {
        return ParameterType.Area;
      }
      else if (inCaoTypeName == Definitions.sRhino_Volume)
      {
        return ParameterType.Volume;
      }
      else if (inCaoTypeName == Definitions.sRhino_Angle)
      {
        return ParameterType.Angle;
      }
      else if (inCaoTypeName == Definitions.sRhino_Scale)
      {
        return ParameterType.Scale;
      }
      else if (inCaoTypeName == Definitions.sRhino_Ratio)
      {
        return ParameterType.Ratio;
      }
      else if (inCaoTypeName == Definitions.sRhino_Percentage)
      {
        return ParameterType.Percentage;
      }
      else if (inCaoTypeName == Definitions.sRhino_Boolean)
      {
        return ParameterType.Boolean;
      }
      else if (inCaoTypeName == Definitions.sRhino_Currency)
      {
        return ParameterType.Currency;
      }
      else if (inCaoTypeName == Definitions.sRhino_Point)
      {
        return ParameterType.Point;
      }
      else
      {
        return ParameterType.Unknown;
      }
    }
    /// <summary>
    ///  Converts VA.Parameter.type to CAO.Type
    /// </summary>
    static public string CaoTypeNameFromVisualArqDataType (ParameterType inParameterType)
    {
      // Each listed type maps back to itself through VisualArqDataTypeFromCaoTypeName, provided
      // the Definitions names are distinct; unlisted types map to the unknown name.
      switch (inParameterType)
      {
        case ParameterType.Unknown:
          return Definitions.sRhino_Unknown;
        case ParameterType.Text:
          return Definitions.sRhino_Text;
        case ParameterType.Integer:
          return Definitions.sRhino_Integer;
        case ParameterType.Number:
          return Definitions.sRhino_Number;
        case ParameterType.Length:
          return Definitions.sRhino_Length;
        case ParameterType.Area:
          return Definitions.sRhino_Area;
        case ParameterType.Volume:
          return Definitions.sRhino_Volume;
        case ParameterType.Angle:
          return Definitions.sRhino_Angle;
        case ParameterType.Scale:
          return Definitions.sRhino_Scale;
        case ParameterType.Ratio:
          return Definitions.sRhino_Ratio;
        case ParameterType.Percentage:
          return Definitions.sRhino_Percentage;
        case ParameterType.Boolean:
          return Definitions.sRhino_Boolean;
        case ParameterType.Currency:
          return Definitions.sRhino_Currency;
        case ParameterType.Point:
          return Definitions.sRhino_Point;
        default:
          return Definitions.sRhino_Unknown;
      }
    }

    /// <summary>
    /// Returns an empty string when the object has an empty Id, is not a VisualARQ product, or has
    /// no style. It also returns empty when any call throws, because the catch swallows the
    /// exception.
    /// </summary>
    static public string GetVisualArcObjectStyleName(RhinoObject inRhinoObject)
    {
      string lVisualArcObjectStyle = "";

      try
      {
        System.Guid lInRhinoObjectGUID = inRhinoObject.Id;

        // object is Visual Arc object
        if (lInRhinoObjectGUID != System.Guid.Empty && VisualARQ.Script.IsProduct(lInRhinoObjectGUID))
        {
          Guid lStyleGUID = VisualARQ.Script.GetProductStyle(inRhinoObject.Id);
          if (lStyleGUID != System.Guid.Empty)
          {
            return VisualARQ.Script.GetStyleName(lStyleGUID);
          }
        }
      }
      catch (System.Exception)
      {

      }
      return lVisualArcObjectStyle;
    }
    static public string GetVisualArcObjectClassification(RhinoObject inRhinoObject)
    {
      // Returns early when VisualARQ is not installed, so none of the VisualARQ calls below are
      // reached.
      if (!RhinoTools.IsVisualArqInstalled())
      {
        return "";
      }

      string lVisualArcObjectClassification = "";

      try
      {
        System.Guid lInRhinoObjectGUID = inRhinoObject.Id;

        // The tests run in a fixed order and each match overwrites the previous one, so when more
        // than one is true the later one wins. For example, an object reported as both a wall and
        // a door is classified as a door.
        if (VisualARQ.Script.IsStair(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_STAIRCASE;
        }
        if (VisualARQ.Script.IsRailing(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_RAILING;
        }
        if (VisualARQ.Script.IsCurtainWall(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_CURTAIN_WALL;
        }
        if (VisualARQ.Script.IsRoof(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_ROOF;
        }
        if (VisualARQ.Script.IsWall(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_WALL;
        }
        if (VisualARQ.Script.IsDoor(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_DOOR;
        }
        if (VisualARQ.Script.IsWindow(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_WINDOW;
        }
        if (VisualARQ.Script.IsSlab(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_SLAB;
        }
        if (VisualARQ.Script.IsFurniture(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_FURNITURE;
        }
        if (VisualARQ.Script.IsGenericElement(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_ELEMENT;
        }
        if (VisualARQ.Script.IsColumn(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_COLUMN;
        }
        if (VisualARQ.Script.IsBeam(lInRhinoObjectGUID))
        {
          lVisualArcObjectClassification = Definitions.sVA_BEAM;
        }
        // Opening is the only test that does not overwrite; it applies only when none of the tests
        // above matched.
        if (VisualARQ.Script.IsOpening(lInRhinoObjectGUID) && lVisualArcObjectClassification == "")
        {
          lVisualArcObjectClassification = Definitions.sVA_OPENING;
        }

      }
      catch (System.Exception)
      {

      }
      // If a call throws partway, the exception is swallowed and whatever classification was set
      // before it is returned.
      return lVisualArcObjectClassification;
    }
    static private void FurnitureDataToBacObject(RhinoObject inRhinoObject, ref BACObjectVariant outVariant)
    {
      // Reads every parameter of the object, inherited ones included. Each parameter with a
      // non-null value is converted and added to the variant under its own name and category.
      System.Guid[] lVisualArcParameters = VisualARQ.Script.GetAllObjectParameterIds(inRhinoObject.Id, true /* incluides inherited */);
      if (lVisualArcParameters.Length != 0)
      {
        foreach (System.Guid lVisualArcParamGUID in lVisualArcParameters)
        {
          ParameterType lParamType = VisualARQ.Script.GetParameterType(lVisualArcParamGUID);
          object lParamValue = VisualARQ.Script.GetParameterValue(lVisualArcParamGUID, inRhinoObject.Id);

          if (lParamValue != null)
          {
            string lCategoryName = VisualARQ.Script.GetParameterCategory(lVisualArcParamGUID);
            string lConvertedValue = ConvertVisualArqValue(lParamType, lParamValue);

            AddPropertyToVariant(VisualARQ.Script.GetParameterName(lVisualArcParamGUID), lConvertedValue, lParamType, lCategoryName, ref outVariant);
          }
        }
      }      
    }
    static private void WallDataToBacObject(RhinoObject inRhinoObject, ref BACObjectVariant outVariant)
    {
      // Adds two fixed properties in the Geometry category, both passed as lengths and so
      // converted to millimetres.
      string lConvertedValue = ConvertVisualArqValue (ParameterType.Length, VisualARQ.Script.GetWallHeight(inRhinoObject.Id));
      AddPropertyToVariant("WallHeight", lConvertedValue, ParameterType.Length, "Geometry", ref outVariant);

      lConvertedValue = ConvertVisualArqValue(ParameterType.Length, VisualARQ.Script.GetWallThickness(inRhinoObject.Id));
      AddPropertyToVariant("WallThickness", lConvertedValue, ParameterType.Length, "Geometry", ref outVariant);
    }
    static public void VisualArcDataToBacObject(RhinoObject inRhinoObject, ref BACObjectVariant outVariant)
    {
      if (!RhinoTools.IsVisualArqInstalled())
      {
        return;
      }

      // Only wall and furniture classifications add properties; any other class, an empty one
      // included, leaves the variant untouched. The classification is a single string, so at most
      // one branch runs.
      string lObjClassification = GetVisualArcObjectClassification(inRhinoObject);

      if (lObjClassification == Definitions.sVA_WALL)
      {
        WallDataToBacObject(inRhinoObject, ref outVariant);
      }
      if (lObjClassification == Definitions.sVA_FURNITURE)
      {
        FurnitureDataToBacObject(inRhinoObject, ref outVariant);
      }
    }

    static public void BacPropertyToVisualArcData(BACObjectCreation.Property inBacProperty, RhinoObject outRhinoObject)
    {
      if (!RhinoTools.IsVisualArqInstalled())
      {
        return;
      }

      Rhino.RhinoDoc lRhinoDocument = outRhinoObject.Document;

      // Matching is by exact parameter name. The first parameter with the property's name receives
      // the value and the method returns, so no new parameter is created.
      System.Guid[] lVisualArcParameters = VisualARQ.Script.GetAllObjectParameterIds(outRhinoObject.Id, true /* incluides inherited */);
      if (lVisualArcParameters.Length != 0)
      {
        foreach (System.Guid lVisualArcParamGUID in lVisualArcParameters)
        {
          if (inBacProperty.Name == VisualARQ.Script.GetParameterName(lVisualArcParamGUID))
          {
            // Property has a param with same name, update its value
            VisualARQ.Script.SetParameterValue(lVisualArcParamGUID, outRhinoObject.Id, inBacProperty.Value);
            return;
          }
        }
      }

      // When no name matched, a parameter is created with this empty short id. Its type comes from
      // the CAO type name, which falls back to Unknown for unrecognised names, and its group from
      // the property's CAO parameter group.
      string lShortParamId = "";

      // property has NO params associated, create them
      System.Guid lNewParamGUID = VisualARQ.Script.AddObjectParameter(outRhinoObject.Id, inBacProperty.Name, VisualArqDataTypeFromCaoTypeName(inBacProperty.CAOParameterTypeName), inBacProperty.CAOParameterGroup, lShortParamId);
      // Writes the value to the newly returned parameter id, the same call the update branch uses.
      VisualARQ.Script.SetParameterValue(lNewParamGUID, outRhinoObject.Id, inBacProperty.Value);
    }
    public static void ExportValFile (string filePath)
    {

      if (!RhinoTools.IsVisualArqInstalled())
      {
        return;
      }
    }
  }
}
