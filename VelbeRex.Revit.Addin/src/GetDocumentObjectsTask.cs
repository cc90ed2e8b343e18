/*
 * Fills the object tree of one open document into the root node carried by a
 * BACGetDocumentObjectsSignal, then answers the signal. A family document yields a single Groupe
 * node, one Category node under it and one object entry with its host category and preview. A
 * project document yields one Category node per category name, holding its objects sorted by
 * category and then by name. The document is looked up again by the signal's document id each time
 * it is needed. Execute ends with Done(""), while OnFailure answers with the error text, and a
 * static registry shared by every task keeps overloaded definition ids per document id.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using VelbeRex.Revit.Addin.Tools.Auxiliary;

namespace VelbeRex.Revit.Addin
{
    //----------------------------------------------------------------------------
    //
    // The Task:
    //    a) get the list of all exposed revit objects of the current document
    //    b) send it to the BIMEngine via the bacCallback module
    //
    //----------------------------------------------------------------------------
    public class GetDocumentObjectsTask : Task
    {
        /// <summary>
        /// Group labels for the family tree, read from the resources once when the type is first
        /// used; the 3D and 2D names label the Groupe node of a family document.
        /// </summary>
        public static string s2DFamilyName = RennoTor.Resources.ObjectList2DFamilyName;
        public static string s3DFamilyName = RennoTor.Resources.ObjectList3DFamilyName;
        public static string sSystemFamilyName = RennoTor.Resources.ObjectListSystemFamilyName;
        public static string sFamilyName = RennoTor.Resources.ObjectListFamilyName;
        public static string sMaterialsFamilyName = "Materials";//Do not make it a resource : is a key to understand on the BIMEngine side
        //This variable is used to track the definitions perfectly identical to another one. If the instance is change in order to use
        //the other definition, the suffix is then removed to not trouble the client side
        public class OverloadedDefinitionId
        {
            public string mDocumentId;
            public string mDefinitionId;//The definition name of the overloaded object when sending the list to Client (with suffix by the SDK)
            public string mInstanceId;
            public OverloadedDefinitionId(string inDocId, string inDefinitionId, string inInstanceId)
            {
                mDocumentId = inDocId;
                mDefinitionId = inDefinitionId;
                mInstanceId = inInstanceId;
            }
        }
        /// <summary>
        /// Registry shared by all tasks that maps a document id to the overloaded definitions seen
        /// in that document, with at most one entry per definition id, as
        /// AddNewOverloadedDefinitionId enforces.
        /// </summary>
        public static Dictionary<string, List<OverloadedDefinitionId>> sOverloadedDefinitionIds = new Dictionary<string, List<OverloadedDefinitionId>>();
        /// <summary>
        /// Creates the document's list on first use, then adds the entry only if no entry has the
        /// same definition id. Example: adding (doc1, defA, inst1) and then (doc1, defA, inst2)
        /// keeps only inst1, while (doc2, defA, inst2) is kept separately under doc2.
        /// </summary>
        public static void AddNewOverloadedDefinitionId(string inDocId, string inDefinitionId, string inInstanceId)
        {
            if (!sOverloadedDefinitionIds.ContainsKey(inDocId))
                sOverloadedDefinitionIds.Add(inDocId, new List<OverloadedDefinitionId>());

            var docOverloadedDefinitionsId = sOverloadedDefinitionIds[inDocId];
            if (docOverloadedDefinitionsId.Find((x) => x.mDefinitionId == inDefinitionId) == null)
                sOverloadedDefinitionIds[inDocId].Add(new OverloadedDefinitionId(inDocId, inDefinitionId, inInstanceId));
        }

        /// <summary>
        /// Drops every entry for the document; an unknown document id is a no-op.
        /// </summary>
        public static void ClearOverloadedDefinitionIds(string inDocId)
        {
            if (sOverloadedDefinitionIds.ContainsKey(inDocId))
            {
                sOverloadedDefinitionIds[inDocId].Clear();
                sOverloadedDefinitionIds.Remove(inDocId);
            }
        }

        /// <summary>
        /// Returns the first entry of that document with the given definition id, or null when the
        /// document has no list or no entry matches.
        /// </summary>
        public static OverloadedDefinitionId FindOverloadedDefinitionId(string inDocId, string inDefinitionId)
        {
            if(sOverloadedDefinitionIds.ContainsKey(inDocId))
                return sOverloadedDefinitionIds[inDocId].Find((x) => x.mDefinitionId == inDefinitionId);
            return null;
        }

        /// <summary>
        /// Built from the document id, so two tasks for the same document report the same Id.
        /// </summary>
        private string mId;
        private BACCallback.BACGetDocumentObjectsSignal mSignal = null;

        // returns the string that identifies this task
        public override string Id() { return mId; }

        /// <summary>
        /// Returns the formatted task name, or an empty string when the document is no longer open.
        /// </summary>
        public override string Name()
        {
            //We need to get the document. On creation, the document was there, but it was sometime close before we get the document
            //so the objet was set to null. We recover it by using the id that is always there.
            Document document = GlobalApplication.sDocManager.FindDocument(mSignal.Document.Id);

            if (document != null)
            {
                string documentName = RevitDocumentManager.GetDocumentName(document);
                return String.Format(RennoTor.Resources.TaskGetDocumentObjectsName, documentName);

            }
            return "";
        }

        /// <summary>
        /// Answers the signal with the failure message and drops the reference, so a second call
        /// does nothing.
        /// </summary>
        public override void OnFailure(string msg)
        {
            if (mSignal != null)
                mSignal.Done(msg);
            mSignal = null;
        }

        public GetDocumentObjectsTask(BACCallback.BACGetDocumentObjectsSignal inSignal)
        {
            mSignal = inSignal;
            // Reads the signal's document id at once, so the signal and its Document must not be
            // null.
            mId = "GetDocumentObjectsTask-" + mSignal.Document.Id;
        }


        /// <summary>
        /// Results are written straight into the signal's root node. Exceptions are only logged,
        /// and Done("") is sent after the try block whatever happened, so the receiver gets
        /// whatever part of the tree was built.
        /// </summary>
        public override void Execute(UIApplication uiApp)
        {
            BACDocument bacdoc = mSignal.Document;

            try
            {
                Document doc = GlobalApplication.sDocManager.FindDocument(bacdoc.Id);
                if (doc != null)
                {
                    BACObjectListNode rootNode = bacdoc.RootNode;

                    //if the file is a family
                    if (doc.IsFamilyDocument && doc.OwnerFamily != null)
                    {
                        // Builds one object for the whole family document; when the factory
                        // returns null, the tree stays empty.
                        BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(doc);

                        if (obj != null)
                        {
                            // Model categories go under the 3D label and any other category type
                            // under the 2D label; a family with no category is also filed as 3D.
                            BACObjectListNode firstChild = rootNode.Childs.Add();
                            firstChild.NodeId = "Groupe";
                            if (obj.RvtCategory != null)
                                firstChild.NodeValue = obj.RvtCategory.CategoryType == CategoryType.Model ? s3DFamilyName : s2DFamilyName;
                            else
                                firstChild.NodeValue = s3DFamilyName;
                            firstChild.CheckableFlag = true;
                            BACObjectListNode secondChild = firstChild.Childs.Add();
                            secondChild.NodeId = "Category";
                            secondChild.CheckableFlag = true;
                            // A family without a category gets the name computed for the object,
                            // so the node still has a value.
                            secondChild.NodeValue = obj.RvtCategory == null ? Utils.GetNullCategoryName(obj) : obj.RvtCategory.Name;

                            BACObjectInfo objInfo = secondChild.Objects.Add();
                            objInfo.Name = obj.Name;
                            // The definition id serves as the object's CAO id here, as it does for
                            // project objects below.
                            objInfo.CAOId = obj.RvtDefinitionId;
                            objInfo.Description = obj.Description;
                            objInfo.CheckableFlag = true;
                            objInfo.UboKind = obj.GetUboKind();
                            if (obj.IsVelbeRexObject)
                            {
                                objInfo.BACId = obj.VelbeRexId;
                                objInfo.BACRevision = obj.VelbeRexRevision;
                                objInfo.BACModelId = obj.VelbeRexModelId;
                                // Marks the object as configurator-driven when its current type
                                // has any linked variant ids.
                                objInfo.IsConfiguratorObject = obj.CurrentType.VelbeRexLinkedVariantIds.Count() > 0;
                            }

                            if (obj.RvtCategory != null)
                            {
                                // The category id is cast to the enum, and ToString gives the
                                // member name, such as OST_Doors for the doors category; an id
                                // that matches no member prints as its number.
                                BuiltInCategory builtInCategory = (BuiltInCategory)obj.RvtCategory.Id.IntegerValue;
                                objInfo.CAOCategoryMappingKey = builtInCategory.ToString();
                            }
                            else
                                objInfo.CAOCategoryMappingKey = Utils.GetNullCategoryName(obj);


                            // Host documents that may host this family
                            objInfo.Host = "";
                            // The host lookup runs only when the family's hosting behavior
                            // parameter shows a non-empty value; otherwise Host stays empty.
                            Parameter inPlaceCategoryParameter = doc.OwnerFamily.get_Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);

                            if (inPlaceCategoryParameter != null && !String.IsNullOrEmpty(inPlaceCategoryParameter.AsValueString()))
                            {
                                //If the element is host-based
                                IList<ElementFilter> filters = new List<ElementFilter>()
                                {
                                    new ElementClassFilter(typeof(HostObject)),
                                    new ElementClassFilter(typeof(GenericForm))
                                };

                                // Only elements of the active view are collected.
                                FilteredElementCollector viewCollector = new FilteredElementCollector(doc, doc.ActiveView.Id);

                                if (viewCollector.IsValidObject)
                                {
                                    // Keeps instances, not types, that are view independent and
                                    // are either host objects or generic forms.
                                    IList<Element> allElements = viewCollector.WhereElementIsNotElementType().WhereElementIsViewIndependent().WherePasses(new LogicalOrFilter(filters)).ToElements();
                                    List<ElementId> elementsWithValidIdIds = allElements.Where(element => element.IsValidObject).Select(element => element.Id).ToList();
                                    // Picks the valid element with the lowest integer id. For
                                    // example, with ids 512, 301 and 740 the host is 301; an empty
                                    // list gives null.
                                    ElementId firstHostId = elementsWithValidIdIds.Count != 0 ? elementsWithValidIdIds.OrderBy(x => x.IntegerValue).ToList()[0] : null;

                                    // If the document is empty, there is no id.
                                    if (firstHostId != null)
                                    {
                                        // Looking for the element whose id is firstHostId and adding the host category in the object information
                                        foreach (Element element in allElements)
                                        {
                                            // When the chosen element has no category, nothing is
                                            // set and Host stays empty.
                                            if (element.Id == firstHostId && element.Category != null)
                                            {
                                                BuiltInCategory hostCategory = (BuiltInCategory)element.Category.Id.IntegerValue;
                                                objInfo.Host = hostCategory.ToString();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Preview
                            string previewBase64Data = "";
                            // A failing preview is ignored, which leaves the empty string so the
                            // default picture is used.
                            try
                            {
                                previewBase64Data = obj.GetPreview();
                            }
                            catch (Exception)
                            {

                            }

                            if (previewBase64Data == "")
                            {
                                // default picture
                                string defaultPicPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\resources\\default-picture.png";
                                // When the bundled picture is missing as well, an empty string is
                                // set as the preview data.
                                if (File.Exists(defaultPicPath))
                                    previewBase64Data = Convert.ToBase64String(File.ReadAllBytes(defaultPicPath));
                            }

                            objInfo.Preview.SetImageBase64Data(previewBase64Data);
                        }
                    }
                    /// Project documents or families
                    else
                    {
                        // Holds the category nodes already created, searched by name so that each
                        // category gets a single node.
                        List<BACObjectListNode> categoriesList = new List<BACObjectListNode>();

                        // Uses the cached object list when one exists; the Sort below then
                        // reorders that shared list in place.
                        List<VelbeRex.Revit.Addin.BaseRevitObject> objects = new List<VelbeRex.Revit.Addin.BaseRevitObject>();

                        // We need to recover the active view to find Text note and Detail Objects.
                        if (RevitObjectFactory.sCurrentDocumentObjects == null)
                            objects = RevitObjectFactory.MakeRevitObjects(doc);
                        else
                            objects = RevitObjectFactory.sCurrentDocumentObjects;

                        //Sorting the list of object to avoid appearing multiple times the same Category
                        objects.Sort((obj1, obj2) =>
                        {
                            // Orders by category name, then by object name inside a category;
                            // objects without a category use the computed null-category name.
                            // Example: (Doors, B), (Walls, A), (Doors, A) sort as (Doors, A),
                            // (Doors, B), (Walls, A).
                            string str1 = obj1.RvtCategory == null ? Utils.GetNullCategoryName(obj1) : obj1.RvtCategory.Name;
                            string str2 = obj2.RvtCategory == null ? Utils.GetNullCategoryName(obj2) : obj2.RvtCategory.Name;
                            // Null category names sort first, and the loop below skips them.
                            if (str1 == null) return -1;
                            else if (str2 == null) return 1;
                            else
                            {
                                int nodeValCompareRes = String.Compare(str1, str2);
                                if (nodeValCompareRes == 0)
                                {   // Sort the family in the category in alphabetical order
                                    nodeValCompareRes = String.Compare(obj1.Name, obj2.Name);
                                }
                                return nodeValCompareRes;
                            }
                        });

                        foreach (var obj in objects)
                        {
                            string categoryName = obj.RvtCategory == null ? Utils.GetNullCategoryName(obj) : obj.RvtCategory.Name;

                            // Objects whose category name cannot be computed are left out of the
                            // tree.
                            if (categoryName == null) continue;

                            // Searching the node of for the category
                            BACObjectListNode categoryNode = categoriesList.Find(x => x.NodeValue == categoryName);
                            // The first object of a category creates its node under the root and
                            // registers it; later objects with the same category name reuse that
                            // node.
                            if (categoryNode == null)
                            {
                                categoryNode = rootNode.Childs.Add();
                                categoryNode.NodeId = "Category";
                                categoryNode.NodeValue = categoryName;
                                categoryNode.CheckableFlag = true;
                                categoriesList.Add(categoryNode);
                            }

                            // Instance ids and their current types are passed as two arrays that
                            // are matched by position.
                            BACObjectInfo oi = categoryNode.Objects.Add();
                            oi.Name = obj.GetModelName();
                            oi.CAOId = obj.RvtDefinitionId;
                            oi.Instances.AddInstances(obj.RvtInstancesIds.ToArray(), obj.RvtInstanceCurrentTypes.ToArray());
                            oi.Description = obj.Description;
                            oi.CheckableFlag = true;
                            oi.UboKind = obj.GetUboKind();

                            obj.FillUboDefinition(oi);

                            // Stays INVALID for objects without a category, and that is the value
                            // the upload check below then receives.
                            var builtInCategory = BuiltInCategory.INVALID;
                            if (obj.RvtCategory != null)
                            {
                                builtInCategory = (BuiltInCategory)obj.RvtCategory.Id.IntegerValue;
                                oi.CAOCategoryMappingKey = builtInCategory.ToString();
                            }
                            else
                                oi.CAOCategoryMappingKey = categoryName;
                            // The mapping key is the built-in enum name when a category exists and
                            // the category name itself when it does not; the display name is
                            // always the category name.
                            oi.CAOCategoryName = categoryName;

                            if (obj.IsVelbeRexObject)
                            {
                                oi.BACId = obj.VelbeRexId;
                                oi.BACRevision = obj.VelbeRexRevision;
                                oi.BACModelId = obj.VelbeRexModelId;
                                oi.IsConfiguratorObject = !string.IsNullOrEmpty(obj.CurrentType.VelbeRexLinkedVariantIds);
                            }

                            // System families are uploadable only when the configuration enables
                            // uploads for their built-in category.
                            if (obj.IsSystemFamily)
                            {
                                oi.UploadableFlag = GlobalApplication.sConfig.IsSystemFamilyUploadEnabled(builtInCategory);
                            }

                            // Fill patterns and line styles are forced to be uploadable; because
                            // this check comes after the system-family flag, it overrides that
                            // flag.
                            if (categoryName == Utils.GetNullCategoryName((int)BNull.FILL_PATTERN_MODEL) ||
                                categoryName == Utils.GetNullCategoryName((int)BNull.FILL_PATTERN_DRAFTING) ||
                                categoryName == Utils.GetNullCategoryName((int)BNull.LINESTYLE))
                            {
                                oi.UploadableFlag = true; //Used in the DataExchange, has the client test.
                            }
                        }
                    }
                }
                else
                { //No document loaded anymore : error in the bac fsm
                  //We raise an error to stop the statemachine, that will send the correct answers to Cancel the current command
                  //If we don't do that, the client won't cancel. 
                    GlobalApplication.sBacEngineMgr.DisplayErrorMsg("TEMPORARY MESSAGE : Revit could not find the requested document ID. Please cancel this operation by closing the BACEngine window.");
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and nodes added before the exception stay in the
                // tree.
                GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kError, "GetDocumentObjectsTask.Execute : " + e.Message);
            }

            // Sent on every path, including a missing document and a caught exception.
            mSignal.Done("");
        }
    }
}
