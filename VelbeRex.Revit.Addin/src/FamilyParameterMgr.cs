/*
 * Creates, removes, replaces and renames family parameters on a wrapped Revit object for
 * properties whose MappingKey names the parameter. Before creating or replacing, it decides
 * whether the parameter is per instance or per type. It reads this from the property's custom data
 * and falls back to its platform-specific CAO data, then passes the name and that flag to the
 * wrapped object. Every method wraps its work in an empty catch, so any exception becomes false or
 * null for the caller instead of propagating.
 */
using static VelbeRex.BACObjectCreation;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace VelbeRex.Revit.Addin
{
    public class FamilyParameterMgr
    {
        public static bool RemoveParameter(Application inRvtApplication,
                                           Property inVelbeRexProperty,
                                           BaseRevitObject inRevitObject,
                                           BaseRevitVariant inRevitVariant)
        {
            try
            {
                // Removal is handed entirely to the wrapped object along with the property itself.
                // An exception there yields false.
                return inRevitObject.RemoveFamilyParameter(inRvtApplication, inVelbeRexProperty);
            }
            catch
            {
            }
            return false;
        }

        public static BaseRevitParameter CreateParameter(Application inRvtApplication,
                                                         Property inVelbeRexProperty,
                                                         BaseRevitObject inRevitObject)
        {
            try
            {
                // The default is a type parameter. Only an exact, case-sensitive match with the
                // instance marker makes it an instance parameter.
                Boolean lIsInstance = false;
                //For new objects the parameters are not there. Find the value for IsInstance from the variant:
                //Custom data or specific CAO data or default value:
                String lIsInstanceString = inVelbeRexProperty.CustomData.FindCustomData(ParametersMgr.sParamIsInstanceCustomDataName);
                if (String.IsNullOrEmpty(lIsInstanceString))
                {
                    // The CAO data is consulted only when the custom data value is null or empty,
                    // so any non-empty custom value wins. For example, custom data holding any
                    // other text gives a type parameter even when the CAO data holds the marker.
                    lIsInstanceString = inVelbeRexProperty.PlatformSpecificCAOData.FindCustomData(ParametersMgr.sParamIsInstancePlatformSpecificCAODataName);
                }
                if (!String.IsNullOrEmpty(lIsInstanceString))
                {
                    if (lIsInstanceString == ParametersMgr.sParamIsInstanceName)
                    {
                        lIsInstance = true;
                    }
                }
                // New parameters are always placed in the Data group and given the plain text
                // spec, whatever the property holds.
                var pGroup = GroupTypeId.Data;
                var pParamType = SpecTypeId.String.Text;
                // The MappingKey becomes the parameter name. Any exception during creation makes
                // the method return null.
                return inRevitObject.CreateFamilyParameter(
                                                            inRvtApplication,
                                                            inVelbeRexProperty.MappingKey,
                                                            pGroup, // Primary group ID 
                                                            pParamType, // Parameter type ID 
                                                            lIsInstance
                                                          );
            }
            catch
            {
            }
            return null;
        }

        public static BaseRevitParameter ReplaceParameter(Application inRvtApplication,
                                                          Property inVelbeRexPropertyFrom,
                                                          Property inVelbeRexPropertyTo,
                                                          BaseRevitObject inRevitObject,
                                                          BaseRevitVariant inRevitVariant)
        {
            try
            {
                //Find the old:
                BaseRevitParameter lOldFPBase = inRevitObject.FindParameterByName(inVelbeRexPropertyFrom.MappingKey);
                if (lOldFPBase != null)
                {
                    Boolean lIsInstance = false;
                    // The instance flag is read from the target property, not the source. It uses
                    // the same order as creation: custom data first, then CAO data.
                    string lIsInstanceString = inVelbeRexPropertyTo.CustomData.FindCustomData(ParametersMgr.sParamIsInstanceCustomDataName);
                    if (String.IsNullOrEmpty(lIsInstanceString))
                    {
                        lIsInstanceString = inVelbeRexPropertyTo.PlatformSpecificCAOData.FindCustomData(ParametersMgr.sParamIsInstancePlatformSpecificCAODataName);
                    }
                    if (!String.IsNullOrEmpty(lIsInstanceString))
                    {
                        if (lIsInstanceString == ParametersMgr.sParamIsInstanceName)
                        {
                            lIsInstance = true;
                        }
                    }
                    // The target property's Name, not its MappingKey, is what gets passed as the
                    // new parameter name.
                    return inRevitObject.ReplaceFamilyParameter(inRvtApplication, lOldFPBase, inVelbeRexPropertyTo.Name, lIsInstance);
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Follows the same path as ReplaceParameter. It finds the old parameter by the source
        /// MappingKey and calls ReplaceFamilyParameter with the target's Name and its resolved
        /// instance flag.
        /// </summary>
        public static BaseRevitParameter RenameParameter(Application inRvtApplication,
                                                         Property inVelbeRexPropertyFrom,
                                                         Property inVelbeRexPropertyTo,
                                                         BaseRevitObject inRevitObject,
                                                         BaseRevitVariant inRevitVariant)
        {
            try
            {
                //Find the old:
                BaseRevitParameter lOldFPBase = inRevitObject.FindParameterByName(inVelbeRexPropertyFrom.MappingKey);
                if (lOldFPBase != null)
                {
                    Boolean lIsInstance = false;
                    string lIsInstanceString = inVelbeRexPropertyTo.CustomData.FindCustomData(ParametersMgr.sParamIsInstanceCustomDataName);
                    if (String.IsNullOrEmpty(lIsInstanceString))
                    {
                        lIsInstanceString = inVelbeRexPropertyTo.PlatformSpecificCAOData.FindCustomData(ParametersMgr.sParamIsInstancePlatformSpecificCAODataName);
                    }
                    if (!String.IsNullOrEmpty(lIsInstanceString))
                    {
                        if (lIsInstanceString == ParametersMgr.sParamIsInstanceName)
                        {
                            lIsInstance = true;
                        }
                    }
                    return inRevitObject.ReplaceFamilyParameter(inRvtApplication, lOldFPBase, inVelbeRexPropertyTo.Name, lIsInstance);
                }
            }
            catch
            {
            }
            return null;
        }


    }
}
