using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using VelbeRex.Revit.Addin.Tools;

namespace VelbeRex.Revit.Addin
{
    /// <summary>
    /// Applies a downloaded catalogue object to the Revit object it was matched with (the model file
    /// opened for it, or the element already in the project), then brings it into the active
    /// document. InsertFileTask calls it for interactive downloads, GenerateExport and
    /// SynchronizeFile before they write the model out.
    /// </summary>
    public static class SmartDownload
    {
        /// <summary>
        /// Inside one transaction of the object: its UBO definition, the properties the catalogue
        /// removed, the properties it created, each variant (found by name or id, or created when the
        /// catalogue adds variants) with its property values and ids, the variants the catalogue no
        /// longer has, and the object's BC_* ids. An ids update (sent back after an upload) writes
        /// the ids only.
        /// Then, when inInstanciateInProject is set, the object is loaded into the active document
        /// (AddToDocument may also request the placement of its type for a new download) and its own
        /// document closed; inPlaceInstance also puts one
        /// instance in the document. Exports pass both false: they work on the object's own document.
        /// Returns false when the object could not be written or loaded; the cause is logged, in
        /// the export log when there is one.
        /// </summary>
        public static bool Apply(Autodesk.Revit.ApplicationServices.Application inRvtApplication,
                                 BaseRevitObject inRevitObject,
                                 BACObjectCreation inObjectCreation,
                                 BACCallback.DownloadType inDownloadType,
                                 GenerateExportTools inGenerateExportTools,
                                 string inDefaultSharedParameterFile,
                                 string inUnknownSharedParameterFile,
                                 bool inInstanciateInProject,
                                 bool inPlaceInstance)
        {
            if (inRevitObject == null || inObjectCreation == null)
            {
                return false;
            }
            // Filled when a parameter is replaced, so that formulas naming it can be rewritten.
            Dictionary<string, string> parameterNamestoReplaceInFormulas = new Dictionary<string, string>();

            // Exports run unattended (their tools handle failures and dialogs): no warning may stop them.
            using (BACTransaction transaction = inRevitObject.OpenTransaction(RennoTor.Resources.TransactionBACLoadFamily, inGenerateExportTools != null))
            {
                if (transaction == null)
                {
                    Log(inGenerateExportTools, "SmartDownload : no document to write " + inObjectCreation.Name + " into.");
                    return false;
                }
                try
                {
                    transaction.Start();
                    ApplyToObject(inRvtApplication, inRevitObject, inObjectCreation, inDownloadType == BACCallback.DownloadType.kObjectIdsUpdate,
                                  inDefaultSharedParameterFile, inUnknownSharedParameterFile, parameterNamestoReplaceInFormulas, inGenerateExportTools);
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    // Disposing the transaction rolls back what was written.
                    Log(inGenerateExportTools, "SmartDownload : " + inObjectCreation.Name + " : " + e.Message);
                    return false;
                }
            }

            if (!inInstanciateInProject)
            {
                return true;
            }
            UIDocument targetUIDocument = GlobalApplication.sUIApp?.ActiveUIDocument;
            if (targetUIDocument == null)
            {
                Log(inGenerateExportTools, "SmartDownload : no active document to load " + inObjectCreation.Name + " into.");
                return false;
            }
            // A type, material, view... found in the active document was written there in place;
            // AddToDocument would copy it onto itself.
            if (inRevitObject.IsSystemFamily && targetUIDocument.Document.Equals(inRevitObject.RvtDocument))
            {
                return true;
            }
            // Revit's own load dialog cannot be shown through the API, hence false.
            if (!inRevitObject.AddToDocument(targetUIDocument, false, true, inObjectCreation, inDownloadType, parameterNamestoReplaceInFormulas))
            {
                return false;
            }
            if (inPlaceInstance && inDownloadType != BACCallback.DownloadType.kQuickDownload)
            {
                inRevitObject.CreateAndPlaceInstance();
            }
            // The downloaded (or edited) document has been loaded: it is no longer needed.
            inRevitObject.Close();
            return true;
        }

        private static void ApplyToObject(Autodesk.Revit.ApplicationServices.Application inRvtApplication,
                                          BaseRevitObject inRevitObject,
                                          BACObjectCreation inObjectCreation,
                                          bool inIdsOnly,
                                          string inDefaultSharedParameterFile,
                                          string inUnknownSharedParameterFile,
                                          Dictionary<string, string> parameterNamestoReplaceInFormulas,
                                          GenerateExportTools inGenerateExportTools)
        {
            bool addOrRemoveVariants = !inIdsOnly && inObjectCreation.AddOrRemoveVariants;
            bool addOrRemoveProperties = !inIdsOnly && inObjectCreation.AddOrRemoveProperties;

            if (!inIdsOnly)
            {
                BACUboDefinition uboDefinition = inObjectCreation.UboDefinition;
                if (uboDefinition != null)
                {
                    inRevitObject.InitialiseWithUboDefinition(uboDefinition);
                }

                foreach (BACObjectCreation.Property property in inObjectCreation.RemovedProperties)
                {
                    ParametersMgr.RemoveParameter(inRvtApplication, property, inRevitObject, inRevitObject.CurrentType);
                }

                // A parameter belongs to the whole object: created once, through its current type.
                if (inRevitObject.CurrentType.Parent != null)
                {
                    foreach (BACObjectCreation.Property property in inObjectCreation.CreatedProperties)
                    {
                        SetProperty(inRvtApplication, inRevitObject.CurrentType, property, true, inObjectCreation,
                                    inDefaultSharedParameterFile, inUnknownSharedParameterFile, parameterNamestoReplaceInFormulas, inGenerateExportTools);
                    }
                }
            }

            // VARIANTS: finding a variant writes its BC_* ids and, in a family, makes it the current type.
            List<string> catalogueVariantNames = new List<string>();
            foreach (BACObjectCreation.Variant catalogueVariant in inObjectCreation.Variants)
            {
                bool isNewVariant;
                BaseRevitVariant variant = inRevitObject.FindOrCreateVariant(catalogueVariant, inObjectCreation, out isNewVariant, addOrRemoveVariants);
                if (variant == null)
                {
                    continue;
                }
                catalogueVariantNames.Add(variant.Name);
                if (inIdsOnly)
                {
                    continue;
                }
                foreach (BACObjectCreation.Property property in catalogueVariant.Properties)
                {
                    SetProperty(inRvtApplication, variant, property, addOrRemoveProperties, inObjectCreation,
                                inDefaultSharedParameterFile, inUnknownSharedParameterFile, parameterNamestoReplaceInFormulas, inGenerateExportTools);
                }
            }

            // Only a loadable family owns its types; a system family's types are the project's.
            if (addOrRemoveVariants && !inRevitObject.IsSystemFamily && catalogueVariantNames.Count > 0)
            {
                foreach (BaseRevitVariant variant in inRevitObject.GetAvailablesTypes())
                {
                    if (!catalogueVariantNames.Contains(variant.Name))
                    {
                        variant.Remove();
                    }
                }
            }

            // OBJECT IDS, also for an object without variants
            if (!string.IsNullOrEmpty(inObjectCreation.BACId))
            {
                SharedParameterMgr.FindOrCreateStandardParameter(inRvtApplication, VelbeRexDefaultParameter.sObjectIdParameter, inObjectCreation.BACId, inRevitObject);
                SharedParameterMgr.FindOrCreateStandardParameter(inRvtApplication, VelbeRexDefaultParameter.sObjectVersionParameter, inObjectCreation.BACRevision, inRevitObject);
                SharedParameterMgr.FindOrCreateStandardParameter(inRvtApplication, VelbeRexDefaultParameter.sModelIdParameter, inObjectCreation.BACModelId, inRevitObject);
            }
        }

        /// <summary>
        /// Finds the property's parameter (creating it when allowed, shared parameters from the two
        /// files) and writes the catalogue value for the variant's type. A property that fails is
        /// logged and skipped, so that it does not stop the others.
        /// </summary>
        private static void SetProperty(Autodesk.Revit.ApplicationServices.Application inRvtApplication,
                                        BaseRevitVariant inVariant,
                                        BACObjectCreation.Property inProperty,
                                        bool inCreateIfNotFound,
                                        BACObjectCreation inObjectCreation,
                                        string inDefaultSharedParameterFile,
                                        string inUnknownSharedParameterFile,
                                        Dictionary<string, string> parameterNamestoReplaceInFormulas,
                                        GenerateExportTools inGenerateExportTools)
        {
            try
            {
                BaseRevitParameter parameter = inVariant.FindOrCreateParameter(inRvtApplication, inProperty, inDefaultSharedParameterFile, inUnknownSharedParameterFile,
                                                                                parameterNamestoReplaceInFormulas, inCreateIfNotFound, inObjectCreation);
                if (parameter != null)
                {
                    parameter.SetValue(inProperty, inVariant.GetFamilyType());
                }
            }
            catch (Exception e)
            {
                Log(inGenerateExportTools, "SmartDownload : property " + inProperty.Name + " : " + e.Message);
            }
        }

        private static void Log(GenerateExportTools inGenerateExportTools, string inMessage)
        {
            if (inGenerateExportTools != null)
            {
                inGenerateExportTools.AddLogMessage(inMessage);
            }
            else if (GlobalApplication.sBacEngineMgr != null)
            {
                GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kError, inMessage);
            }
        }
    }
}
