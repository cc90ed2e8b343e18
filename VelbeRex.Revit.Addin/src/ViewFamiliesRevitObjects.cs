/*
 * Represents a single project view (a schedule, a drafting view or a sheet) as an exportable
 * VelbeRex object. The constructor records which of the three view kinds the element is, and that
 * choice then drives the naming, the parameter lookup, the preview image, the kind string and the
 * copy strategy. For upload, FillUboModelInfos copies the view into a fresh project document and
 * saves it to a file. For download, AddToDocument copies the view and its matching types into the
 * target document. Both paths share the same helpers: per-element copying, a view copy that also
 * copies the view's detailing, and a sheet copy that rebuilds viewports at their original
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using BACObjectCreation = VelbeRex.BACObjectCreation;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SharedTorveLor.RevitVariants;
using SharedTorveLor;
using VelbeRex.Revit.Addin.Tools;

namespace VelbeRex.Revit.Addin
{
    public class ViewFamiliesRevitObjects : DefaultSystemFamilyRevitObject
    {
        /// <summary>
        /// At most one of these three fields is non-null. Which one is set decides the behaviour of
        /// every kind-dependent method below.
        /// </summary>
        private ViewSchedule mViewSchedule;
        private ViewDrafting mViewDrafting;
        private ViewSheet mViewSheet;
        public ViewFamiliesRevitObjects(Element inElement)
           : base(inElement, null)
        {
            this.mViewSchedule = null;
            this.mViewDrafting = null;
            this.mViewSheet = null;
            if (inElement is ViewSchedule)
            {
                this.mViewSchedule = inElement as ViewSchedule;
            }
            else if (inElement is ViewDrafting)
            {
                this.mViewDrafting = inElement as ViewDrafting;
            }
            else if (inElement is ViewSheet)
            {
                this.mViewSheet = (inElement as ViewSheet);
            }
            // A sheet is named by number and name, for example "A101 - Level 1". Any other element
            // uses its own Name.
            String lName = (this.mViewSheet != null) ? (this.mViewSheet.SheetNumber + " - " + this.mViewSheet.Name) : inElement.Name;
            Name = lName;
            Description = "";

            // The element's integer id as a string is used both as the definition id and as the
            // object id. For example, an id of 12345 later gives the model file name "12345.rvt".
            RvtDefinitionId = inElement.Id.IntegerValue.ToString();
            RvtId = RvtDefinitionId;
            CurrentType = new SystemFamilyRevitVariant(inElement, this);
            CurrentType.Name = lName;
            CurrentType.VelbeRexId = "";
            CurrentType.Parent = this;
            CurrentType.VelbeRexLinkedVariantIds = "";
            RvtCategory = inElement.Category;

        }

        /// <summary>
        /// Builds a new imperial project document and copies the element into it according to its
        /// kind: a schedule is copied directly, a drafting view is copied with its detailing, and a
        /// sheet goes through CopySheet in "upload" mode. The result is saved to the signal's
        /// output folder.
        /// </summary>
        public override void FillUboModelInfos(VelbeRex.BACObjectInfo inObjectInfo, BACCallback.BACGetModelSignal inSignal)
        {
            string lRvtFamilyFileName = this.RvtDefinitionId + ".rvt";
            string lRvtFilePath = Path.Combine(inSignal.OutputFolderPath, lRvtFamilyFileName);
            
            inObjectInfo.UseModelFile = false;

            try
            {
                inObjectInfo.UseModelFile = true;
                Document lRvtFamilyDoc = this.RvtDocument.Application.NewProjectDocument(UnitSystem.Imperial);
                List<ElementId> lElementIDs = new List<ElementId>();
                if (this.mRvtSystemFamilyElement != null)
                    lElementIDs.Add(this.mRvtSystemFamilyElement.Id);

                if (this.mViewSchedule != null)
                {
                    this.DuplicateElementsAcrossDocuments(this.RvtDocument, lElementIDs, lRvtFamilyDoc);
                }
                else if (this.mViewDrafting != null)
                {
                    
                    this.CopyViewsAcrossDocuments(this.RvtDocument, lRvtFamilyDoc, lElementIDs);
                }
                else if (this.mViewSheet != null)
                {
                    ViewSheet originalSheet = this.mRvtSystemFamilyElement as ViewSheet;
                    this.CopySheet(RvtDocument, lRvtFamilyDoc, originalSheet, "upload");
                }
                this.SaveModelInNewProjectFile(lRvtFamilyDoc, lRvtFilePath, inObjectInfo, inObjectInfo.Name);
            }
            catch (Exception)
            {   
                throw;
            }
        }


        /// <summary>
        /// Wraps the view copies and the detailing copies in one transaction group and assimilates
        /// it, so that they form a single undo step in outDoc. Returns a map from each source view
        /// id to its copy.
        /// </summary>
        private Dictionary<ElementId, ElementId> CopyViewsAcrossDocuments(Document inDoc, Document outDoc, List<ElementId> rvtCollect)
        {
            Dictionary<ElementId, ElementId> checkdict = new Dictionary<ElementId, ElementId>();
            using (TransactionGroup g = new TransactionGroup(outDoc, "Views export"))
            {

                g.Start();
                Dictionary<ElementId, ElementId> duplicatedViews = DuplicateElementsAcrossDocuments(inDoc, rvtCollect, outDoc);

                foreach (ElementId id in duplicatedViews.Keys)
                {
                    View originalView = inDoc.GetElement(id) as View;
                    View duplicatedView = outDoc.GetElement(duplicatedViews[id]) as View;

                    this.DuplicateDetailingAcrossViews(originalView, duplicatedView);
                    checkdict.Add(originalView.Id, duplicatedView.Id);
                }
                g.Assimilate();
            }
            return checkdict;
        }
        /// <summary>
        /// Copies each element on its own in a single transaction, so that each source id can be
        /// mapped to the first id the copy returns. A repeated id in elementIds makes
        /// Dictionary.Add throw. Duplicate type names are accepted silently, and the failures
        /// preprocessor is attached before commit.
        /// </summary>
        private Dictionary<ElementId, ElementId> DuplicateElementsAcrossDocuments(Document fromDocument, ICollection<ElementId> elementIds, Document toDocument)
        {
            Dictionary<ElementId, ElementId> result = new Dictionary<ElementId, ElementId>();
            using (Transaction t = new Transaction(toDocument, "Duplicate elements"))
            {
                t.Start();
                CopyPasteOptions opts = new CopyPasteOptions();
                opts.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                ICollection<ElementId> index;
                foreach (ElementId eltid in elementIds) {

                    index = ElementTransformUtils.CopyElements(fromDocument, new ElementId[] { eltid }, toDocument, Transform.Identity, opts);
                    
                    result.Add(eltid, index.ToArray<ElementId>()[0]);

                    }

                t.GetFailureHandlingOptions().SetFailuresPreprocessor(new HidePasteDuplicateTypesPreprocessor());
                t.Commit();
            }
            return result;
        }
        /// <summary>
        /// Collects the elements visible in fromView and keeps only those whose category id is not
        /// InvalidElementId. These are pasted into toView with an identity transform. When none are
        /// found, no transaction is opened.
        /// </summary>
        private void DuplicateDetailingAcrossViews(View fromView, View toView)
        {
            // Find Annotation elements to be copied
            FilteredElementCollector collector = new FilteredElementCollector(fromView.Document, fromView.Id);
            collector.WherePasses(new ElementCategoryFilter(ElementId.InvalidElementId, true));

            ICollection<ElementId> copyableElementIds = collector.ToElementIds();

            if (copyableElementIds.Any())
            {
                // Copy annotations elements
                using (Transaction t = new Transaction(toView.Document, "Duplicate view detailing"))
                {
                    t.Start();

                    CopyPasteOptions opts = new CopyPasteOptions();
                    opts.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                    ElementTransformUtils.CopyElements(fromView, copyableElementIds, toView, Transform.Identity, opts);

                    t.GetFailureHandlingOptions().SetFailuresPreprocessor(new HidePasteDuplicateTypesPreprocessor());
                    t.Commit();
                }
            }
        }

        //This method copies visible elements from a sheet,
        //considering viewports as special types of elements.
        //The sheet is expected to be owner of all the elements. 
        private void CopySheet(Document inDoc, Document outDoc, ViewSheet originalSheet, string mode)
        {
            // Rendering views found on the sheet go into allPlacedViews and are copied as plain
            // elements. Drafting views go into allAssignedViews and are copied with their
            // detailing. Views of any other type are not copied.
            ICollection<ElementId> allPlacedViews = new Collection<ElementId>();
            ICollection<ElementId> allAssignedViews = new Collection<ElementId>();
            Dictionary<ElementId, ElementId> duplicatedSchedules = new Dictionary<ElementId, ElementId>();
            Dictionary<ElementId, ElementId> duplicatedDrafts = new Dictionary<ElementId, ElementId>();

            foreach (ElementId id in originalSheet.GetAllPlacedViews())
            {
                View view = inDoc.GetElement(id) as View;
                if  (view.ViewType == ViewType.Rendering)
                {
                    allPlacedViews.Add(id);
                }
                else if (view.ViewType== ViewType.DraftingView)
                {
                    allAssignedViews.Add(id);
                }

            }

            if (allPlacedViews.Any())
            {
                duplicatedSchedules = DuplicateElementsAcrossDocuments(inDoc, allPlacedViews, outDoc);
            }
            if (allAssignedViews.Any())
            {
                duplicatedDrafts = CopyViewsAcrossDocuments(inDoc, outDoc, allAssignedViews.ToList<ElementId>());
            }

            ICollection<ElementId> originalSheetAsCollection = new Collection<ElementId>()
        {originalSheet.Id};
            ICollection<ElementId> viewportsToBeDeleted = new Collection<ElementId>();
            // This collects every element owned by the sheet except viewports; these are pasted
            // onto the new sheet further down.
            foreach (Element element in new FilteredElementCollector(inDoc).OwnedByView(originalSheet.Id))
            {
                if (element is Viewport == false)
                {
                    viewportsToBeDeleted.Add(element.Id);                                               
                }
            }
            
            string orignum = originalSheet.SheetNumber;
            // In download mode the sheet number is made unique in the target. For example, if
            // "A101" already exists, the code tries "A101(1)", then "A101(2)", and so on until a
            // number is free.
            if(mode=="download")
            {
                
                List<string> sheetnums = GetSheetNumbersDoc(outDoc);
                int suff = 1;
                while (sheetnums.Contains(orignum))
                {
                    orignum = string.Format("{0}({1})", originalSheet.SheetNumber, suff++);
                }
            }

            ViewSheet newSheet = null;

                // Viewports are deleted and the number is changed inside a transaction on the
                // source document so that the copied sheet carries neither the viewports nor the
                // old number. The transaction is rolled back after the target copy commits, which
                // leaves the source document unchanged.
                using (Transaction t = new Transaction(inDoc, "Delete Viewports"))
                {
                    t.Start();

                foreach (Viewport viewport in new FilteredElementCollector(inDoc).OfClass(typeof(Viewport)).Cast<Viewport>().Where(q => q.SheetId == originalSheet.Id).ToList())
                    {
                        inDoc.Delete(viewport.Id);
                    }

                    originalSheet.SheetNumber = orignum;

                    using (Transaction t1 = new Transaction(outDoc, "Copy View Template"))
                    {
                    

                        t1.Start();

                    
                        CopyPasteOptions opts = new CopyPasteOptions();
                        opts.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                    // The sheet is copied first, and then the sheet-owned elements that are not
                    // viewports are pasted onto the new sheet from the original one.
                    newSheet = outDoc.GetElement(ElementTransformUtils.CopyElements(inDoc, originalSheetAsCollection, outDoc, Transform.Identity, opts).First()) as ViewSheet;

                    ElementTransformUtils.CopyElements(originalSheet, viewportsToBeDeleted, newSheet, Transform.Identity, opts);

                        t1.GetFailureHandlingOptions().SetFailuresPreprocessor(new HidePasteDuplicateTypesPreprocessor());
                        t1.Commit();

                        t.RollBack();
                    }
                }
            

            // Each placed view that was copied gets a new viewport on the new sheet. The viewport
            // is created at the origin and then moved so that its bounding-box centre matches the
            // original one. For example, an original centre at (1, 2) and a new centre at (0.3,
            // 0.5) gives a move of (0.7, 1.5, 0).
            using (Transaction t = new Transaction(outDoc, "Recreate Renderings and Drafting Views"))
            {
                    t.Start();

                    // The viewports are created here in the new document
                    foreach (ElementId id in originalSheet.GetAllPlacedViews())
                    {
                        View view = inDoc.GetElement(id) as View;

                        if (view.ViewType == ViewType.Rendering || view.ViewType == ViewType.DraftingView)
                        {
                            foreach (Viewport viewport in new FilteredElementCollector(inDoc).OfClass(typeof(Viewport)))
                            {
                                if (viewport.SheetId == originalSheet.Id && viewport.ViewId == view.Id)
                                {
                                    BoundingBoxXYZ bb = viewport.get_BoundingBox(originalSheet);
                                    XYZ originalCenter = (bb.Max + bb.Min) / 2;

                                    ElementId viewToTransposeId = null;
                                    // The copy id is looked up in the rendering map first and then
                                    // in the drafting map.
                                    if (duplicatedSchedules.ContainsKey(id))
                                    {
                                        viewToTransposeId = duplicatedSchedules[id];
                                    }
                                    else if (duplicatedDrafts.ContainsKey(id))
                                    {
                                        viewToTransposeId = duplicatedDrafts[id];
                                    }

                                    Viewport newViewport = Viewport.Create(outDoc, newSheet.Id, viewToTransposeId, XYZ.Zero);
                                    BoundingBoxXYZ newBB = newViewport.get_BoundingBox(newSheet);
                                    XYZ newViewportCenter = (newBB.Max + newBB.Min) / 2;

                                    ElementTransformUtils.MoveElement(outDoc,
                                      newViewport.Id, new XYZ(originalCenter.X - newViewportCenter.X,
                                                              originalCenter.Y - newViewportCenter.Y, 0));
                                }
                            }
                        }
                    }
                    t.Commit();
            }
            
        }

        /// <summary>
        /// Lists the sheet number of every sheet in doc; CopySheet uses it to detect number
        /// clashes.
        /// </summary>
        private List<string> GetSheetNumbersDoc(Document doc)
        {
            List<string> sheetNumbers = new List<string>();
            ElementClassFilter lfilter = new ElementClassFilter(typeof(ViewSheet));
           foreach(Element lsheet in new FilteredElementCollector(doc).WherePasses(lfilter).ToElements())
            {
               ViewSheet l = lsheet as ViewSheet;
                sheetNumbers.Add(l.SheetNumber);
            }
            return sheetNumbers;
        }

        public override void FillUboDefinition(VelbeRex.BACObjectInfo inObjectInfo)
        {
            inObjectInfo.UboKind = this.GetUboKind();
        }

        /// <summary>
        /// Returns exactly one variant wrapping this object.
        /// </summary>
        public override List<BaseRevitVariant> GetAvailablesTypes()
        {
            List<BaseRevitVariant> lTypeData = new List<BaseRevitVariant>();

            lTypeData.Add(new ViewFamiliesRevitVariant(this));

            return lTypeData;
        }

        /// <summary>
        /// Ignores every argument, always reports a new variant and returns a fresh one.
        /// </summary>
        public override BaseRevitVariant FindOrCreateVariant(BACObjectCreation.Variant inVelbeRexVariant, BACObjectCreation inVelbeRexObject, out bool isNewVariant, bool inCreateIfNotFound = true, bool inAddVelbeRexParameters = true)
        {
            isNewVariant = true;
            return new ViewFamiliesRevitVariant(this);
        }

        /// <summary>
        /// Results are cached by inElementType. A drafting view or sheet uses all of its own
        /// parameters. A schedule uses the parameters behind its fields. Every wrapper is created
        /// with the instance flag false. The early returns for a schedule without a category, or
        /// for no recognised kind, are not cached.
        /// </summary>
        public override List<BaseRevitParameter> GetParameters(string inElementType)
        {
            List<BaseRevitParameter> lParams = this.GetParametersFromCache(inElementType);
            if (lParams != null)
                return lParams;

            lParams = new List<BaseRevitParameter>();
            ParameterSet lRevitParameters = null;

            if (this.mViewDrafting != null)
            {
                lRevitParameters = this.mViewDrafting.Parameters;
            }
            else if (this.mViewSheet != null)
            {
                lRevitParameters = this.mViewSheet.Parameters;
            }

            if (lRevitParameters != null)
            {
                foreach (Parameter lRevitParameter in lRevitParameters)
                {
                    lParams.Add(new SystemFamilyRevitParameter(this.RvtDocument, lRevitParameter, false, this));
                }
                this.mParameters.Add(inElementType, lParams);
                return lParams;
            }

            if (this.mViewSchedule == null)
                return lParams;

            ScheduleDefinition lSchedDef = this.mViewSchedule.Definition;
            Category lCat = Category.GetCategory(this.RvtDocument, lSchedDef.CategoryId);
            if (lCat == null)
                return lParams;

            Element lInstanceElem = null;
            ElementType lTypeElem = null;
            // Scans every element in the schedule's category and keeps the last instance and the
            // last type seen; their parameters are used to resolve the field ids.
            foreach (Element lElem in new FilteredElementCollector(this.RvtDocument).OfCategory((BuiltInCategory)lCat.Id.IntegerValue))
            {
                if (lElem is ElementType)
                    lTypeElem = lElem as ElementType;
                else
                    lInstanceElem = lElem;
            }

            // Each field's parameter id is matched on the instance element first and then on the
            // type element. A field with no match on either is skipped, so the list can have fewer
            // entries than the schedule has fields.
            int iCount = lSchedDef.GetFieldCount();
            for (int i = 0; i < iCount; i++)
            {
                ElementId lId = lSchedDef.GetField(i).ParameterId;
                Parameter lPFound = null;

                if (lInstanceElem != null)
                {
                    foreach (Parameter lP in lInstanceElem.Parameters)
                    {
                        if (lP.Id == lId)
                        {
                            lPFound = lP;
                            break; // from foreach
                        }
                    }
                }

                if (lTypeElem != null && lPFound == null)
                {
                    foreach (Parameter lP in lTypeElem.Parameters)
                    {
                        if (lP.Id == lId)
                        {
                            lPFound = lP;
                            break; // from foreach
                        }
                    }
                }

                if (lPFound != null)
                {
                    lParams.Add(new SystemFamilyRevitParameter(this.RvtDocument, lPFound, false, this));
                }
            }

            this.mParameters.Add(inElementType, lParams);
            return lParams;
        }



        /// <summary>
        /// Create the catalogue properties from the List of BaseRevitParameters
        /// </summary>
        /// <param name="inObjectInfo"></param>
        /// <param name="inRequestAllTypes">True : Get all the types in CurrentDocument False : Pour le moment on ne fera qu'a la demande</param>
        public override void FillUboProperties(VelbeRex.BACObjectInfo inObjectInfo, bool inRequestAllTypes)
        {
            // Only the current type is exported as a single variant marked current.
            List<BaseRevitParameter> lParams = this.GetParameters("");

            // ajoute une varaint, current type uniquement pour le moment
            VelbeRex.BACObjectVariant lVariant = inObjectInfo.Variants.Add();
            lVariant.Name = this.CurrentType.Name;
            lVariant.IsCurrent = true;

            // ajout les liens variantes
            if (!string.IsNullOrEmpty(this.CurrentType.VelbeRexLinkedVariantIds))
            {
                // Linked ids are separated by ';', so "a;b" adds two linked variants.
                foreach (string lVelbeRexLinkedVariantId in this.CurrentType.VelbeRexLinkedVariantIds.Split(';').ToList<string>())
                {
                    BACObjectLinkedVariant lLinkedVariant = lVariant.LinkedVariants.Add();
                    lLinkedVariant.Id = lVelbeRexLinkedVariantId;
                }
            }

            // remplie les valeurs des propriétés
            foreach (BaseRevitParameter lParam in lParams)
            {
                VelbeRex.BACObjectProperty lProp = lVariant.Properties.Add();
                lParam.VelbeRexProperty.CopyTo(lProp);

                // Schedule properties keep their definitions but have their display and internal
                // values emptied.
                if (this.mViewSchedule != null)
                {
                    lProp.DisplayValue = "";
                    lProp.InternalValue = "";
                }
            }
        }

        /// <summary>
        /// Picks a thumbnail image by view kind, falling back to the schedule image, and returns
        /// the file bytes as a Base64 string.
        /// </summary>
        public override string GetPreview()
        {
            byte[] lData;
            if (this.mViewSchedule != null)
            {
                lData = File.ReadAllBytes(ExternalApplication.GetResourceImagePath("ScheduleThumbnail"));
            }
            else if (this.mViewDrafting != null)
            {
                lData = File.ReadAllBytes(ExternalApplication.GetResourceImagePath("DraftingViewThumbnail"));
            }
            else if (this.mViewSheet != null)
            {
                lData = File.ReadAllBytes(ExternalApplication.GetResourceImagePath("SheetThumbnail"));
            }
            else
            {
                lData = File.ReadAllBytes(ExternalApplication.GetResourceImagePath("ScheduleThumbnail"));
            }
            return Convert.ToBase64String(lData);
        }

        /// <summary>
        /// Copies the element, plus each system type that has a VelbeRex id and whose name matches
        /// a variant in inObjectCreation, into the target document using the copy strategy for its
        /// kind. Sheets go through CopySheet in "download" mode. Returns false when there is
        /// nothing to copy, or when an exception is logged.
        /// </summary>
        public override bool AddToDocument(Autodesk.Revit.UI.UIDocument inRvtUIDocument, bool inDisplayRevitUILoadOptions, bool inInstanciateInProject, BACObjectCreation inObjectCreation, BACCallback.DownloadType inDownloadType, Dictionary<string, string> parameterNamestoReplaceInFormulas)
        {
            try
            {
                string lVelbeRexCategory = inObjectCreation.Category;

                List<SystemFamilyRevitVariant> lCurrentRevitSystemFamilyType = this.GetAvailablesSystemTypes(); 
                List<ElementId> duplist = new List<ElementId>();
                if (mRvtSystemFamilyElement != null)
                {
                    duplist.Add(mRvtSystemFamilyElement.Id);
                }
                
                foreach (SystemFamilyRevitVariant lType in lCurrentRevitSystemFamilyType)
                {
                    if (lType.VelbeRexId != null && !string.IsNullOrEmpty(lType.VelbeRexId) && inObjectCreation.Variants.Any(x => x.Name == lType.Name))
                    {
                        duplist.Add(lType.mRvtElementType.Id);
                    }
                }
                if (!duplist.Any())
                    return false;
                if (this.mViewSchedule != null)
                {

                    this.DuplicateElementsAcrossDocuments(this.RvtDocument, duplist, inRvtUIDocument.Document);
                }
                else if (this.mViewDrafting != null)
                {

                    this.CopyViewsAcrossDocuments(this.RvtDocument, inRvtUIDocument.Document, duplist);
                }
                else if (this.mViewSheet != null)
                {
                    ViewSheet originalSheet = this.mRvtSystemFamilyElement as ViewSheet;
                    this.CopySheet(RvtDocument, inRvtUIDocument.Document, originalSheet, "download");
                }
                return true;
            }
            catch (Exception ex)
            {
                GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kError, "Error in ViewFamiliesRevitObject.AddToDocument : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// These strings are written as the object kind by FillUboDefinition. "ViewFamily" is
        /// returned only when none of the three view fields is set.
        /// </summary>
        public override string GetUboKind()
        {
            if (this.mViewSchedule != null)
            {
                return "Schedule";
            }
            else if (this.mViewDrafting != null)
            {
                return "DraftingView";
            }
            else if (this.mViewSheet != null)
            {
                return "Sheet";
            }
            else
            {
                return "ViewFamily";
            }
        }
    }
}
