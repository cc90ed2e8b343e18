/*
 * Presents one line style as a single-variant object that can be exported and copied between
 * documents. The constructor sets the name, both ids and a CurrentType built from the element.
 * GetParameters reads and caches the style's parameters, and FillUboProperties turns them into one
 * current variant. FillUboModelInfos copies the element into a new metric project saved under its
 * id, while AddToDocument deletes a same-named line-category style in the target and copies this
 * one in, all in one transaction.
 */
namespace VelbeRex.Revit.Addin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using VelbeRex.Revit.Addin.Tools;
    using VelbeRex.Revit.Addin.Tools.Auxiliary;

    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.ApplicationServices;
    using SharedTorveLor.RevitVariants;

    // Instances et Types de Systemes

    public class LineStyleRevitObject : DefaultSystemFamilyRevitObject
    {
        /// <summary>
        /// Typed view of the wrapped element; null when the element given to the constructor is not
        /// a GraphicsStyle.
        /// </summary>
        GraphicsStyle mLineStyle = null;

        public LineStyleRevitObject(Element inElement)
            : base(inElement, null)
        {
            mLineStyle = inElement as GraphicsStyle;

            Name = inElement.Name;
            Description = "";
            // The element id as a decimal string serves as both definition and instance id, e.g.
            // id 8812 gives "8812".
            RvtDefinitionId = inElement.Id.IntegerValue.ToString();
            RvtId = RvtDefinitionId;
            // The only variant wraps the element itself; its linked ids start empty, so
            // FillUboProperties adds no linked variants unless they are set later.
            CurrentType = new SystemFamilyRevitVariant(inElement, this);
            CurrentType.Name = this.Name;
            CurrentType.VelbeRexId = "";
            CurrentType.Parent = this;
            CurrentType.VelbeRexLinkedVariantIds = "";
            RvtCategory = inElement.Category;
        }

        public override void FillUboModelInfos(BACObjectInfo inObjectInfo, BACCallback.BACGetModelSignal inSignal)
        {
            // The model file is named after the definition id, e.g. "8812.rvt" in the signal's
            // output folder.
            string tUboModelFileName = RvtDefinitionId + ".rvt";
            string tProjectPathName = System.IO.Path.Combine(inSignal.OutputFolderPath, tUboModelFileName);

            inObjectInfo.UseModelFile = false;

            try
            {
                inObjectInfo.UseModelFile = true;
                // A blank metric project receives the copy.
                Document outProject = RvtDocument.Application.NewProjectDocument(UnitSystem.Metric);

                List<ElementId> elementsToCopy = new List<ElementId>();
                List<string> parameterdIdsToCopy = new List<string>();

                // If the base element is null the copy list stays empty.
                if (mRvtSystemFamilyElement is not null)
                {
                    elementsToCopy.Add(mRvtSystemFamilyElement.Id);
                }

                using (Transaction transactionCopy = new Transaction(outProject, "Copy elements"))
                {
                    transactionCopy.Start();
                    CopyPasteOptions options = new CopyPasteOptions();
                    // Duplicate type names met during the copy go to this handler instead of the
                    // default handling.
                    options.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                    // Copy
                    ElementTransformUtils.CopyElements(this.RvtDocument, elementsToCopy, outProject, Transform.Identity, options);

                    // Handle and disable all the popups before commit transaction
                    FailureHandlingOptions failOpt = transactionCopy.GetFailureHandlingOptions();
                    failOpt.SetFailuresPreprocessor(new HidePasteDuplicateTypesPreprocessor());
                    // The copy is committed before saving so that the style is in the saved file.
                    transactionCopy.Commit();
                }

                SaveModelInNewProjectFile(outProject, tProjectPathName, inObjectInfo, "");
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }
        /// <summary>
        /// Only the kind is written here.
        /// </summary>
        public override void FillUboDefinition(BACObjectInfo inObjectInfo)
        {
            inObjectInfo.UboKind = GetUboKind();
        }
        /// <summary>
        /// Always a single variant wrapping this object.
        /// </summary>
        public override List<BaseRevitVariant> GetAvailablesTypes()
        {
            return new List<BaseRevitVariant> { new LineStyleRevitVariant(this) };
        }

        /// <summary>
        /// The arguments are not consulted: a new variant over this object is returned on each call
        /// and reported as new.
        /// </summary>
        public override BaseRevitVariant FindOrCreateVariant(BACObjectCreation.Variant inVelbeRexVariant, BACObjectCreation inVelbeRexObject,
            out bool isNewVariant,
            bool inCreateIfNotFound = true, bool inAddVelbeRexParameters = true)
        {
            isNewVariant = true;
            return new LineStyleRevitVariant(this);
        }
        /// <summary>
        /// Results are cached per inElementType; a cached list is returned as it is.
        /// </summary>
        public override List<BaseRevitParameter> GetParameters(string inElementType)
        {
            // Read parameters from Cache
            List<BaseRevitParameter> tResult = GetParametersFromCache(inElementType);
            if (tResult is not null)
            {
                return tResult;
            }

            tResult = new List<BaseRevitParameter>();

            // Extract parameters
            ParameterSet tRvtParameters = mLineStyle.Parameters;
            // Only a non-null set is cached; otherwise an empty list is returned uncached, so the
            // next call reads the element again.
            if (tRvtParameters is not null)
            {
                foreach (Parameter tRvtParameter in tRvtParameters)
                {
                    tResult.Add(new SystemFamilyRevitParameter(RvtDocument, tRvtParameter, false, this));
                }

                // Put into cache
                mParameters.Add(inElementType, tResult);
                return tResult;
            }

            return tResult;
        }

        /// <summary>
        /// Uses the "" key, so it shares its cached list with any other GetParameters("") call;
        /// inRequestAllTypes has no effect because there is only one variant.
        /// </summary>
        public override void FillUboProperties(BACObjectInfo inObjectInfo, bool inRequestAllTypes)
        {
            List<BaseRevitParameter> revitParameters = this.GetParameters("");

            BACObjectVariant newVariant = inObjectInfo.Variants.Add();
            newVariant.Name = this.CurrentType.Name;
            newVariant.IsCurrent = true;

            if (!string.IsNullOrEmpty(this.CurrentType.VelbeRexLinkedVariantIds))
            {
                // Split on ';', e.g. "a;b" gives two linked entries.
                IEnumerable<string> linkedIds = this.CurrentType.VelbeRexLinkedVariantIds.Split(';').ToList();

                foreach (string linkedId in linkedIds)
                {
                    newVariant.LinkedVariants.Add().Id = linkedId;
                }
            }

            // Each parameter's property is copied into a new property of the variant.
            foreach (BaseRevitParameter revitParameter in revitParameters)
            {
                BACObjectProperty newProperty = newVariant.Properties.Add();
                revitParameter.VelbeRexProperty.CopyTo(newProperty);
            }
        }

        /// <summary>
        /// Reads the thumbnail image file and returns it Base64-encoded; File.ReadAllBytes throws
        /// if the file is missing.
        /// </summary>
        public override string GetPreview()
        {
            return Convert.ToBase64String(File.ReadAllBytes(ExternalApplication.GetResourceImagePath("LineStyleThumbnail")));
        }

        /// <summary>
        /// Returns false when there is nothing to copy or when any step throws, the error then
        /// being logged.
        /// </summary>
        public override bool AddToDocument(UIDocument inRvtUIDocument
            , bool inDisplayRevitUILoadOptions
            , bool inInstanciateInProject
            , BACObjectCreation inObjectCreation
            , BACCallback.DownloadType inDownloadType
            , Dictionary<string, string> parameterNamestoReplaceInFormulas)
        {
            try
            {
                GetAvailablesSystemTypes();

                List<ElementId> elementsToCopy = new List<ElementId>();

                if (mRvtSystemFamilyElement is not null)
                {
                    elementsToCopy.Add(mRvtSystemFamilyElement.Id);
                }

                // Without an element nothing is deleted or copied.
                if (!elementsToCopy.Any())
                {
                    return false;
                }

                using (Transaction transactionCopy = new Transaction(inRvtUIDocument.Document, "Copy elements"))
                {
                    transactionCopy.Start();


                    // Category ids from Utils.GetLineCategories limit the deletion below to styles
                    // whose category is in this list.
                    List<ElementId> lst = Utils.GetLineCategories(inRvtUIDocument.Document);
                    FilteredElementCollector FEC_Related_Line =
                        new FilteredElementCollector(inRvtUIDocument.Document).OfClass(typeof(GraphicsStyle));

                    foreach (Element ele in FEC_Related_Line.ToElements())
                    {
                        // The collector is restricted to GraphicsStyle, so this cast does not
                        // yield null.
                        GraphicsStyle curLine = ele as GraphicsStyle;
                        // Both the category and the name must match; the first such style is
                        // deleted so the copy replaces it, and break limits this to one.
                        if (lst.Contains(curLine.GraphicsStyleCategory.Id) && curLine.Name == mRvtSystemFamilyElement.Name)
                        {
                            inRvtUIDocument.Document.Delete(curLine.Id);
                            break;
                        }
                    }

                    // Default options here, unlike the export path, so no duplicate type name
                    // handler is set.
                    CopyPasteOptions options = new CopyPasteOptions();

                    // Copy
                    ElementTransformUtils.CopyElements(this.RvtDocument, elementsToCopy, inRvtUIDocument.Document, Transform.Identity, options);

                    // If anything throws before Commit, disposing the started transaction rolls
                    // back the deletion as well.
                    transactionCopy.Commit();
                }

                return true;
            }
            catch (Exception exc)
            {
                GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kError,
                    "Error in LineStyleRevitObject.AddToDocument : " + exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Fixed kind written by FillUboDefinition.
        /// </summary>
        public override string GetUboKind()
        {
            return "LineStyle";
        }
    }
}
