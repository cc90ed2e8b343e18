/*
 * Wraps a placed loadable family instance and its type so the add-in's generic object calls can
 * read and edit it. Almost every override forwards to an RFAFamilyRevitObject built over the
 * family's own editable document when one is held. Without one, it falls back to the system-family
 * base behaviour or returns null or false. That helper is created by EditFamily, which
 * OpenTransaction calls, and which FillUboProperties calls when all types are requested; Close
 * releases it, and each EditFamily call first closes the previous one. FillUboModelInfos instead
 * opens its own short-lived helper and closes it before returning.
 */
namespace VelbeRex.Revit.Addin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VelbeRex.Revit.Addin.Tools;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.ApplicationServices;

    internal class FamilyInstanceRevitObject : DefaultSystemFamilyRevitObject
    {
        /// <summary>
        /// Placed instance being wrapped; re-derived from the base element whenever
        /// SynchroniseWithInstanceId runs.
        /// </summary>
        FamilyInstance mRvtFamilyInstance = null;
        /// <summary>
        /// Type of the instance; its Family is what EditFamily and FillUboModelInfos open, and its
        /// FamilyName is the model name.
        /// </summary>
        FamilySymbol mRvtFamilySymbol = null;
        /// <summary>
        /// Helper over the opened family document. It is null until EditFamily succeeds and again
        /// after Close, and whether it is null decides which branch every forwarding member takes.
        /// </summary>
        RFAFamilyRevitObject mRFAFamilyRevitObject = null;

        public FamilyInstanceRevitObject(FamilyInstance inRvtFamilyInstance, FamilySymbol inRvtFamilySymbol)
            : base(inRvtFamilyInstance, inRvtFamilySymbol)
        {
            mRvtFamilyInstance = inRvtFamilyInstance;
            mRvtFamilySymbol = inRvtFamilySymbol;
            // Marks the object as a loadable family rather than a system one for code that reads
            // the base flag.
            IsSystemFamily = false;

            // Get  FamilySymbol Parameters
            IEnumerable<Parameter> tRvtParameters = inRvtFamilySymbol.Parameters.Cast<Parameter>(); // ICollection<Parameter>
            // Both start empty so they hold a string even when neither parameter is present or has
            // a value.
            this.Name = "";
            this.Description = "";
            Parameter tNameParam = inRvtFamilySymbol.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME);
            Parameter tDescriptionParam = inRvtFamilySymbol.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
            if (tNameParam != null && tNameParam.HasValue)
            {
                this.Name = tNameParam.AsString();
            }
            if (tDescriptionParam != null && tDescriptionParam.HasValue)
            {
                this.Description = tDescriptionParam.AsString();
            }
            // AsString can yield null or blank text; the family name then stands in, e.g. an empty
            // family-name parameter on a type of family "Door-Single" gives Name "Door-Single".
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                this.Name = inRvtFamilySymbol.FamilyName;
            }
            // Turns a null Description from AsString into an empty string, so Description is never
            // null after construction.
            if (string.IsNullOrWhiteSpace(this.Description))
            {
                this.Description = "";
            }

            // Family element id as a decimal string, e.g. id 245871 gives "245871"; every type of
            // the same family therefore gets the same definition id.
            RvtDefinitionId = inRvtFamilySymbol.Family.Id.IntegerValue.ToString();
        }

        /// <summary>
        /// Opens the family afresh on every call, replacing any helper already held, and returns
        /// the helper's transaction; the result is null when the family document could not be
        /// opened.
        /// </summary>
        public override BACTransaction OpenTransaction(string inTransactionName, bool inSilentMode)
        {
            EditFamily();
            return mRFAFamilyRevitObject?.OpenTransaction(inTransactionName, inSilentMode);
        }


        /// <summary>
        /// Each call closes any family-document object already held, then opens the family again
        /// and replaces it.
        /// </summary>
        private void EditFamily()
        {
            Close();
            // When this returns null the helper stays null, because Close has already cleared it,
            // so every forwarding member falls back or returns null or false.
            Document tFamilyDocument = RvtDocument.EditFamily(mRvtFamilySymbol.Family);
            if (tFamilyDocument != null)
            {
                // Crée un objet temporiare pour piloter la famille
                mRFAFamilyRevitObject = new RFAFamilyRevitObject(tFamilyDocument);
            }
        }


        /// <summary>
        /// The base call rebinds the wrapped element and type; the typed fields are then re-derived
        /// from them, becoming null if the new element is not a FamilyInstance or its type not a
        /// FamilySymbol.
        /// </summary>
        public override void SynchroniseWithInstanceId(string inCaoId)
        {
            base.SynchroniseWithInstanceId(inCaoId);
            mRvtFamilyInstance = mRvtSystemFamilyElement as FamilyInstance;
            mRvtFamilySymbol = mRvtSystemFamilyElementType as FamilySymbol;
        }

        /// <summary>
        /// With an open family the types come from the family document; otherwise from the base
        /// implementation.
        /// </summary>
        public override List<BaseRevitVariant> GetAvailablesTypes()
        {
            if (mRFAFamilyRevitObject != null)
            {
                return mRFAFamilyRevitObject.GetAvailablesTypes();
            }
            else
            {
                return base.GetAvailablesTypes();
            }
        }

        /// <summary>
        /// Variants are created only inside the family document, so without a helper this returns
        /// null.
        /// </summary>
        public override BaseRevitVariant CreateVariant(string inVariantName)
        {
            return mRFAFamilyRevitObject?.CreateVariant(inVariantName);
        }

        /// <summary>
        /// Without a helper nothing is searched or created: the out flag is false and the result
        /// null, whatever inCreateIfNotFound says.
        /// </summary>
        public override BaseRevitVariant FindOrCreateVariant(BACObjectCreation.Variant inVelbeRexVariant, BACObjectCreation inVelbeRexObject, out bool isNewVariant, bool inCreateIfNotFound = true, bool inAddVelbeRexParameters = true)
        {

            if (mRFAFamilyRevitObject != null)
            {
                return mRFAFamilyRevitObject.FindOrCreateVariant(inVelbeRexVariant, inVelbeRexObject, out isNewVariant, inCreateIfNotFound, inAddVelbeRexParameters);
            }
            else
            {
                isNewVariant = false;
                return null;
            }
        }

        /// <summary>
        /// Reads parameters from the family document when it is open; otherwise takes the base list
        /// and relabels each parameter's type tag.
        /// </summary>
        public override List<BaseRevitParameter> GetParameters(string inElementType)
        {
            if (mRFAFamilyRevitObject != null)
            {
                return mRFAFamilyRevitObject.GetParameters(inElementType);
            }
            else
            {
                List<BaseRevitParameter> tRes = base.GetParameters(inElementType);

                foreach (BaseRevitParameter tBaseRevitParameter in tRes)
                {
                    // Reads the platform-specific tag that records which kind of parameter this
                    // is.
                    string ParamTypePlatformSpecificCAODataValue = tBaseRevitParameter.VelbeRexProperty
                        .PlatformSpecificCAOData.FindCustomData(ParametersMgr.sParamTypePlatformSpecificCAODataName);
                    // Only a tag equal to the system-type name is rewritten to the family-type
                    // name, so parameters the base describes as system-family ones are reported as
                    // family ones; empty or other tags are left unchanged.
                    if (!string.IsNullOrEmpty(ParamTypePlatformSpecificCAODataValue) &&
                        ParamTypePlatformSpecificCAODataValue == ParametersMgr.sParamTypeSystemName)
                    {
                        tBaseRevitParameter.VelbeRexProperty.PlatformSpecificCAOData.ReplaceCustomData
                            (ParametersMgr.sParamTypePlatformSpecificCAODataName, ParametersMgr.sParamTypeFamilyName);
                    }
                }

                // The relabelled objects are the ones in the list the base returned, so the change
                // is made in place on those objects.
                return tRes;
            }
        }

        /// <summary>
        /// Material ids come from the family document when it is open, otherwise from the base.
        /// </summary>
        public override List<ElementId> GetMaterialsIds()
        {
            if (mRFAFamilyRevitObject != null)
            {
                return mRFAFamilyRevitObject.GetMaterialsIds();
            }
            else
            {
                return base.GetMaterialsIds();
            }
        }

        /// <summary>
        /// Name lookup runs against the family document's parameters when a helper is held, else
        /// against the base's.
        /// </summary>
        public override BaseRevitParameter FindParameterByName(string inParameterName)
        {
            if (mRFAFamilyRevitObject != null)
            {
                return mRFAFamilyRevitObject.FindParameterByName(inParameterName);
            }
            else
            {
                return base.FindParameterByName(inParameterName);
            }
        }

        /// <summary>
        /// Same dispatch as FindParameterByName, looked up by mapping key.
        /// </summary>
        public override BaseRevitParameter FindParameterByMappingKey(string inParameterMappingKey)
        {
            if (mRFAFamilyRevitObject != null)
            {
                return mRFAFamilyRevitObject.FindParameterByMappingKey(inParameterMappingKey);
            }
            else
            {
                return base.FindParameterByMappingKey(inParameterMappingKey);
            }
        }



        /// <summary>
        /// Same dispatch, matching a built-in parameter for the given property.
        /// </summary>
        public override BaseRevitParameter FindParameterByBuiltIn(BACObjectCreation.Property inVelbeRexProperty, BuiltInParameter inRvtBuiltinParameter)
        {
            if (mRFAFamilyRevitObject != null)
            {
                return mRFAFamilyRevitObject.FindParameterByBuiltIn(inVelbeRexProperty, inRvtBuiltinParameter);
            }
            else
            {
                return base.FindParameterByBuiltIn(inVelbeRexProperty, inRvtBuiltinParameter);
            }
        }

        /// <summary>
        /// Shared parameters are added only inside the family document; without a helper this
        /// returns null.
        /// </summary>
        public override BaseRevitParameter CreateSharedParameter(Application inRvtApplication
            , string inParamName
            , string inSharedParametersFilePath
            , BuiltInParameterGroup inRvtParameterGroup, bool inIsInstance)
        {
            return mRFAFamilyRevitObject?.CreateSharedParameter(inRvtApplication, inParamName,
                inSharedParametersFilePath, inRvtParameterGroup, inIsInstance);
        }


        /// <summary>
        /// Replacement, including the renames listed in parameterNamestoReplaceInFormulas, is done
        /// only by the helper; null without one.
        /// </summary>
        public override BaseRevitParameter ReplaceSharedParameter(Application inRvtApplication,
            BaseRevitParameter inParameterToReplace,
            Definition inNewDefinition,
            BuiltInParameterGroup inRvtParameterGroup,
            bool inIsInstance,
            BACObjectCreation oCrea,
            Dictionary<string, string> parameterNamestoReplaceInFormulas)
        {
            return mRFAFamilyRevitObject?.ReplaceSharedParameter(inRvtApplication, inParameterToReplace, inNewDefinition,
                inRvtParameterGroup, inIsInstance, oCrea, parameterNamestoReplaceInFormulas);
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so with no helper nothing is removed and false is
        /// returned.
        /// </summary>
        public override bool RemoveSharedParameter(Application inRvtApplication,
            BaseRevitParameter inParameterToRemove)
        {
            return mRFAFamilyRevitObject != null && mRFAFamilyRevitObject.RemoveSharedParameter(inRvtApplication, inParameterToRemove);
        }

        /// <summary>
        /// Family parameter creation happens in the family document; returns null when no family is
        /// open.
        /// </summary>
        public override BaseRevitParameter CreateFamilyParameter(
            Application inRvtApplication,
            string inParamName
            , ForgeTypeId inRvtParameterGroup
            , ForgeTypeId inRvtParameterType
            , bool inIsInstance)
        {
            return mRFAFamilyRevitObject?.CreateFamilyParameter(inRvtApplication, inParamName, inRvtParameterGroup,
                inRvtParameterType, inIsInstance);
        }


        /// <summary>
        /// Replacing a family parameter under inNewName is left to the helper; null without one.
        /// </summary>
        public override BaseRevitParameter ReplaceFamilyParameter(
            Application inRvtApplication,
            BaseRevitParameter inParameterToReplace,
            string inNewName,
            bool inIsInstance)
        {
            return mRFAFamilyRevitObject?.ReplaceFamilyParameter(inRvtApplication, inParameterToReplace, inNewName,
                inIsInstance);
        }


        /// <summary>
        /// False without a helper; otherwise the helper's result.
        /// </summary>
        public override bool RemoveFamilyParameter(Application inRvtApplication,
            BACObjectCreation.Property inProperty)
        {
            return mRFAFamilyRevitObject != null && mRFAFamilyRevitObject.RemoveFamilyParameter(inRvtApplication, inProperty);
        }

        /// <summary>
        /// Same short-circuit: false when no family is open.
        /// </summary>
        public override bool RemoveBuiltInParameter(BuiltInParameter inRvtBuiltinParameter)
        {
            return mRFAFamilyRevitObject != null && mRFAFamilyRevitObject.RemoveBuiltInParameter(inRvtBuiltinParameter);
        }

        /// <summary>
        /// Initialisation goes to the family document when open, otherwise to the base.
        /// </summary>
        public override void InitialiseWithUboDefinition(BACUboDefinition inVelbeRexUboDefinition)
        {
            if (mRFAFamilyRevitObject != null)
            {
                mRFAFamilyRevitObject.InitialiseWithUboDefinition(inVelbeRexUboDefinition);
            }
            else
            {
                base.InitialiseWithUboDefinition(inVelbeRexUboDefinition);
            }
        }

        /// <summary>
        /// The kind is fixed and does not depend on whether a family is open.
        /// </summary>
        public override string GetUboKind()
        {
            return "RFAFamily";
        }

        /// <summary>
        /// Finds one placed instance of a type by scanning the non-type elements of the type's
        /// category in the type's document. It returns the id of the first FamilyInstance whose
        /// Symbol has the given id, or InvalidElementId when there is none. Each call is a full
        /// collector pass, so FillUboProperties makes one pass per type.
        /// </summary>
        private ElementId FindElementIdFromSymbolId(ElementId inElementId)
        {
            foreach (Element item in new FilteredElementCollector(this.mRvtSystemFamilyElementType.Document)
        .OfCategory((BuiltInCategory)(long)this.mRvtSystemFamilyElementType.Category.Id.IntegerValue).WhereElementIsNotElementType())
            {
                if (item is FamilyInstance)
                {
                    FamilyInstance parent = item as FamilyInstance;
                    if (parent.Symbol.Id == inElementId)
                    {
                        return parent.Id;
                    }
                }
            }
            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// Requesting all types reopens the family so the helper can report all of them; otherwise
        /// an already open helper is used, and without one the variants are built from the
        /// available system types.
        /// </summary>
        public override void FillUboProperties(BACObjectInfo inObjectInfo, bool inRequestAllTypes)
        {
            if (inRequestAllTypes)
            {
                EditFamily();
            }

            if (mRFAFamilyRevitObject != null)
            {
                mRFAFamilyRevitObject.FillUboProperties(inObjectInfo, inRequestAllTypes);
            }
            else
            {
                // Without a resolved type or current type nothing is added to inObjectInfo.
                if (this.mRvtSystemFamilyElementType is null || this.CurrentType is null)
                {
                    return;
                }

                // Each available system type becomes one variant.
                List<SystemFamilyRevitVariant> availableSystemTypes = this.GetAvailablesSystemTypes();

                foreach (SystemFamilyRevitVariant systemFamilyRevitVariant in availableSystemTypes)
                {
                    BACObjectVariant nouveauVariant = inObjectInfo.Variants.Add();
                    nouveauVariant.Name = systemFamilyRevitVariant.Name;
                    nouveauVariant.BacId = systemFamilyRevitVariant.VelbeRexId;
                    // The current flag is a plain name comparison against CurrentType.
                    nouveauVariant.IsCurrent = systemFamilyRevitVariant.Name == this.CurrentType.Name;

                    // The current type's linked ids are copied onto every variant, not only the
                    // current one; e.g. "a;b" adds two linked entries with ids "a" and "b".
                    if (!string.IsNullOrEmpty(this.CurrentType.VelbeRexLinkedVariantIds))
                    {
                        IEnumerable<string> linkedIds = this.CurrentType.VelbeRexLinkedVariantIds.Split(';').ToList();

                        foreach (string linkedId in linkedIds)
                        {
                            nouveauVariant.LinkedVariants.Add().Id = linkedId;
                        }
                    }

                    // Extract Element of FamilyInstance
                    ElementId tTmpInstanceId = this.FindElementIdFromSymbolId(systemFamilyRevitVariant.mRvtElementType.Id);
                    // Properties are filled only for types that have a placed instance; a type
                    // with none gets a variant with no properties.
                    if (tTmpInstanceId != ElementId.InvalidElementId)
                    {
                        // The instance is rewrapped through the factory from its id string, so its
                        // own GetParameters supplies the values.
                        BaseRevitObject varRevitElementTmp = RevitObjectFactory.MakeRevitObject(
                            this.mRvtSystemFamilyElementType.Document,
                            tTmpInstanceId.IntegerValue.ToString());
                        if (varRevitElementTmp is not null)
                        {
                            // The variant name is the element-type key passed to GetParameters.
                            IEnumerable<BaseRevitParameter> parameters = varRevitElementTmp.GetParameters(systemFamilyRevitVariant.Name);
                            foreach (BaseRevitParameter revitParameter in parameters)
                            {
                                BACObjectProperty nouvelleProperty = nouveauVariant.Properties.Add();
                                revitParameter.VelbeRexProperty.CopyTo(nouvelleProperty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When a helper is held it fills inObjectInfo first; a temporary helper over a freshly
        /// opened family document then fills the same object in every case.
        /// </summary>
        public override void FillUboModelInfos(BACObjectInfo inObjectInfo, BACCallback.BACGetModelSignal inSignal)
        {
            if (mRFAFamilyRevitObject != null)
            {
                mRFAFamilyRevitObject.FillUboModelInfos(inObjectInfo, inSignal);
            }

            // Créer un Objet RFA family temporaire
            Document tFamilyDocument = RvtDocument.EditFamily(mRvtFamilySymbol.Family);
            if (tFamilyDocument != null)
            {
                RFAFamilyRevitObject varRFAFamilyTmp = new RFAFamilyRevitObject(tFamilyDocument);
                varRFAFamilyTmp.FillUboModelInfos(inObjectInfo, inSignal);
                // Only the temporary helper is closed; mRFAFamilyRevitObject is left as it was.
                varRFAFamilyTmp.Close();
            }
        }

        /// <summary>
        /// UboKind is always written; the rest of the definition is filled only when a family is
        /// open.
        /// </summary>
        public override void FillUboDefinition(BACObjectInfo inObjectInfo)
        {
            inObjectInfo.UboKind = this.GetUboKind();
            if (mRFAFamilyRevitObject != null)
            {
                mRFAFamilyRevitObject.FillUboDefinition(inObjectInfo);
            }
        }

        /// <summary>
        /// Reads the symbol field, so it follows any rebinding done by SynchroniseWithInstanceId.
        /// </summary>
        public override string GetModelName()
        {
            return this.mRvtFamilySymbol.FamilyName;
        }

        public override string GetPreview()
        {
            return base.GetPreview();
        }

        /// <summary>
        /// Loading into a project is delegated to the helper; false when no family is open.
        /// </summary>
        public override bool AddToDocument(UIDocument inRvtUIDocument
            , bool inDisplayRevitUILoadOptions
            , bool inInstanciateInProject
            , BACObjectCreation inObjectCreation
            , BACCallback.DownloadType inDownloadType
            ,
            Dictionary<string, string>
                parameterNamestoReplaceInFormulas)
        {
            return mRFAFamilyRevitObject != null && mRFAFamilyRevitObject.AddToDocument(inRvtUIDocument,
                inDisplayRevitUILoadOptions, inInstanciateInProject, inObjectCreation, inDownloadType,
                parameterNamestoReplaceInFormulas);
        }

        /// <summary>
        /// Does nothing when no family is open.
        /// </summary>
        public override void CreateAndPlaceInstance()
        {
            if (mRFAFamilyRevitObject != null)
            {
                mRFAFamilyRevitObject.CreateAndPlaceInstance();
            }
        }

        /// <summary>
        /// Clearing the field after closing makes a second Close do nothing and sends the
        /// forwarding members back to their fallbacks.
        /// </summary>
        public override void Close()
        {
            if (mRFAFamilyRevitObject != null)
            {
                mRFAFamilyRevitObject.Close();
                mRFAFamilyRevitObject = null;
            }
        }
    }
}
