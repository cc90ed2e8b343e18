/*
 * Holds shared string constants: user-string keys for engine identifiers, value-type and
 * parameter-kind labels, section titles, add-on category labels, and mapping-key prefixes. All of
 * them are public static fields that are not readonly, so any code can reassign one and every
 * reader then sees the new value.
 */
using System;

namespace BririTo
{
    public static class Definitions
    {

        // Rhino Object/variant Parameters.
        public static string sBACObjectId = ".BACObjectId";
        public static string sBACModelId = ".BACModelId";
        public static string sBACVariantId = ".BACVariantId";
       
        public static string sBACRevision = ".BACRevision";
        
        // Rhino types.
        public static string sRhino_Unknown = "Rhino_Unknown";
        public static string sRhino_Text = "Rhino_Text";
        public static string sRhino_Integer = "Rhino_Integer";
        public static string sRhino_Number = "Rhino_Number";
        public static string sRhino_Length = "Rhino_Length";
        public static string sRhino_Area = "Rhino_Area";
        public static string sRhino_Volume = "Rhino_Volume";
        public static string sRhino_Angle = "Rhino_Angle";
        public static string sRhino_Scale = "Rhino_Scale";
        public static string sRhino_Ratio = "Rhino_Ratio";
        public static string sRhino_Percentage = "Rhino_Percentage";
        public static string sRhino_Boolean = "Rhino_Boolean";
        public static string sRhino_Currency = "Rhino_Currency";
        public static string sRhino_Point = "Rhino_Point";
        
        // BAC Internal 
        public static string sRhino_Identification_Data = "Rhino identification";
        public static string sRhino_User_Attributes = "Rhino user attributes";
        public static string sRhino_Technical_Data = "Rhino internal object data";

        // VisualARQ.
        public static string sVA_BaseName = "VisualARQ ";
        public static string sRhino_BaseName = "Rhino ";
        public static string sVA_CURTAIN_WALL = "VA_CURTAIN_WALL";
        public static string sVA_RAILING = "VA_RAILING";
        public static string sVA_ROOF = "VA_ROOF";
        public static string sVA_STAIRCASE = "VA_STAIRCASE";
        public static string sVA_WALL = "VA_WALL";
        public static string sVA_DOOR = "VA_DOOR";
        public static string sVA_WINDOW = "VA_WINDOW";
        public static string sVA_SLAB = "VA_SLAB";
        public static string sVA_FURNITURE = "VA_FURNITURE";
        public static string sVA_ELEMENT = "VA_ELEMENT";
        public static string sVA_COLUMN = "VA_COLUMN";
        public static string sVA_BEAM = "VA_BEAM";
        public static string sVA_OPENING = "VA_OPENING";
        public static string sCustomDataMappingType = "CAD_MappingType";
		
	 	public static string sRhinoUnknownParameter = "RhinoUnknownParameter";
        public static string sRhinoParameter = "RhinoParameter";
        public static string sVisualArqParameter = "VisualArqParameter";
        public static string sGrasshopperParameter = "GrasshopperParameter";
        public static string sRhinoUserAttribute = "RhinoUserAttribute";
        public static string sRhinoProperty = "RhinoProperty";
        
        // Object-Variant
        public static string sVariantName = "Variant";

        // Mapping Keys.
        public static string sRhinoMappingKeyPrefix = "Rhino_MappingKey_";
        public static string sVisualArqMappingKeyPrefix = "VA_MappingKey_";

        public static string sVisualArqPluginId = "{9F93914A-7D70-4ee5-A134-39CAF822389B}";

}

    }
