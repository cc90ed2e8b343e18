/*
 * Treats a property's MappingKey as a BuiltInParameter enum name and uses it to remove or look up
 * that built-in parameter on a wrapped Revit object. Each method reports failure through its
 * return value rather than by throwing.
 */
using static VelbeRex.BACObjectCreation;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System;

namespace VelbeRex.Revit.Addin
{
    public class BuiltinParameterMgr
    {
        public static bool RemoveParameter(Application inRvtApplication,
                                           Property inVelbeRexProperty,
                                           BaseRevitObject inRevitObject,
                                           BaseRevitVariant inRevitVariant)
        {
            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric strings. A null key
                // or an unknown name throws, and the empty catch turns that into a false result.
                BuiltInParameter lBuiltInParameter = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), inVelbeRexProperty.MappingKey);
                if (lBuiltInParameter != BuiltInParameter.INVALID)
                {
                    return inRevitObject.RemoveBuiltInParameter(lBuiltInParameter);
                }
            }
            catch 
            {
            }
            return false;
        }

        public static BaseRevitParameter ReplaceParameter(Application inRvtApplication,
                                                          Property inVelbeRexPropertyFrom,
                                                          Property inVelbeRexPropertyTo,
                                                          BaseRevitObject inRevitObject,
                                                          BaseRevitVariant inRevitVariant)
        {
            // The lookup uses only the source property's MappingKey. The target property and the
            // variant play no part in it.
            return inRevitObject.FindParameterByMappingKey(inVelbeRexPropertyFrom.MappingKey);
        }

        public static BaseRevitParameter CreateParameter(Application inRvtApplication,
                                                         Property inVelbeRexProperty,
                                                         BaseRevitObject inRevitObject)
        {
            return null;
        }


    }
}
