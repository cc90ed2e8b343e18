/*
 * Represents one variant of a Revit object, backed by a family type, a system element type or an
 * element. It resolves, replaces, renames, removes or creates parameters on behalf of its Parent
 * object. Each parameter operation reads the property's kind from its CustomData entry "Type",
 * falls back to the platform entry "CAD_MappingType", and dispatches to the shared, built-in or
 * family parameter managers. When ReplaceParameter keeps a parameter by finding or renaming it,
 * the old and new mapping keys are recorded through BACSchemaFamilyParameterMapping.
 * FindOrCreateParameter later uses that record to find the parameter under its earlier key.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace VelbeRex.Revit.Addin
{
    public class BaseRevitVariant
    {
        /// <summary>
        /// Identifiers start empty, so a variant whose source has no id parameters reports empty
        /// strings.
        /// </summary>
        public BaseRevitVariant()
        {
            Name = "";
            VelbeRexId = "";
            VelbeRexLinkedVariantIds = "";
        }

        public virtual void Remove() { }
        
        public virtual Autodesk.Revit.DB.FamilyType GetFamilyType() { return null; }

        /// <summary>
        /// The owning object. Every parameter method below searches and changes parameters through
        /// it, so it must be set before those methods are called.
        /// </summary>
        public BaseRevitObject Parent { get; set; }

        public string Name { get; set; }
        public string VelbeRexId { get; set; }
        public string VelbeRexLinkedVariantIds { get; set; }

        /// <summary>
        /// Looks the parameter up in a fixed order: by property name, then by mapping key, then by
        /// the earlier key recorded in the stored mapping. If it is still missing and the
        /// property's HasPropertyInModel parameter exists, that parameter is replaced. Otherwise a
        /// new parameter is created, unless createIfNotFound is false, in which case null is
        /// returned.
        /// </summary>
        public BaseRevitParameter FindOrCreateParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BACObjectCreation.Property inVelbeRexProperty, string inSharedParameterDefaultFilePath, string inSharedParameterUnknownFilePath, Dictionary<string, string> parameterNamestoReplaceInFormulas, bool createIfNotFound = true, BACObjectCreation oCrea = null)
        {
            BaseRevitParameter toRet = Parent.FindParameterByName(inVelbeRexProperty.Name);
            if (toRet == null)
            { 
                toRet = Parent.FindParameterByMappingKey(inVelbeRexProperty.MappingKey);
            }
            if (toRet == null)
            {
                // A key written as the new key by an earlier replacement yields the old key, under
                // which the parameter is still found. Only family and default system family
                // parents provide a document to read the mapping from.
                string initialMappingKey = null;
                if (Parent is RFAFamilyRevitObject)
                    initialMappingKey = BACSchemaFamilyParameterMapping.GetInitialMappingKey((Parent as RFAFamilyRevitObject).RvtDocument, inVelbeRexProperty.MappingKey);
                else if (Parent is DefaultSystemFamilyRevitObject)
                    initialMappingKey = BACSchemaFamilyParameterMapping.GetInitialMappingKey((Parent as DefaultSystemFamilyRevitObject).RvtDocument, inVelbeRexProperty.MappingKey);
                if (!string.IsNullOrEmpty(initialMappingKey))
                {
                    toRet = Parent.FindParameterByMappingKey(initialMappingKey);
                }
            }
            if (toRet == null)
            {
                // An existing parameter for the HasPropertyInModel property is turned into the
                // requested one through ReplaceParameter, instead of a new parameter being added
                // next to it.
                if (inVelbeRexProperty.HasPropertyInModel != null && Parent.FindParameterByMappingKey(inVelbeRexProperty.HasPropertyInModel.MappingKey) != null)
                {
                    return ReplaceParameter(inRvtApplication, inVelbeRexProperty.HasPropertyInModel, inVelbeRexProperty, inSharedParameterDefaultFilePath, inSharedParameterUnknownFilePath, oCrea, parameterNamestoReplaceInFormulas);
                }
                if (toRet == null && createIfNotFound == true)
                {
                    return CreateParameter(inRvtApplication, inVelbeRexProperty, inSharedParameterDefaultFilePath, inSharedParameterUnknownFilePath);
                }
            }
            return toRet;
        }


        public virtual void Rename(string inNewName) { }

        /// <summary>
        /// Turns the parameter of property From into one for property To. When both share a kind,
        /// the matching manager is tried first. If that returns null, or the kinds differ, a
        /// fallback chosen by the source kind runs: built-in sources are matched or recreated,
        /// family sources are renamed, and any other case is removed and recreated. Returns null
        /// when removal fails.
        /// </summary>
        public BaseRevitParameter ReplaceParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BACObjectCreation.Property inVelbeRexPropertyFrom, BACObjectCreation.Property inVelbeRexPropertyTo, string inSharedParameterDefaultFilePath, string inSharedParameterUnknownFilePath, BACObjectCreation oCrea, Dictionary<string, string> parameterNamestoReplaceInFormulas)
        {


            string formatFrom = inVelbeRexPropertyFrom.CustomData.FindCustomData(sParamTypeCustomDataName);
            string formatTo = inVelbeRexPropertyTo.CustomData.FindCustomData(sParamTypeCustomDataName);
            if (string.IsNullOrWhiteSpace(formatFrom))
            {
                formatFrom = inVelbeRexPropertyFrom.PlatformSpecificCAOData.FindCustomData(sParamTypePlatformSpecificCAODataName);
            }
            if (string.IsNullOrWhiteSpace(formatTo))
            {
                formatTo = inVelbeRexPropertyTo.PlatformSpecificCAOData.FindCustomData(sParamTypePlatformSpecificCAODataName);
            }

            // Each branch requires From and To to share the same kind; a null result from the
            // manager falls through to the generic path below.
            if (formatFrom == sParamTypeSharedName && formatFrom == formatTo)
            {
                BaseRevitParameter toRet = SharedParameterMgr.ReplaceParameter(inRvtApplication, inVelbeRexPropertyFrom, inVelbeRexPropertyTo, Parent, this, inSharedParameterDefaultFilePath, inSharedParameterUnknownFilePath, oCrea, parameterNamestoReplaceInFormulas);
                if (toRet != null)
                {
                    return toRet;
                }
            }
            else if (formatFrom == sParamTypeBuiltInName && formatFrom == formatTo)
            {
                BaseRevitParameter toRet = BuiltinParameterMgr.ReplaceParameter(inRvtApplication, inVelbeRexPropertyFrom, inVelbeRexPropertyTo, Parent, this);
                if (toRet != null)
                {
                    return toRet;
                }
            }
            else if (formatFrom == sParamTypeFamilyName && formatFrom == formatTo)
            {
                BaseRevitParameter toRet = FamilyParameterMgr.ReplaceParameter(inRvtApplication, inVelbeRexPropertyFrom, inVelbeRexPropertyTo, Parent, this);
                if (toRet != null)
                {
                    return toRet;
                }
            }
            BaseRevitParameter toRet2 = null;
            // A built-in source whose MappingKey parses as a BuiltInParameter member name, such as
            // "ALL_MODEL_MARK", is searched for directly. If it is not found, a shared replacement
            // is tried, then plain creation of the target; neither of these records a mapping.
            if (formatFrom == sParamTypeBuiltInName)
            {
                BuiltInParameter builtinParam = BuiltInParameter.INVALID;
                if (System.Enum.TryParse(inVelbeRexPropertyFrom.MappingKey, out builtinParam))
                {
                    toRet2 = Parent.FindParameterByBuiltIn(inVelbeRexPropertyTo, builtinParam);
                }
                if (toRet2 == null)
                {
                    BaseRevitParameter replacementForBuiltInParam = SharedParameterMgr.ReplaceParameter(inRvtApplication, inVelbeRexPropertyFrom, inVelbeRexPropertyTo, Parent, this, inSharedParameterDefaultFilePath, inSharedParameterUnknownFilePath, oCrea, parameterNamestoReplaceInFormulas);
                    if (replacementForBuiltInParam != null)
                    { 
                        return replacementForBuiltInParam;
                    }
                    return CreateParameter(inRvtApplication, inVelbeRexPropertyTo, inSharedParameterDefaultFilePath, inSharedParameterUnknownFilePath);
                }
            }
            else if (formatFrom == sParamTypeFamilyName)
            {
                toRet2 = RenameParameter(inRvtApplication, inVelbeRexPropertyFrom, inVelbeRexPropertyTo);
            }
            // A parameter kept in place stores its old key as Name, the new key as Guid, and the
            // property id, which GetInitialMappingKey later reads back. Mappings are recorded only
            // for family and default system family parents.
            if (toRet2 != null)
            {
                RFAFamilyRevitObject famObj = Parent as RFAFamilyRevitObject;
                if (famObj != null)
                {
                    BACSchemaFamilyParameterMapping.Set(famObj.RvtDocument, toRet2.VelbeRexProperty.MappingKey, inVelbeRexPropertyTo.MappingKey, inVelbeRexPropertyTo.BACPropertyId);
                }
                else if (Parent is DefaultSystemFamilyRevitObject)
                {
                    BACSchemaFamilyParameterMapping.Set((Parent as DefaultSystemFamilyRevitObject).RvtDocument, toRet2.VelbeRexProperty.MappingKey, inVelbeRexPropertyTo.MappingKey, inVelbeRexPropertyTo.BACPropertyId);
                }
                return toRet2;
            }
            // The remaining cases delete the source parameter and then create the target. If
            // deletion reports failure, nothing is created and null is returned.
            if (RemoveParameter(inRvtApplication, inVelbeRexPropertyFrom))
            {
                return CreateParameter(inRvtApplication, inVelbeRexPropertyTo, inSharedParameterDefaultFilePath, inSharedParameterUnknownFilePath);
            }
            
            return null;
        }

        /// <summary>
        /// Only family and built-in source kinds can be renamed, both through FamilyParameterMgr.
        /// Other kinds return null, and ReplaceParameter then falls back to remove and create.
        /// </summary>
        public BaseRevitParameter RenameParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BACObjectCreation.Property inVelbeRexPropertyFrom, BACObjectCreation.Property inVelbeRexPropertyTo)
        {
            string formatFrom = inVelbeRexPropertyFrom.CustomData.FindCustomData(sParamTypeCustomDataName);


            if (string.IsNullOrWhiteSpace(formatFrom))
            {
                formatFrom = inVelbeRexPropertyFrom.PlatformSpecificCAOData.FindCustomData(sParamTypePlatformSpecificCAODataName);
            }

            if (!string.IsNullOrWhiteSpace(formatFrom))
            {
                if (formatFrom == sParamTypeFamilyName || formatFrom == sParamTypeBuiltInName)
                {
                    return FamilyParameterMgr.RenameParameter(inRvtApplication, inVelbeRexPropertyFrom, inVelbeRexPropertyTo, Parent, this);
                }

            }
                
            return null;
        }

        /// <summary>
        /// Returns false without touching the model when the kind is empty or is not Shared,
        /// BuiltIn or Family.
        /// </summary>
        public bool RemoveParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BACObjectCreation.Property inVelbeRexProperty)
        {
            string format = inVelbeRexProperty.CustomData.FindCustomData(sParamTypeCustomDataName);

        

            if (string.IsNullOrWhiteSpace(format))
            {
                format = inVelbeRexProperty.PlatformSpecificCAOData.FindCustomData(sParamTypePlatformSpecificCAODataName);
            }

            if (!string.IsNullOrWhiteSpace(format))
            {
                if (format == sParamTypeSharedName)
                {
                    return SharedParameterMgr.RemoveParameter(inRvtApplication, inVelbeRexProperty, Parent, this);
                }
                else if (format == sParamTypeBuiltInName)
                {
                    return BuiltinParameterMgr.RemoveParameter(inRvtApplication, inVelbeRexProperty, Parent, this);
                }
                else if (format == sParamTypeFamilyName)
                {
                    return FamilyParameterMgr.RemoveParameter(inRvtApplication, inVelbeRexProperty, Parent, this);
                }

            }

            return false;
        }


        /// <summary>
        /// Creates the parameter for the property's kind. System parameters are created as shared
        /// parameters through SharedParameterMgr, and an empty or unknown kind returns null.
        /// </summary>
        public BaseRevitParameter CreateParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BACObjectCreation.Property inVelbeRexProperty, string inSharedParameterDefaultFilePath, string inSharedParameterUnknownFilePath)
        {
            string format = inVelbeRexProperty?.CustomData?.FindCustomData(sParamTypeCustomDataName) ?? null;



            if (string.IsNullOrWhiteSpace(format))
            {
                format = inVelbeRexProperty.PlatformSpecificCAOData.FindCustomData(sParamTypePlatformSpecificCAODataName);
            }

            if (!string.IsNullOrWhiteSpace(format))
            {
                if (format == sParamTypeSharedName)
                {
                    return SharedParameterMgr.CreateParameter(inRvtApplication, inVelbeRexProperty, Parent, inSharedParameterDefaultFilePath, inSharedParameterUnknownFilePath);
                }
                else if (format == sParamTypeBuiltInName)
                {
                    return BuiltinParameterMgr.CreateParameter(inRvtApplication, inVelbeRexProperty, Parent);
                }
                else if (format == sParamTypeFamilyName || format == sParamTypeSystemName)
                {
                    if (format == sParamTypeFamilyName)
                    {
                        return FamilyParameterMgr.CreateParameter(inRvtApplication, inVelbeRexProperty, Parent);
                    }
                    else if (format == sParamTypeSystemName)
                    {
                        return SharedParameterMgr.CreateParameter(inRvtApplication,inVelbeRexProperty, Parent, inSharedParameterDefaultFilePath, inSharedParameterUnknownFilePath);
                    }
                }

            }
            
            return null;
        }

        public virtual void MakeCurrent() {}

        /// <summary>
        /// Keys and values used to read a property's parameter kind: the CustomData key "Type" is
        /// checked first, then the platform key "CAD_MappingType". The value is compared with the
        /// four kind names below using C# string equality, which is case-sensitive.
        /// </summary>
        public static string sParamTypeCustomDataName = "Type";
        public static string sParamTypePlatformSpecificCAODataName = "CAD_MappingType";
        public static string sParamTypeSharedName = "Shared";
        public static string sParamTypeBuiltInName = "BuiltIn";
        public static string sParamTypeFamilyName = "Family";
        public static string sParamTypeSystemName = "System";

        /// <summary>
        /// Keys and values that say whether a parameter applies per instance or per type.
        /// </summary>
        public static string sParamIsInstanceCustomDataName = "IsInstance";
        public static string sParamIsInstancePlatformSpecificCAODataName = "CAD_ParameterType"; //Instance/Type
        public static string sParamIsInstanceName = "Instance";
        public static string sParamIsTypeName = "Type";


        

    }
    
    /// <summary>
    /// Variant backed by a family type inside a family document. FamilyManager acts on its current
    /// type, so operations that change the type first make it current.
    /// </summary>
    public class RFAFamilyRevitVariant : BaseRevitVariant
    {
        public Autodesk.Revit.DB.FamilyType mRvtFamilyType;
        private Autodesk.Revit.DB.Document mRvtFamilyDocument;
        public RFAFamilyRevitVariant(Autodesk.Revit.DB.FamilyType inRvtFamilyType,Autodesk.Revit.DB.Document inRvtFamilyDocument, BaseRevitObject inOwnerRevitObject)
        {
            mRvtFamilyDocument = inRvtFamilyDocument;
            mRvtFamilyType = inRvtFamilyType;
            Parent = inOwnerRevitObject;
            Name = inRvtFamilyType.Name;

            // The ids come from family parameters named BC_VARIANT_ID and BC_LINKED_VARIANT_IDS,
            // read for this type; when those parameters are absent the ids stay empty.
            IEnumerable<FamilyParameter> fpenum = inRvtFamilyDocument.FamilyManager.Parameters.Cast<FamilyParameter>();
            FamilyParameter VelbeRexIdParameter = fpenum.FirstOrDefault(x => x.Definition.Name == "BC_VARIANT_ID");
            if (VelbeRexIdParameter != null)
            {
                VelbeRexId = inRvtFamilyType.AsString(VelbeRexIdParameter);
            }
            FamilyParameter VelbeRexLinkedVariantIdsParameter = fpenum.FirstOrDefault(x => x.Definition.Name == "BC_LINKED_VARIANT_IDS");
            if (VelbeRexLinkedVariantIdsParameter != null)
            {
                VelbeRexLinkedVariantIds = inRvtFamilyType.AsString(VelbeRexLinkedVariantIdsParameter);
            }
        }

        public override void Remove()
        {
            // DeleteCurrentType removes whichever type is current, so this type is made current
            // first; the family's current type changes as a result.
            if (mRvtFamilyDocument != null && mRvtFamilyType != null)
            {
                mRvtFamilyDocument.FamilyManager.CurrentType = mRvtFamilyType;
                mRvtFamilyDocument.FamilyManager.DeleteCurrentType();
            }
        }

        public override Autodesk.Revit.DB.FamilyType GetFamilyType()
        {
            return mRvtFamilyType;
        }

        public override void MakeCurrent()
        {
            if (mRvtFamilyDocument != null && mRvtFamilyType != null)
            {
                mRvtFamilyDocument.FamilyManager.CurrentType = mRvtFamilyType;
            }
        }

        public override void Rename(string inNewName)
        {
            // RenameCurrentType renames the current type, so this type must be made current first;
            // this also changes the family's current type.
            MakeCurrent();
            mRvtFamilyDocument.FamilyManager.RenameCurrentType(inNewName);
        }
    }

    /// <summary>
    /// Variant backed by a system element type, or by a plain element when the second constructor
    /// is used; in that case mRvtElementType is null and Remove does nothing.
    /// </summary>
    public class SystemFamilyRevitVariant : BaseRevitVariant
    {
        public Autodesk.Revit.DB.ElementType mRvtElementType;
        public SystemFamilyRevitVariant(Autodesk.Revit.DB.ElementType  inRvtElementType, BaseRevitObject inOwnerRevitObject)
        {
            Name = inRvtElementType.Name;
            mRvtElementType = inRvtElementType;
            Parent = inOwnerRevitObject;

            if (inRvtElementType != null)
            {
                // The ids are read from the type's own parameters named BC_VARIANT_ID and
                // BC_LINKED_VARIANT_IDS, taking the first parameter with each name.
                IEnumerable<Parameter> fpenum = inRvtElementType.Parameters.Cast<Parameter>();
                Parameter VelbeRexIdParameter = fpenum.Where(x => x.Definition.Name == "BC_VARIANT_ID").FirstOrDefault();
                if (VelbeRexIdParameter != null)
                {
                    VelbeRexId = VelbeRexIdParameter.AsString();
                }
                Parameter VelbeRexLinkedVariantIdsParameter = fpenum.Where(x => x.Definition.Name == "BC_LINKED_VARIANT_IDS").FirstOrDefault();
                if (VelbeRexLinkedVariantIdsParameter != null)
                {
                    VelbeRexLinkedVariantIds = VelbeRexLinkedVariantIdsParameter.AsString();
                }
            }
           
        }

        /// <summary>
        /// Reads the ids from an element's parameters instead of a type. No element type is kept,
        /// so Remove has nothing to delete.
        /// </summary>
        public SystemFamilyRevitVariant(Autodesk.Revit.DB.Element inRvtElement, BaseRevitObject inOwnerRevitObject)
        {
            Name = inRvtElement.Name;
            mRvtElementType = null;
            Parent = inOwnerRevitObject;

            if (inRvtElement != null)
            {
                IEnumerable<Parameter> fpenum = inRvtElement.Parameters.Cast<Parameter>();
                Parameter VelbeRexIdParameter = fpenum.Where(x => x.Definition.Name == "BC_VARIANT_ID").FirstOrDefault();
                if (VelbeRexIdParameter != null)
                {
                    VelbeRexId = VelbeRexIdParameter.AsString();
                }
                Parameter VelbeRexLinkedVariantIdsParameter = fpenum.Where(x => x.Definition.Name == "BC_LINKED_VARIANT_IDS").FirstOrDefault();
                if (VelbeRexLinkedVariantIdsParameter != null)
                {
                    VelbeRexLinkedVariantIds = VelbeRexLinkedVariantIdsParameter.AsString();
                }
            }
           
        }

        public override void Remove()
        {
            if (mRvtElementType != null)
            {
                // Deletion errors are swallowed, so a type that cannot be deleted stays in the
                // model and the caller is not told.
                try
                {
                    mRvtElementType.Document.Delete(mRvtElementType.Id);
                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// Does nothing, so callers can call MakeCurrent on any variant before acting on it.
        /// </summary>
        public override void MakeCurrent()
        {
            
        }

        public override void Rename(string inNewName)
        {
            // When the type cannot be renamed, the name stays unchanged and nothing is reported.
            if (mRvtElementType.CanBeRenamed)
            {
                mRvtElementType.Name = inNewName;
            }
        }

    }
}
