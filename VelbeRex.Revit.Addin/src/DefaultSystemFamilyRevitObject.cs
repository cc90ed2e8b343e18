/*
 * Wraps a Revit system-family element and/or its element type as a BaseRevitObject, so the rest of
 * the add-in can list its types, read and edit its parameters, and exchange it as a "SystemFamily"
 * UBO. The constructor fills identity fields from whichever of the placed element and the type is
 * given, and most methods branch on which of the two fields is non-null. Parameters are built once
 * per type-name key and kept in the mParameters cache, which the Find* methods read through the ""
 * key. The Communication region turns the object into UBO data: an XML category/family definition,
 * a variant with properties, a preview image and a standalone .rvt model. It also copies
 * downloaded types back into a target project and fills their VelbeRex parameters there.
 */
using Autodesk.Revit.Exceptions;
using Microsoft.WindowsAPICodePack.Shell;
using VelbeRex.Revit.Addin.Tools;
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using RennoTor;



namespace VelbeRex.Revit.Addin
{
    /// <summary>
    /// Either field below may be null. A type with no placed element follows the "created type on
    /// session start" path, and most methods check both fields before choosing a source.
    /// </summary>
    public class DefaultSystemFamilyRevitObject : BaseRevitObject
    {
        /// <summary>
        /// Cache of built parameter lists keyed by element type name. It stays null until the first
        /// GetParametersFromCache call creates it, and entries are only added, never removed.
        /// </summary>
        protected Dictionary<string, List<BaseRevitParameter>> mParameters; // strElementType, lstRevitParameter
        /// <summary>
        /// Placed instance of the system family, or null when the object was built from a type
        /// alone; SynchroniseWithInstanceId can set it later.
        /// </summary>
        public Element mRvtSystemFamilyElement;
        /// <summary>
        /// Current element type. CreateVariant and SynchroniseWithInstanceId reassign it, so
        /// parameter reads after those calls follow the new type.
        /// </summary>
        public Autodesk.Revit.DB.ElementType mRvtSystemFamilyElementType;


        /// <summary>
        /// At least one argument has to be non-null, because Name and RvtCategory dereference the
        /// type or the instance. The type is preferred for Name and parameter checks, and the
        /// instance for the category.
        /// </summary>
        public DefaultSystemFamilyRevitObject(Element inRvtSystemFamily, Autodesk.Revit.DB.ElementType inRvtElementType)
        {
            mRvtSystemFamilyElement = inRvtSystemFamily;
            mRvtSystemFamilyElementType = inRvtElementType;
            if (mRvtSystemFamilyElement != null)
            {
                RvtDocument = mRvtSystemFamilyElement.Document;
            }
            if (mRvtSystemFamilyElementType != null)
            {
                // Runs after the instance assignment, so when both are given the type's document
                // is the one kept.
                RvtDocument = mRvtSystemFamilyElementType.Document;
            }

            // The type name wins. For example, a wall instance whose type is "Generic 200mm" gets
            // Name "Generic 200mm", and the instance's own name is used only when no type is
            // passed.
            Name = (inRvtElementType != null ? inRvtElementType.Name : inRvtSystemFamily.Name);
            Description = "";

            RvtCategory = (inRvtSystemFamily != null ? inRvtSystemFamily.Category : inRvtElementType.Category);
            IsSystemFamily = true;


            // Check VelbeRex Parameters
            CheckVelbeRexParameters(inRvtElementType != null ? inRvtElementType : inRvtSystemFamily);

            if (inRvtSystemFamily != null)
            {
                // RvtInstancesIds and RvtInstanceCurrentTypes are filled in step: the instance id
                // string, plus the type name or "" when no type is known.
                RvtInstancesIds.Add(inRvtSystemFamily.Id.IntegerValue.ToString());
                RvtInstanceCurrentTypes.Add(inRvtElementType != null ? inRvtElementType.Name : "");
                RvtCurrentInstanceId = inRvtSystemFamily.Id.IntegerValue.ToString();
            }

            if (inRvtElementType != null)
            {
                RvtDefinitionId = GetCAOId(inRvtElementType);
            }

            // With instance 12345 and type 678, RvtId is "12345"; with only the type it falls back
            // to RvtDefinitionId "678"; with only the instance it is "12345".
            RvtId = string.IsNullOrEmpty(RvtCurrentInstanceId) ? RvtDefinitionId : RvtCurrentInstanceId;

            if (inRvtElementType != null)
            {
                // CurrentType stays unset when only an instance is given, which makes
                // GetParameters skip type parameters and FillUboProperties return early.
                CurrentType = new SystemFamilyRevitVariant(inRvtElementType, this);
            }
        }


        /// <summary>
        /// Clears the three VelbeRex identity fields, then fills them from the BC_* parameters,
        /// taking the first parameter found for each name.
        /// </summary>
        protected void CheckVelbeRexParameters(Element inRvtElementToCheck)
        {
            VelbeRexId = "";
            VelbeRexModelId = "";
            VelbeRexRevision = "";
            IEnumerable<Autodesk.Revit.DB.Parameter> parameters = inRvtElementToCheck.Parameters.Cast<Autodesk.Revit.DB.Parameter>();
            Autodesk.Revit.DB.Parameter idParam = parameters
                .Where(x => x.Definition.Name == "BC_OBJECT_ID")
                .FirstOrDefault();
            Autodesk.Revit.DB.Parameter versionParam = parameters
                .Where(x => x.Definition.Name == "BC_OBJECT_VERSION")
                .FirstOrDefault();
            //BC_MODEL_ID
            Autodesk.Revit.DB.Parameter modelIdParam = parameters
                .Where(x => x.Definition.Name == "BC_MODEL_ID")
                .FirstOrDefault();

            // Id and revision are taken only as a pair: if either is missing or has no value, all
            // three fields stay "". The model id is optional and read only inside this branch.
            if (idParam != null && versionParam != null && idParam.HasValue && versionParam.HasValue)
            {
                VelbeRexId = idParam.AsString();
                VelbeRexRevision = versionParam.AsString();
                if (modelIdParam != null)
                {
                    VelbeRexModelId = modelIdParam.AsString();
                }
            }
        }

        /// <summary>
        /// The definition id is the type's integer element id as a decimal string, the same form
        /// used for instance ids and compared in SynchroniseWithInstanceId.
        /// </summary>
        protected static string GetCAOId(Autodesk.Revit.DB.ElementType inElementType)
        {
            return inElementType.Id.IntegerValue.ToString();
        }


        /// <summary>
        /// Upcasts the system variants into the base list the BaseRevitObject contract expects; the
        /// order is that of GetAvailablesSystemTypes.
        /// </summary>
        public override List<BaseRevitVariant> GetAvailablesTypes()
        {
            List<BaseRevitVariant> lstTypes = new List<BaseRevitVariant>();

            foreach (SystemFamilyRevitVariant type in GetAvailablesSystemTypes())
            {
                lstTypes.Add(type);
            }

            return lstTypes;
        }

        /// <summary>
        /// Lists sibling types of the same family name, each wrapped as a SystemFamilyRevitVariant
        /// owned by this object. Without a placed element it scans the whole document by category;
        /// otherwise it asks the element for its valid types.
        /// </summary>
        protected List<SystemFamilyRevitVariant> GetAvailablesSystemTypes()
        {
            List<SystemFamilyRevitVariant> lstTypes = new List<SystemFamilyRevitVariant>();

            if (mRvtSystemFamilyElement == null)
            {
                // CREATED TYPE ON SESSION START
                foreach (Element element in new FilteredElementCollector(RvtDocument).OfCategory((Autodesk.Revit.DB.BuiltInCategory)mRvtSystemFamilyElementType.Category.Id.IntegerValue).WhereElementIsElementType())
                {
                    // The collector is limited to element types, so this cast is expected to
                    // succeed for every element it yields.
                    Autodesk.Revit.DB.ElementType rvtElementType = element as Autodesk.Revit.DB.ElementType;
                    // Category alone would mix families; for example, in the walls category, basic
                    // and curtain wall types have different FamilyName values, and only those
                    // matching the current type are kept.
                    if (rvtElementType.FamilyName == mRvtSystemFamilyElementType.FamilyName)
                    {
                        lstTypes.Add(new SystemFamilyRevitVariant(rvtElementType, this));
                    }
                }
                return lstTypes;
            }
            // GetValidTypes gives the types this placed element may switch to, which can span
            // several families; the check below narrows them down.
            foreach (ElementId idType in mRvtSystemFamilyElement.GetValidTypes())
            {
                Autodesk.Revit.DB.ElementType rvtElementType = mRvtSystemFamilyElement.Document.GetElement(idType) as Autodesk.Revit.DB.ElementType;
                // With no current type known, every valid type is accepted.
                if (mRvtSystemFamilyElementType == null || rvtElementType.FamilyName == mRvtSystemFamilyElementType.FamilyName)
                {
                    lstTypes.Add(new SystemFamilyRevitVariant(rvtElementType, this));
                }
            }
            return lstTypes;
        }


        /// <summary>
        /// Transactions opened here target RvtDocument, the document this object was read from.
        /// </summary>
        public override BACTransaction OpenTransaction(string inTransactionName, bool inSilentMode)
        {
            return new BACTransaction(RvtDocument, inTransactionName, inSilentMode);
        }

        #region Variant

        /// <summary>
        /// Duplicates the current type under inVariantName. Being a model change, it needs an open
        /// transaction, for example one from OpenTransaction. Returns null when no type can be
        /// resolved.
        /// </summary>
        public override BaseRevitVariant CreateVariant(string inVariantName)
        {
            // With a placed element, the type is re-read from the element's current type id
            // instead of the cached field, so a type change on the element is picked up.
            Autodesk.Revit.DB.ElementType type = mRvtSystemFamilyElement == null ? mRvtSystemFamilyElementType : RvtDocument.GetElement(mRvtSystemFamilyElement.GetTypeId()) as Autodesk.Revit.DB.ElementType;

            if (type != null)
            {
                Autodesk.Revit.DB.ElementType newType = type.Duplicate(inVariantName);
                // The new type becomes the object's current type, so later parameter reads and
                // placements use the duplicate.
                mRvtSystemFamilyElementType = newType;
                return new SystemFamilyRevitVariant(newType, this);
            }

            return null;
        }

        /// <summary>
        /// Resolves a Revit type for a VelbeRex variant in three steps: exact name, then VelbeRex
        /// id with a rename, then duplication when inCreateIfNotFound is set. The standard VelbeRex
        /// parameters are written on the result. isNewVariant is true only when step three produced
        /// a type.
        /// </summary>
        public override BaseRevitVariant FindOrCreateVariant(BACObjectCreation.Variant inVelbeRexVariant, BACObjectCreation inVelbeRexObject, out bool isNewVariant, bool inCreateIfNotFound = true, bool inAddVelbeRexParameters = true)
        {
            isNewVariant = false;
            List<BaseRevitVariant> lstTypes = GetAvailablesTypes();
            SystemFamilyRevitVariant systemFamilyType = null;

            // BY NAME
            foreach (BaseRevitVariant variant in lstTypes)
            {
                if (variant.Name == inVelbeRexVariant.Name && variant is SystemFamilyRevitVariant)
                {
                    systemFamilyType = variant as SystemFamilyRevitVariant;
                    break;
                }
            }

            // BY BAC ID
            if (systemFamilyType == null)
            {
                // Matches a type that carries the variant's VelbeRex id under another name. It is
                // renamed to the requested name, so a later lookup by name finds it.
                BaseRevitVariant variant = lstTypes.Find(x => x.VelbeRexId == inVelbeRexVariant.Id);
                if (variant != null && variant.Name != inVelbeRexVariant.Name)
                {
                    variant.Rename(inVelbeRexVariant.Name);
                    systemFamilyType = variant as SystemFamilyRevitVariant;
                }
            }

            // CREATE INSTANCE IF NOT FOUND
            if (systemFamilyType == null)
            {
                // When creation is disabled and nothing matched, the method returns null and
                // writes no parameters.
                if (inCreateIfNotFound)
                {
                    systemFamilyType = CreateVariant(inVelbeRexVariant.Name) as SystemFamilyRevitVariant;
                    isNewVariant = systemFamilyType != null;
                }
            }

            // The object id, version, model id and linked-variant parameters are written only when
            // the variant id parameter call reports success.
            if (systemFamilyType != null && inAddVelbeRexParameters)
            {
                // VARIANT ID PARAMETER
                if (SharedParameterMgr.FindOrCreateStandardParameter(RvtDocument.Application, VelbeRexDefaultParameter.sVariantIdParameter, inVelbeRexVariant.Id, this))
                {
                    // OBJECT ID PARAMETER
                    SharedParameterMgr.FindOrCreateStandardParameter(RvtDocument.Application, VelbeRexDefaultParameter.sObjectIdParameter, inVelbeRexObject.BACId, this);
                    // OBJECT VERSION PARAMETER
                    SharedParameterMgr.FindOrCreateStandardParameter(RvtDocument.Application, VelbeRexDefaultParameter.sObjectVersionParameter, inVelbeRexObject.BACRevision, this);
                    // OBJECT MODEL ID PARAMETER
                    SharedParameterMgr.FindOrCreateStandardParameter(RvtDocument.Application, VelbeRexDefaultParameter.sModelIdParameter, inVelbeRexObject.BACModelId, this);
                    //LINKED VARIANT IDS PARAMETER
                    if (inVelbeRexVariant.LinkedVariants.Any())
                    {
                        // Linked variant ids are joined with ';'. For example, ids "A1" and "B2"
                        // give "A1;B2", which FillUboProperties splits back on the same separator.
                        string idsConcatUsingLinq = string.Join(";", inVelbeRexVariant.LinkedVariants.Select(lv => lv.Id));
                        systemFamilyType.VelbeRexLinkedVariantIds = idsConcatUsingLinq;
                        SharedParameterMgr.FindOrCreateStandardParameter(RvtDocument.Application, VelbeRexDefaultParameter.sLinkedVariantIdsParameter, idsConcatUsingLinq, this);
                    }
                }
            }

            return systemFamilyType;
        }

        /// <summary>
        /// Linear scan over all non-type elements, comparing integer ids as strings. With no match,
        /// both fields keep their previous values.
        /// </summary>
        public override void SynchroniseWithInstanceId(string inCaoId)
        {
            foreach (Element element in new FilteredElementCollector(RvtDocument).WhereElementIsNotElementType())
            {
                if (element.Id.IntegerValue.ToString() == inCaoId)
                {
                    mRvtSystemFamilyElement = element;
                    mRvtSystemFamilyElementType = element.Document.GetElement(element.GetTypeId()) as Autodesk.Revit.DB.ElementType;
                    return;
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns a cached list for inElementType, or derives one from the first cached list. It
        /// returns null only on the first call, when it creates the empty cache; GetParameters then
        /// builds and stores the list.
        /// </summary>
        protected List<BaseRevitParameter> GetParametersFromCache(string inElementType)
        {
            if (mParameters != null)
            {
                if (mParameters.ContainsKey(inElementType))
                {
                    return mParameters[inElementType];
                }

                // An empty key shares the first entry's list object instead of copying it. For
                // example, after GetParameters("Generic 200mm"), a call with "" returns that same
                // list.
                if (string.IsNullOrEmpty(inElementType))
                {
                    mParameters.Add(inElementType, mParameters.First().Value);
                    return mParameters.First().Value;
                }

                // Any other new key gets per-parameter copies made for that type name. Copies that
                // come back null are dropped, so this list can be shorter than the first one.
                List<BaseRevitParameter> lstRevitParameters = new List<BaseRevitParameter>();
                foreach (BaseRevitParameter revitParameter in mParameters.First().Value)
                {
                    BaseRevitParameter copiedRevitParameter = revitParameter.MakeCopy(inElementType);
                    if (copiedRevitParameter != null)
                    {
                        lstRevitParameters.Add(copiedRevitParameter);
                    }
                }
                mParameters.Add(inElementType, lstRevitParameters);
                return lstRevitParameters;
            }

            // The cache is created here so the Add at the end of GetParameters has a dictionary to
            // write into.
            mParameters = new Dictionary<string, List<BaseRevitParameter>>();

            return null;
        }

        /// <summary>
        /// Builds the wrapped parameter list in four passes: type parameters, instance parameters,
        /// global VelbeRex parameters, then BacId/BacVersion. The result is cached under
        /// inElementType, so later calls with that key return the cached list without re-reading
        /// Revit.
        /// </summary>
        public override List<BaseRevitParameter> GetParameters(string inElementType)
        {
            List<BaseRevitParameter> lstParams = GetParametersFromCache(inElementType);
            if (lstParams != null)
            {
                return lstParams;
            }

            lstParams = new List<BaseRevitParameter>();
            // TYPE
            if (mRvtSystemFamilyElementType != null)
            {
                // Type parameters are read only when CurrentType exists, which the constructor
                // sets only when a type was passed.
                if (CurrentType != null)
                {

                    foreach (Autodesk.Revit.DB.Parameter parameter in mRvtSystemFamilyElementType.Parameters)
                    {
                        bool bIsInstance = false;
                        // A parameter counts as instance-bound only when the project binding map
                        // has its definition with an InstanceBinding; built-in parameters not in
                        // the map stay false.
                        BindingMap bindingMap = RvtDocument.ParameterBindings;
                        if (bindingMap != null)
                        {
                            if (bindingMap.Contains(parameter.Definition))
                            {
                                bIsInstance = bindingMap[parameter.Definition] is InstanceBinding;
                            }
                        }

                        SystemFamilyRevitParameter revitParameter = new SystemFamilyRevitParameter(RvtDocument, parameter, bIsInstance, this);

                        lstParams.Add(revitParameter);
                    }
                }
            }

            // INSTANCE
            if (mRvtSystemFamilyElement != null)
            {
                foreach (Autodesk.Revit.DB.Parameter param in mRvtSystemFamilyElement.Parameters)
                {
                    bool bIsInstance = false;
                    BindingMap bindingMap = RvtDocument.ParameterBindings;
                    if (bindingMap != null)
                    {
                        if (bindingMap.Contains(param.Definition))
                        {
                            bIsInstance = bindingMap[param.Definition] is InstanceBinding;
                        }
                    }

                    SystemFamilyRevitParameter revitParameter = new SystemFamilyRevitParameter(RvtDocument, param, bIsInstance, this);

                    // Check if element already exists in list by property name
                    var existingParam = lstParams.Find(x => x.VelbeRexProperty.Name == revitParameter.VelbeRexProperty.Name);

                    // Deduplication is by VelbeRex property name. Either the new or the
                    // already-listed parameter is tagged with the is-instance custom data, so a
                    // name shared by type and instance keeps the type entry but is flagged as
                    // instance.
                    if (existingParam == null)
                    {
                        revitParameter.VelbeRexProperty.PlatformSpecificCAOData.AddCustomData(ParametersMgr.sParamIsInstancePlatformSpecificCAODataName, ParametersMgr.sParamIsInstanceName);

                        lstParams.Add(revitParameter);
                    }
                    else
                    {
                        existingParam.VelbeRexProperty.PlatformSpecificCAOData.AddCustomData(ParametersMgr.sParamIsInstancePlatformSpecificCAODataName, ParametersMgr.sParamIsInstanceName);

                    }


                    // FILL ELEMENT ID HIDDEN PARAMETER
                    // VelbeRexId_Instance
                    Autodesk.Revit.DB.Parameter ElementIdInstanceParam = mRvtSystemFamilyElement.LookupParameter("VelbeRexId_Instance");
                    // The hidden VelbeRexId_Instance parameter, when present on the element,
                    // receives the current type's integer id, or "" when no type is known.
                    if (ElementIdInstanceParam != null)
                    {
                        var currentTypeId = CurrentElementType != null ? CurrentElementType.Id.IntegerValue.ToString() : "";
                        ElementIdInstanceParam.Set(currentTypeId);
                    }
                }

                // ADD GLOBAL PARAMETERS
                // GROUPS AND SYSTEM FAMILIES AND CURTAIN WALL MULLIONS HAVE TO BE WITHOUT PARAMS
                // See fn AssignCustomParametersIfNeeded
                string revitCategoryLabel = RvtCategory.Name;
                // Global VelbeRex parameters are skipped for a category whose name equals the
                // resource label, and for "Curtain Wall Mullions".
                if (revitCategoryLabel != RennoTor.Resources.chparam23
                    && revitCategoryLabel != "Curtain Wall Mullions")
                {
                    foreach (Autodesk.Revit.DB.Parameter parameter in mRvtSystemFamilyElement.Parameters)
                    {
                        foreach (GlobalApplication.VelbeRexParam globalCustomParam in GlobalApplication.sVelbeRexRevitParameters)
                        {
                            // Global parameters are matched by their English name first. The GUID
                            // check below then decides which of the two branches handles the
                            // parameter.
                            if (parameter.Definition.Name == globalCustomParam.mNameEN)
                            {
                                //EXTERNAL SHARED PARAMETER
                                ExternalDefinition exParam = (parameter.Definition as ExternalDefinition);
                                // A shared definition whose GUID equals the configured one is the
                                // expected shared parameter. Any other definition with the same
                                // name goes to the else branch.
                                if (exParam != null && exParam.GUID == new Guid(globalCustomParam.mGuid))
                                {
                                    // Skipped when the same Parameter object is already listed or
                                    // a listed property already uses this GUID as mapping key, so
                                    // each global parameter is added at most once.
                                    if (lstParams.Find(x => x.FamilyParameter == parameter || x.VelbeRexProperty.MappingKey == globalCustomParam.mGuid) == null)
                                    {
                                        bool bIsInstance = false;
                                        BindingMap bindingMap = RvtDocument.ParameterBindings;
                                        if (bindingMap != null)
                                        {
                                            if (bindingMap.Contains(parameter.Definition))
                                            {
                                                bIsInstance = bindingMap[parameter.Definition] is InstanceBinding;
                                            }
                                        }

                                        SystemFamilyRevitParameter exRevitParameter = new SystemFamilyRevitParameter(RvtDocument, parameter, bIsInstance, this);
                                        lstParams.Add(exRevitParameter);
                                    }
                                }
                                //FAMILY PARAM
                                else
                                {
                                    // Same duplicate test as the shared branch, applied to a
                                    // same-named parameter whose definition is not the configured
                                    // shared one.
                                    if (lstParams.Find(x => x.FamilyParameter == parameter || x.VelbeRexProperty.MappingKey == globalCustomParam.mGuid) == null)
                                    {
                                        bool bIsInstance = false;
                                        BindingMap bindingMap = RvtDocument.ParameterBindings;
                                        if (bindingMap != null)
                                        {
                                            if (bindingMap.Contains(parameter.Definition))
                                            {
                                                bIsInstance = bindingMap[parameter.Definition] is InstanceBinding;
                                            }
                                        }

                                        SystemFamilyRevitParameter fmRevitParameter = new SystemFamilyRevitParameter(RvtDocument, parameter, bIsInstance, this);
                                        lstParams.Add(fmRevitParameter);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // BACID AND BACVERSION FOR SYSTEM FAMILIES: IN CASE OF PLACED ELEMENT IS RvtElement, ELSE IS RvtElementType
            Autodesk.Revit.DB.Parameter bacId = null;
            Autodesk.Revit.DB.Parameter bacVersion = null;
            var bacIdFound = false;
            var bacVersionFound = false;
            
            // Bac parameters are added only when a placed element exists. For an object built from
            // a type alone this whole block is skipped.
            if (mRvtSystemFamilyElement != null)
            {
                foreach (Autodesk.Revit.DB.Parameter param in mRvtSystemFamilyElement.Parameters)
                {
                    // LOAD BACID FROM ELEMENT INSTANCE
                    if (param.Definition.Name == "BacId")
                    {
                        bacId = param;
                        bacIdFound = true;
                    }
                    // LOAD BACVERSION FROM ELEMENT INSTANCE
                    if (param.Definition.Name == "BacVersion")
                    {
                        bacVersion = param;
                        bacVersionFound = true;
                    }
                }
                // IF BACID AND BACVERSION COULD'NT BE FOUND ON THE PLACED ELEMENT TRY ROOT ELEMENT
                if ((bacIdFound == false || bacVersionFound == false) && mRvtSystemFamilyElementType != null)
                {
                    // This fallback reads the type only when a type is known.
                    foreach (Autodesk.Revit.DB.Parameter param in mRvtSystemFamilyElementType.Parameters)
                    {
                        // When either one was missing on the instance, type parameters with these
                        // names overwrite both references, including one already found on the
                        // instance.
                        if (param.Definition.Name == "BacId")
                        {
                            bacId = param;
                        }
                        if (param.Definition.Name == "BacVersion")
                        {
                            bacVersion = param;
                        }
                    }

                }
            }
            // Bac parameters are always wrapped as non-instance, whatever their actual binding.
            if (bacId != null)
            {
                SystemFamilyRevitParameter revitParameter = new SystemFamilyRevitParameter(RvtDocument, bacId, false, this);
                lstParams.Add(revitParameter);
            }
            if (bacVersion != null)
            {
                SystemFamilyRevitParameter revitParameter = new SystemFamilyRevitParameter(RvtDocument, bacVersion, false, this);
                lstParams.Add(revitParameter);
            }

            // The key cannot already exist here: GetParametersFromCache returns early for known
            // keys, and the first call creates an empty dictionary.
            mParameters.Add(inElementType, lstParams);

            return mParameters[inElementType];
        }
        /// <summary>
        /// Makes sure the "" entry exists, then searches it by mapping key, which for built-ins is
        /// the BuiltInParameter enum name such as "ALL_MODEL_MARK".
        /// </summary>
        public override BaseRevitParameter FindParameterByBuiltIn(BACObjectCreation.Property inVelbeRexProperty, BuiltInParameter inRvtBuiltinParameter)
        {
            GetParameters("");

            return mParameters[""].Find(x => x.VelbeRexProperty.MappingKey == inRvtBuiltinParameter.ToString());
        }
        /// <summary>
        /// Searches the "" entry by VelbeRex property name and returns the first match or null.
        /// </summary>
        public override BaseRevitParameter FindParameterByName(string inParameterName)
        {
            GetParameters("");

            return mParameters[""].Find(x => x.VelbeRexProperty.Name == inParameterName);
        }
        /// <summary>
        /// Same "" entry lookup as above, by mapping key.
        /// </summary>
        public override BaseRevitParameter FindParameterByMappingKey(string inParameterMappingKey)
        {
            GetParameters("");
            return mParameters[""].Find(x => x.VelbeRexProperty.MappingKey == inParameterMappingKey);
        }

        /// <summary>
        /// Binds a definition from the shared parameter file to this object's category in the
        /// project. Returns null when the file lacks the name, when a category is missing, or when
        /// creation yields no parameter.
        /// </summary>
        public override BaseRevitParameter CreateSharedParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, string inParamName, string inSharedParametersFilePath,
                       BuiltInParameterGroup inRvtParameterGroup, bool inIsInstance)
        {
            ExternalDefinition rvtExternalDef = SharedParameterMgr.FindDefinitionByName(inRvtApplication, inSharedParametersFilePath, inParamName);
            if (rvtExternalDef != null)
            {
                // SINCE THE CALLING FUNCTION NO LONGER TESTS THE CATEGORIES UNTIL A VALID CATEGORY IS FOUND, IF WE GET TO THIS FUNCTION, ONE OF THE CATEGORIES HAS BEEN VALIDATED
                if ((mRvtSystemFamilyElement != null && mRvtSystemFamilyElement.Category == null)
                    || (mRvtSystemFamilyElementType != null && mRvtSystemFamilyElementType.Category == null))
                {
                    return null;
                }
                // Set new params to the current category
                BuiltInCategory revitBuiltInCategory = (BuiltInCategory)(mRvtSystemFamilyElement != null ? mRvtSystemFamilyElement.Category.Id.IntegerValue : mRvtSystemFamilyElementType.Category.Id.IntegerValue);
                // The placed element's category is used when present, otherwise the type's; both
                // objects are passed so the helper can read the parameter from whichever exists.
                Autodesk.Revit.DB.Parameter rvtParameter = SharedParameterMgr.CreateProjectSharedParameter(mRvtSystemFamilyElement, mRvtSystemFamilyElementType, revitBuiltInCategory, rvtExternalDef, inIsInstance, inRvtParameterGroup);
                if (rvtParameter != null)
                {
                    return new SystemFamilyRevitParameter(RvtDocument, rvtParameter, inIsInstance, this);
                }
            }
            return null;
        }
        /// <summary>
        /// Swaps a parameter's definition at project binding level. It returns the old parameter
        /// when it is a same-named built-in, adds a shared parameter beside a differently named
        /// built-in, and otherwise rebinds and copies the old value to the new parameter.
        /// </summary>
        public override BaseRevitParameter ReplaceSharedParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BaseRevitParameter inParameterToReplace,
                            Autodesk.Revit.DB.Definition inRvtNewDefinition, BuiltInParameterGroup inRvtParameterGroup, bool inIsInstance, BACObjectCreation oCrea,
            Dictionary<string, string> parameterNamestoReplaceInFormulas)
        {
            // NEW
            InternalDefinition oldInternalDef = inParameterToReplace.RvtDefinition as InternalDefinition;

            // SINCE THE CALLING FUNCTION NO LONGER TESTS THE CATEGORIES UNTIL A VALID CATEGORY IS FOUND, IF WE GET TO THIS FUNCTION, ONE OF THE CATEGORIES HAS BEEN VALIDATED
            BuiltInCategory revitBuiltInCategory = (BuiltInCategory)(mRvtSystemFamilyElement != null ? mRvtSystemFamilyElement.Category.Id.IntegerValue : mRvtSystemFamilyElementType.Category.Id.IntegerValue);


            // Built-ins cannot be unbound, so a built-in whose name already matches is kept as it
            // is.
            if (oldInternalDef != null && oldInternalDef.BuiltInParameter != BuiltInParameter.INVALID &&
                oldInternalDef.Name == inRvtNewDefinition.Name)
            {
                return inParameterToReplace;
            }
            // For a differently named built-in, a project shared parameter is created with the new
            // definition and the built-in is left in place.
            if (oldInternalDef != null && oldInternalDef.BuiltInParameter != BuiltInParameter.INVALID)
            {
                return new SystemFamilyRevitParameter(RvtDocument, SharedParameterMgr.CreateProjectSharedParameter(mRvtSystemFamilyElement, mRvtSystemFamilyElementType, revitBuiltInCategory, inRvtNewDefinition as ExternalDefinition, inIsInstance, BuiltInParameterGroup.INVALID), inIsInstance, this);
            }


            // The new binding covers only this object's single category.
            BuiltInCategory builtInCategory = revitBuiltInCategory;
            CategorySet defaultCategories = RvtDocument.Application.Create.NewCategorySet();
            Autodesk.Revit.DB.Category category = RvtDocument.Settings.Categories[builtInCategory];
            defaultCategories.Insert(category);
            BindingMap bindingMap = RvtDocument.ParameterBindings;
            // The old value string is read before the old binding is removed, so it can be written
            // to the new parameter afterwards.
            string strValue = inParameterToReplace.VelbeRexProperty.InternalValue;
            if (bindingMap.Contains(inParameterToReplace.RvtDefinition))
            {
                // REMOVE OLD PARAMETER
                bindingMap.Remove(inParameterToReplace.RvtDefinition);
            }
            // inIsInstance chooses instance or type binding, which also decides below whether the
            // element or the type is searched for the new parameter.
            Autodesk.Revit.DB.Binding binding = null;
            // ADD NEW PARAMETER
            if (inIsInstance)
            {
                binding = RvtDocument.Application.Create.NewInstanceBinding(defaultCategories);
            }
            else
            {
                binding = RvtDocument.Application.Create.NewTypeBinding(defaultCategories);
            }

            // Insert new binding
            bindingMap.Insert(inRvtNewDefinition, binding, inRvtParameterGroup);

            // The new parameter is looked up by name on the placed element for instance bindings
            // and on the type otherwise; if it is not found there, null is returned after the
            // binding has already been changed.
            Element paramSource = inIsInstance && mRvtSystemFamilyElement != null ? mRvtSystemFamilyElement : mRvtSystemFamilyElementType;
            foreach (Autodesk.Revit.DB.Parameter param in paramSource.Parameters)
            {
                if (param.Definition.Name == inRvtNewDefinition.Name)
                {
                    Autodesk.Revit.DB.Parameter newParam = param;
                    // The value is restored with SetValueString, so it goes through Revit's
                    // display-unit parsing; an empty old value leaves the new parameter at its
                    // default.
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        newParam.SetValueString(strValue);
                    }
                    return new SystemFamilyRevitParameter(RvtDocument, newParam, inIsInstance, this);
                }
            }
            return null;
        }
        /// <summary>
        /// Clears the value, then unbinds the definition from the project only when no placed
        /// element of the category uses a type with another name. Returns true when it found such
        /// an element or unbound the definition, and false when the definition was not bound.
        /// </summary>
        public override bool RemoveSharedParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BaseRevitParameter inParameterToRemove)
        {
            try
            {
                // Clearing the value is best effort; any exception is ignored so the unbinding
                // check still runs.
                inParameterToRemove.SetValue("", "", null);
            }
            catch { }


            // The element's category is used when it exists, otherwise the type's.
            BuiltInCategory revitBuiltInCategory = (BuiltInCategory)(mRvtSystemFamilyElement == null ? mRvtSystemFamilyElementType.Category.Id.IntegerValue : mRvtSystemFamilyElement.Category.Id.IntegerValue);
            // VERIFY IF OTHERS MODELS ON THIS CATEGORY CONTAIN THIS PARAMETER
            foreach (Element element in new FilteredElementCollector(RvtDocument).OfCategory(revitBuiltInCategory).WhereElementIsNotElementType())
            {
                Autodesk.Revit.DB.ElementType elementType = RvtDocument.GetElement(element.GetTypeId()) as Autodesk.Revit.DB.ElementType;
                // Example: with types "A" (this one) and "B" placed in the category, a "B"
                // instance returns true and the binding stays. With no current type this test
                // never passes, so the scan cannot return early.
                if (elementType != null && mRvtSystemFamilyElementType != null)
                {
                    if (elementType.Name != mRvtSystemFamilyElementType.Name)
                    {
                        return true;
                    }
                }
            }
            CategorySet defaultCategories = RvtDocument.Application.Create.NewCategorySet();
            Autodesk.Revit.DB.Category category = RvtDocument.Settings.Categories[revitBuiltInCategory];
            defaultCategories.Insert(category);
            BindingMap bindingMap = RvtDocument.ParameterBindings;
            // Only definitions present in the binding map are removed; otherwise the method
            // reports false.
            if (bindingMap.Contains(inParameterToRemove.RvtDefinition))
            {
                bindingMap.Remove(inParameterToRemove.RvtDefinition);
                return true;
            }
            return false;
        }

        // NOT USABLE FOR SYSTEM FAMILIES
        public override BaseRevitParameter ReplaceFamilyParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BaseRevitParameter inParameterToReplace, string inNewName, bool inIsInstance)
        {
            // Returning null tells callers no family-level replacement was made.
            return null;
        }
        public override BaseRevitParameter CreateFamilyParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, string inParamName, ForgeTypeId inRvtParameterGroup, ForgeTypeId inRvtParameterType, bool inIsInstance)
        {
            return null;
        }
        public override bool RemoveFamilyParameter(Autodesk.Revit.ApplicationServices.Application inRvtApplication, BACObjectCreation.Property inProperty)
        {
            // False tells callers nothing was removed.
            return false;
        }
        public override bool RemoveBuiltInParameter(BuiltInParameter inRvtBuiltinParameter)
        {
            return false;
        }

        #endregion

        #region Communication

        public override void InitialiseWithUboDefinition(BACUboDefinition inVelbeRexUboDefinition)
        {
        }

        /// <summary>
        /// This kind string is written into UboKind by FillUboDefinition.
        /// </summary>
        public override string GetUboKind()
        {
            return "SystemFamily";
        }


        /// <summary>
        /// Adds a single variant for the current type, marked as current, with its linked variant
        /// ids and a copy of every parameter property. Nothing is added without both a type and
        /// CurrentType.
        /// </summary>
        public override void FillUboProperties(BACObjectInfo inObjectInfo, bool inRequestAllTypes)
        {
            // CREATE VARIANT ARRAY
            if (mRvtSystemFamilyElementType == null || CurrentType == null)
            {
                return;
            }
            else
            {
                BACObjectVariant variant = inObjectInfo.Variants.Add();
                variant.Name = CurrentType.Name;
                variant.BacId = CurrentType.VelbeRexId;
                variant.IsCurrent = true;

                // split linkedvariants
                if (!string.IsNullOrEmpty(CurrentType.VelbeRexLinkedVariantIds))
                {
                    // Splitting "A1;B2" gives two linked variant entries with ids "A1" and "B2",
                    // the reverse of the join in FindOrCreateVariant.
                    var splittedVariants = CurrentType.VelbeRexLinkedVariantIds.Split(';').ToList();
                    foreach (var id in splittedVariants)
                    {
                        variant.LinkedVariants.Add().Id = id;
                    }
                }

                //Parameters
                foreach (BaseRevitParameter param in GetParameters(CurrentType.Name))
                {
                    // Properties come from GetParameters keyed by the current type name, so this
                    // call fills or reuses that cache entry.
                    BACObjectProperty property = variant.Properties.Add();
                    param.VelbeRexProperty.CopyTo(property);
                }
            }
        }


        /// <summary>
        /// Builds a standalone imperial project holding a copy of this type and/or instance,
        /// retypes the copies to the copied type, and saves it under the output folder as
        /// "&lt;RvtDefinitionId&gt;.rvt".
        /// </summary>
        public override void FillUboModelInfos(BACObjectInfo inObjectInfo, BACCallback.BACGetModelSignal inSignal)
        {
            // For definition id 678 the file is "678.rvt"; with no type, RvtDefinitionId was never
            // set by the constructor.
            string fileName = RvtDefinitionId + ".rvt";
            string modelFilePath = Path.Combine(inSignal.OutputFolderPath, fileName);

            // CHECK BUILTIN CATEGORIES ACCEPT MODEL (ANNOTATION ET MULTI-CATEGORY)
            inObjectInfo.UseModelFile = false;

            try
            {
                inObjectInfo.UseModelFile = true;
                // PREPARE MODEL BEFORE UPLOAD
                Autodesk.Revit.DB.Document rvtNewDoc = RvtDocument.Application.NewProjectDocument(UnitSystem.Imperial);
                BACTransaction transaction = new BACTransaction(rvtNewDoc, "VelbeRex Create Family System file for upload", true);
                transaction.Start();

                // BY DEFAULT, COPY ALL ON CATEGORY (ORDER IS IMPORTANT)
                List<Autodesk.Revit.DB.ElementId> copiedIds = new List<Autodesk.Revit.DB.ElementId>();
                List<string> copiedLabels = new List<string>();
                // The type is added first and the instance second; the category rules below rely
                // on this order when they remove index 0 or the last item.
                if (mRvtSystemFamilyElementType != null)
                {
                    copiedIds.Add(mRvtSystemFamilyElementType.Id);
                    copiedLabels.Add(mRvtSystemFamilyElementType.Name);
                }
                string revitCategoryLabel = inObjectInfo.CAOCategoryMappingKey;
                // Mullion instances are never copied; only their type goes into the model.
                if (mRvtSystemFamilyElement != null && revitCategoryLabel != "OST_CurtainWallMullions")
                {
                    copiedIds.Add(mRvtSystemFamilyElement.Id);
                }

                // SPECIFIC CHANGES BY CATEGORIES
                bool bIsMultipleCopied = copiedIds.Count > 1;
                // With both type and instance queued, MEP categories drop the type (index 0) and
                // copy only the instance. Host, rebar, stringer/carriage and detail group
                // categories drop the instance and copy only the type.
                if (OSTEnum.MEPFamilies.Contains(revitCategoryLabel) && bIsMultipleCopied)
                {
                    copiedIds.RemoveAt(0);
                }
                else if (OSTEnum.hostFamilies.Contains(revitCategoryLabel) && bIsMultipleCopied)
                {
                    copiedIds.RemoveAt(copiedIds.Count - 1);
                }
                else if ("OST_Rebar" == revitCategoryLabel && bIsMultipleCopied)
                {
                    copiedIds.RemoveAt(copiedIds.Count - 1);
                }
                else if ("OST_StairsStringerCarriage" == revitCategoryLabel && bIsMultipleCopied)
                {
                    copiedIds.RemoveAt(copiedIds.Count - 1);
                }
                else if ("OST_IOSDetailGroups" == revitCategoryLabel && bIsMultipleCopied)
                {
                    copiedIds.RemoveAt(copiedIds.Count - 1);
                }

                CopyPasteOptions copyOptions = new CopyPasteOptions();
                // The duplicate-type-names handler on the copy options decides how name clashes
                // with the new project's own types are handled during the copy.
                copyOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                ICollection<Autodesk.Revit.DB.ElementId> newIds = ElementTransformUtils.CopyElements(RvtDocument, copiedIds, rvtNewDoc, Transform.Identity, copyOptions);
                Autodesk.Revit.DB.ElementId typeId = null;
                //Find copied type
                foreach (Autodesk.Revit.DB.ElementId id in newIds)
                {
                    Autodesk.Revit.DB.ElementType elementType = rvtNewDoc.GetElement(id) as Autodesk.Revit.DB.ElementType;
                    // The copied type is found by name among the new ids; if several match, the
                    // last one is kept.
                    if (elementType != null && copiedLabels.Contains(elementType.Name))
                    {
                        typeId = id;
                    }
                }
                if (typeId != null)
                {
                    // PLACE COPIES ON THE COPIED TYPE
                    foreach (Autodesk.Revit.DB.ElementId id in newIds)
                    {
                        Autodesk.Revit.DB.Element newElement = rvtNewDoc.GetElement(id);
                        if (newElement != null && !(newElement is Autodesk.Revit.DB.ElementType))
                        {
                            // Each copied non-type element is switched to the copied type, so
                            // placed copies reference the uploaded type.
                            newElement.ChangeTypeId(typeId);
                        }
                    }
                }

                // The transaction must be committed before SaveModelInNewProjectFile, which saves
                // and closes the document.
                transaction.Commit();

                SaveModelInNewProjectFile(rvtNewDoc, modelFilePath, inObjectInfo);
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected void SaveModelInNewProjectFile(Document rvtNewDoc, string modelFilePath, BACObjectInfo inObjectInfo, string specialModelName = "")
        {
            try
            {
                // SaveAs overwrites any existing file, and the document is closed without saving
                // again, so the file on disk is the only result.
                rvtNewDoc.SaveAs(modelFilePath, new SaveAsOptions() { OverwriteExistingFile = true });
                rvtNewDoc.Close(false);
                inObjectInfo.ModelPath = modelFilePath;
                string currentCategoryLabel = inObjectInfo.CAOCategoryMappingKey;

                // The user-facing name is the type name, else the instance name; a non-empty
                // specialModelName replaces both.
                string filename = mRvtSystemFamilyElementType != null ? mRvtSystemFamilyElementType.Name : mRvtSystemFamilyElement.Name;
                if (!string.IsNullOrEmpty(specialModelName))
                {
                    filename = specialModelName;
                }

                // SANITIZE STRING
                var invalids = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                //removes any invalid char before upload
                for (int i = 0; i < invalids.Length; i++)
                {
                    // Each invalid file or path character is removed, not replaced. For example,
                    // "Wall: 200/10" becomes "Wall 20010".
                    filename = filename.Replace(invalids[i].ToString(), "");
                }

                // GetExtension reads anything after the last dot, so "Slab 0.25m" yields ".25m"
                // and gets ".rvt" appended to make "Slab 0.25m.rvt".
                string filenameExtension = Path.GetExtension(filename);
                if (filenameExtension != ".rvt")
                {
                    filename += ".rvt";
                }

                inObjectInfo.UserModelFileName = filename;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                // Revit invalid-operation errors while saving are wrapped with this object's name;
                // all others propagate unchanged.
                throw new BACSystemFamilyUploadException(Name, e);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes UboKind and an XML definition made of the built-in category enum name and the
        /// family name, mapped to its configured code when the configuration knows it.
        /// </summary>
        public override void FillUboDefinition(BACObjectInfo inObjectInfo)
        {
            inObjectInfo.UboKind = GetUboKind();

            // The category comes from the placed element when present, otherwise from the type.
            BuiltInCategory revitCategory = (BuiltInCategory)(mRvtSystemFamilyElement != null ? mRvtSystemFamilyElement.Category.Id.IntegerValue : mRvtSystemFamilyElementType.Category.Id.IntegerValue);
            string rvtFamilyName = "";

            if (mRvtSystemFamilyElementType != null)
            {
                rvtFamilyName = mRvtSystemFamilyElementType.FamilyName;
            }
            else
            {
                // With no current type, the first available system type supplies the family name;
                // an empty list leaves it "".
                List<SystemFamilyRevitVariant> availablesSystemTypes = GetAvailablesSystemTypes();
                if (availablesSystemTypes.Count > 0)
                {
                    rvtFamilyName = availablesSystemTypes[0].mRvtElementType.FamilyName;
                }
            }

            string fn = "";
            // Family names known to mFNtoCodeBC are replaced by their code, and
            // GetCategoryAndFamilyNameFromUbo maps them back.
            if (GlobalApplication.sConfig.mFNtoCodeBC.ContainsKey(rvtFamilyName))
            {
                fn = (string)GlobalApplication.sConfig.mFNtoCodeBC[rvtFamilyName];
            }
            else
            {
                fn = rvtFamilyName;
            }


            // Example result:
            // <SystemFamily><BuiltinCategory>OST_Walls</BuiltinCategory><FamilyName>Basic
            // Wall</FamilyName></SystemFamily>, with "Basic Wall" replaced by its code when one is
            // configured.
            string uboDef = "<SystemFamily>";
            uboDef += "<BuiltinCategory>";
            uboDef += revitCategory.ToString();
            uboDef += "</BuiltinCategory>";
            uboDef += "<FamilyName>";
            uboDef += fn;
            uboDef += "</FamilyName>";
            uboDef += "</SystemFamily>";
            inObjectInfo.UboDefinition.XmlString = uboDef;
        }

        /// <summary>
        /// Parses the XML from FillUboDefinition and returns true only when both a category and a
        /// family name were read. Any exception, such as malformed XML or a missing language entry,
        /// makes it return false.
        /// </summary>
        public static bool GetCategoryAndFamilyNameFromUbo(BACObjectCreation inObjectCreation, out string ioRvtCategory, out string ioRvtFamilyName)
        {
            string xmluboDef = inObjectCreation.UboDefinition.XmlString;
            ioRvtCategory = "";
            ioRvtFamilyName = "";
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xmluboDef);
                // Only the children of the first top-level node are read, so the SystemFamily
                // element is expected to be the root.
                if (xmlDocument.ChildNodes.Count > 0)
                {
                    foreach (XmlNode xmlNode in xmlDocument.ChildNodes[0].ChildNodes)
                    {
                        if (xmlNode.Name == "BuiltinCategory")
                        {
                            ioRvtCategory = xmlNode.InnerText;
                        }
                        else if (xmlNode.Name == "FamilyName")
                        {
                            ioRvtFamilyName = xmlNode.InnerText;

                            string lang = GlobalApplication.sConfig.GetLanguageCode();
                            //Localization of the family name
                            if (GlobalApplication.sConfig.mCodeBCtoFN.ContainsKey(ioRvtFamilyName))
                            {
                                // A stored code is translated to the family name for the current
                                // language code.
                                ioRvtFamilyName = (string)GlobalApplication.sConfig.mCodeBCtoFN[ioRvtFamilyName][lang];
                            }
                            else if (GlobalApplication.sConfig.mFNtoCodeBC.ContainsKey(ioRvtFamilyName))
                            {
                                // A stored plain family name is first mapped to its code, then to
                                // the current language's name, so names written in another
                                // language are localized too.
                                string codeBC = (string)GlobalApplication.sConfig.mFNtoCodeBC[ioRvtFamilyName];
                                ioRvtFamilyName = (string)GlobalApplication.sConfig.mCodeBCtoFN[codeBC][lang];
                            }
                        }
                    }
                }
                return !string.IsNullOrEmpty(ioRvtCategory) && !string.IsNullOrEmpty(ioRvtFamilyName);
            }
            catch { }
            return false;
        }

        public override string GetModelName()
        {
            return Name;
        }

        /// <summary>
        /// Returns a base64 image: fixed thumbnails for mullions, detail groups and other groups,
        /// otherwise a 128x128 JPEG type preview, then the current view image. Returns "" without a
        /// type.
        /// </summary>
        public override string GetPreview()
        {
            if (mRvtSystemFamilyElementType != null)
            {
                FamilySymbol rvtFamilySymbol = mRvtSystemFamilyElementType as FamilySymbol;
                if (rvtFamilySymbol != null)
                {
                    // Mullion types are FamilySymbols, so their category is read from the owning
                    // family.
                    BuiltInCategory builtInCategory = (BuiltInCategory)rvtFamilySymbol.Family.FamilyCategoryId.IntegerValue;
                    if (builtInCategory.ToString() == "OST_CurtainWallMullions")
                    {
                        return Convert.ToBase64String(File.ReadAllBytes(ExternalApplication.GetResourceImagePath("MullionThumbnail")));
                    }
                }
                if (mRvtSystemFamilyElementType is Autodesk.Revit.DB.GroupType)
                {
                    BuiltInCategory builtInCategory = (BuiltInCategory)mRvtSystemFamilyElementType.Category.Id.IntegerValue;
                    if (builtInCategory.ToString() == "OST_IOSDetailGroups")
                    {
                        return Convert.ToBase64String(File.ReadAllBytes(ExternalApplication.GetResourceImagePath("DetailGroupThumbnail")));
                    }
                }
                // Any group type that is not a detail group falls through to the generic groups
                // thumbnail.
                if (mRvtSystemFamilyElementType is Autodesk.Revit.DB.GroupType)
                {
                    return Convert.ToBase64String(File.ReadAllBytes(ExternalApplication.GetResourceImagePath("GroupsThumbnail")));
                }
                // GetPreviewImage may return null; the current view image of RvtDocument is then
                // used instead.
                System.Drawing.Bitmap bitmapImg = mRvtSystemFamilyElementType.GetPreviewImage(new System.Drawing.Size(128, 128));
                if (bitmapImg != null)
                {
                    string return_64 = null;
                    using (MemoryStream m = new MemoryStream())
                    {
                        bitmapImg.Save(m, System.Drawing.Imaging.ImageFormat.Jpeg);
                        return_64 = Convert.ToBase64String(m.ToArray());
                    }
                    return return_64;
                }
                else
                {
                    return GetCurrentViewImage(RvtDocument);
                }
            }
            return "";
        }

        /// <summary>
        /// When inInstanciateInProject is set, copies the matching VelbeRex types from this
        /// object's document into the target document, fills the first variant's properties on the
        /// copy, and posts type placement unless this is a quick download. Returns false when
        /// nothing qualifies or an exception is logged.
        /// </summary>
        public override bool AddToDocument(UIDocument inRvtUIDocument, bool inDisplayRevitUILoadOptions, bool inInstanciateInProject, BACObjectCreation inObjectCreation, BACCallback.DownloadType inDownloadType, Dictionary<string, string> parameterNamestoReplaceInFormulas)
        {
            string revitCategoryLabel = inObjectCreation.Category;
            try
            {
                if (inInstanciateInProject)
                {
                    // Candidate types come from this object's document (the downloaded model), not
                    // from the target document.
                    IList<SystemFamilyRevitVariant> availablesSystemTypes = GetAvailablesSystemTypes();
                    List<Autodesk.Revit.DB.ElementId> copiedIds = new List<Autodesk.Revit.DB.ElementId>();

                    foreach (SystemFamilyRevitVariant type in availablesSystemTypes)
                    {
                        // A type is copied only when it carries a VelbeRex id and the creation
                        // data has a variant with the same name.
                        if (type.VelbeRexId != null && !String.IsNullOrEmpty(type.VelbeRexId) && inObjectCreation.Variants.Find(x => x.Name == type.Name) != null)
                        {
                            copiedIds.Add(type.mRvtElementType.Id);
                        }
                    }

                    // NEED TO COPY ON ALL CASE FOR GROUPS
                    if("OST_IOSDetailGroups" == revitCategoryLabel)
                    {
                        copiedIds.Add(mRvtSystemFamilyElementType.Id);
                    }


                    // If nothing qualified, no transaction is opened and false is returned.
                    if (copiedIds.Count > 0)
                    {
                        bool typeAlreadyExists = false;
                        Autodesk.Revit.DB.ElementType elementTypeToPlace = null;
                        // The target document is scanned for a type with the current type's name;
                        // on a match nothing is copied and that type is offered for placement.
                        foreach (Element existingType in new FilteredElementCollector(inRvtUIDocument.Document).OfCategory((BuiltInCategory)mRvtSystemFamilyElementType.Category.Id.IntegerValue).WhereElementIsElementType())
                        {
                            Autodesk.Revit.DB.ElementType existingElementType = existingType as Autodesk.Revit.DB.ElementType;
                            if (existingElementType.Name == mRvtSystemFamilyElementType.Name)
                            {
                                typeAlreadyExists = true;
                                elementTypeToPlace = existingElementType;
                            }
                        }

                        if (!typeAlreadyExists)
                        {
                            BACTransaction transaction = new BACTransaction(inRvtUIDocument.Document, RennoTor.Resources.TransactionBACLoadSystemFamily, false);
                            transaction.Start();

                            // BY DEFAULT COPY ALL VARIANTS (IS_CURRENT, IS_EXPORTED)
                            CopyPasteOptions copyOptions = new CopyPasteOptions();
                            copyOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                            // As in FillUboModelInfos, MEP categories drop the first queued id
                            // when more than one is queued.
                            bool bIsMultipleCopied = copiedIds.Count > 1;
                            if (OSTEnum.MEPFamilies.Contains(revitCategoryLabel) && bIsMultipleCopied)
                            {
                                copiedIds.RemoveAt(0);
                            }
                            ICollection<Autodesk.Revit.DB.ElementId> newIds = ElementTransformUtils.CopyElements(RvtDocument, copiedIds, inRvtUIDocument.Document, Transform.Identity, copyOptions);
                            Element singleElement = null;
                            Autodesk.Revit.DB.ElementType newElementType = null;
                            // Copied ids are sorted into the last element type and the last
                            // non-type element among them.
                            foreach (Autodesk.Revit.DB.ElementId newId in newIds)
                            {
                                Element newElement = inRvtUIDocument.Document.GetElement(newId);
                                if (newElement is Autodesk.Revit.DB.ElementType)
                                {
                                    newElementType = newElement as Autodesk.Revit.DB.ElementType;
                                }
                                else
                                {
                                    singleElement = newElement;
                                }
                            }

                            // ADD VELBEREX PARAMS TO ROOT ELEMENT IF EXISTS TO FILL THEM
                            // ADAPT CODE FOR GROUPS
                            if (inObjectCreation.Variants.Count > 0 && newElementType != null && "OST_IOSDetailGroups" != revitCategoryLabel)
                            {
                                // A temporary wrapper around the copies gives access to
                                // FindOrCreateVariant and the parameter helpers in the target
                                // document.
                                DefaultSystemFamilyRevitObject subRevitObject = new DefaultSystemFamilyRevitObject(singleElement, newElementType);
                                string sharedparamFilePath = SharedParameterMgr.CreateNewDefaultSharedParameterFile("");

                                BaseRevitVariant subRevitVariant;
                                var isNewVariant = false;
                                // Creation is disabled, so the copied type must be found by name
                                // or VelbeRex id; only then are the first variant's properties
                                // applied.
                                subRevitVariant = subRevitObject.FindOrCreateVariant(inObjectCreation.Variants[0], inObjectCreation, out isNewVariant, false, true);
                                if (subRevitVariant != null)
                                {
                                    // Parameters
                                    foreach (BACObjectCreation.Property property in inObjectCreation.Variants[0].Properties)
                                    {
                                        try
                                        {
                                            // Each property is created or found and set
                                            // separately; any exception is ignored so one property
                                            // does not stop the others.
                                            BaseRevitParameter paramToSet = subRevitVariant.FindOrCreateParameter(inRvtUIDocument.Application.Application, property, "", sharedparamFilePath, parameterNamestoReplaceInFormulas, true);
                                            if (paramToSet != null)
                                            {
                                                paramToSet.SetValue(property, null, false);
                                            }
                                        }
                                        catch { }
                                    }
                                }
                            }



                            if (singleElement != null && "OST_IOSDetailGroups" != revitCategoryLabel)
                            {
                                // The copied instance is removed before commit, except for detail
                                // groups, leaving only the type in the project.
                                inRvtUIDocument.Document.Delete(singleElement.Id);
                            }
                            transaction.Commit();

                            // Placement is requested after the commit, so the posted request sees
                            // the committed type.
                            if (newElementType != null && inRvtUIDocument.CanPlaceElementType(newElementType) && inDownloadType != BACCallback.DownloadType.kQuickDownload)
                            {
                                // PUT FIRST TYPE IN ELEMENT PLACEMENT
                                inRvtUIDocument.PostRequestForElementTypePlacement(newElementType);
                            }
                        }
                        else
                        {
                            if (elementTypeToPlace != null && inRvtUIDocument.CanPlaceElementType(elementTypeToPlace) && inDownloadType != BACCallback.DownloadType.kQuickDownload)
                            {
                                // PUT FIRST TYPE IN ELEMENT PLACEMENT
                                inRvtUIDocument.PostRequestForElementTypePlacement(elementTypeToPlace);
                            }
                        }

                        // True means the types were copied or already present, whether or not
                        // placement was posted.
                        return true;
                    }
                    return false;
                }

                // Without instantiation nothing is copied and the call counts as successful.
                return true;
            }
            catch (Exception x)
            {
                // Exceptions are logged as developer errors and reported to the caller as false.
                GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kError, "Error in DefaultSystemFamilyRevitObject.AddToDocument : " + x.Message);
                return false;
            }
        }


        public override void CreateAndPlaceInstance()
        {
        }

        /// <summary>
        /// Writes an empty project made from the application's default template to inFilePath,
        /// overwriting any file. This object's elements are not copied into it.
        /// </summary>
        public override void Save(string inFilePath)
        {
            Document documentTemplate = GlobalApplication.sUIApp.Application.NewProjectDocument(GlobalApplication.sUIApp.Application.DefaultProjectTemplate);


            // SAVE
            try
            {
                SaveAsOptions saveAsOptions = new SaveAsOptions();
                saveAsOptions.OverwriteExistingFile = true;

                // Any exception from SaveAs is caught and the method returns normally.
                documentTemplate.SaveAs(inFilePath, saveAsOptions);
            }
            catch (Exception)
            {
            }
        }
        public override void Close()
        {
        }

        #endregion

        #region Properties

        public Autodesk.Revit.DB.ElementType CurrentElementType
        {
            get { return mRvtSystemFamilyElementType; }
        }

        #endregion

        #region Materials

        /// <summary>
        /// Concatenates the material ids of the instance and of the type without merging, so an id
        /// used by both appears twice.
        /// </summary>
        public override List<Autodesk.Revit.DB.ElementId> GetMaterialsIds()
        {
            List<Autodesk.Revit.DB.ElementId> lstMaterials = new List<Autodesk.Revit.DB.ElementId>();

            if (mRvtSystemFamilyElement != null)
            {
                // The false argument asks Revit for non-paint materials only.
                lstMaterials.AddRange(mRvtSystemFamilyElement.GetMaterialIds(false));
            }

            if (mRvtSystemFamilyElementType != null)
            {
                lstMaterials.AddRange(mRvtSystemFamilyElementType.GetMaterialIds(false));
            }

            return lstMaterials;
        }
        #endregion
    }
}
