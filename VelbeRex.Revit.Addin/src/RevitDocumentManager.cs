/*
 * Keeps a dictionary of documents seen through view activation, keyed by a string built from each
 * document's hash code. A second dictionary holds one RevitFamilyTypeManager per family document
 * that RevitObjectFactory reports as a VelbeRex object. Revit events feed both dictionaries:
 * ViewActivated and DocumentOpened create entries, DocumentChanged creates or resynchronizes a
 * family manager, DocumentClosed drops the first entry whose document is no longer valid, and
 * ElementTypeDuplicated empties the variant id on a new VelbeRex type. A family manager mirrors
 * type names and ids in two parallel lists; on a repeated id it queues a
 * ChangeVelbeRexVariantIdTask on ExternalApplication.TaskProcessor, which later empties the
 * variant id of every type stored as "-1" in one transaction. ViewActivated is subscribed from the
 * constructor, the other events only after StartListen.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace VelbeRex.Revit.Addin
{
    using System;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.DB.Events;
    using Autodesk.Revit.UI.Events;
    using Autodesk.Revit.ApplicationServices;
    using VelbeRex.Revit.Addin.Tools;
    

    /// <summary>
    /// Tracks open documents by GetDocumentId and keeps one RevitFamilyTypeManager per family
    /// document that is a VelbeRex object.
    /// </summary>
    public class RevitDocumentManager
    {
        /// <summary>
        /// Deferred task queued by RevitFamilyTypeManager.Synchronize. It keeps the manager itself
        /// and reads its lists only when Execute runs, so it acts on what the lists hold at that
        /// moment, not at queue time.
        /// </summary>
        public class ChangeVelbeRexVariantIdTask : Task
        {
            public ChangeVelbeRexVariantIdTask(RevitFamilyTypeManager inFamilyTypeMgr)
            {
                mFamilyTypeMgr = inFamilyTypeMgr;
            }

            public override void Execute(Autodesk.Revit.UI.UIApplication uiApp)
            {
                // Nothing happens when the object is missing or no longer reports itself as a
                // VelbeRex object; no transaction is opened then.
                if (mFamilyTypeMgr.RevitObject != null && mFamilyTypeMgr.RevitObject.IsVelbeRexObject)
                {
                    using (var t = mFamilyTypeMgr.RevitObject.OpenTransaction("Change Bim&Co Variant Ids",true))
                    {
                        try
                        {
                            t.Start();
                            // The active type is saved because the loop below switches
                            // FamilyManager.CurrentType to reach each type's parameter, and it is
                            // put back before Commit.
                            var currentType = mFamilyTypeMgr.RevitObject.RvtDocument.FamilyManager.CurrentType;
                            // TypeNames and VelbeRexIds are parallel lists: entry i of one belongs
                            // to entry i of the other.
                            for (var i = 0; i < mFamilyTypeMgr.TypeNames.Count; ++i)
                            {
                                // Finds the family type with the tracked name; break stops the
                                // search after the first match.
                                foreach (FamilyType ty in mFamilyTypeMgr.RevitObject.RvtDocument.FamilyManager.Types)
                                {
                                    if (ty.Name == mFamilyTypeMgr.TypeNames[i])
                                    {
                                        // Ids are "-1" both for duplicates and for types that had
                                        // no id, so both kinds get their variant id emptied.
                                        // Example: stored ids ["12", "-1", "-1"] touch only the
                                        // second and third types.
                                        if (mFamilyTypeMgr.VelbeRexIds[i] == "-1")
                                        {
                                            mFamilyTypeMgr.RevitObject.RvtDocument.FamilyManager.CurrentType = ty;
                                            var prm = mFamilyTypeMgr.RevitObject.FindParameterByName(VelbeRexDefaultParameter.sVariantIdParameter.Name);
                                            if (prm != null)
                                            {
                                                // Writes empty strings through SetValue; a type
                                                // without the parameter is skipped silently.
                                                prm.SetValue("", "", null);
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            mFamilyTypeMgr.RevitObject.RvtDocument.FamilyManager.CurrentType = currentType;
                            t.Commit();
                        }
                        catch (Exception )
                        {
                            // Any exception, even from a single type, rolls back every change made
                            // in this run; nothing is reported and OnFailure is not called from
                            // here.
                            t.RollBack();
                        }
                    }
                }
            }

            public override string Id()
            {
                // The id joins the task name with the hash-code id of the manager's document.
                return "ChangeVelbeRexVariantIdTask - " + GetDocumentId(mFamilyTypeMgr.RevitObject.RvtDocument);
            }
            public override string Name()
            {
                return "ChangeVelbeRexVariantIdTask";
            }

            public override void OnFailure(string msg)
            {
            }

            private RevitFamilyTypeManager mFamilyTypeMgr;
        }

        /// <summary>
        /// Mirrors the types of one family document as names with their VelbeRex ids. A missing or
        /// duplicate id is stored as "-1".
        /// </summary>
        public class RevitFamilyTypeManager
        {
            /// <summary>
            /// The lists must exist before Synchronize(true) runs, since it reads and appends to
            /// them. With empty lists the first pass records every type the family reports, unless
            /// the family has no types; then both counts are zero and nothing is read.
            /// </summary>
            public RevitFamilyTypeManager(RFAFamilyRevitObject inRevitObject)
            {
                RevitObject = inRevitObject;
                TypeNames = new List<string>();
                VelbeRexIds = new List<string>();

                Synchronize(true);
            }

            /// <summary>
            /// The lists are rebuilt only when the family's type count differs from the number of
            /// tracked names, so a rename, or an add plus a delete between two calls, leaves them
            /// unchanged. New names are appended with their id; names no longer present are removed
            /// from both lists.
            /// </summary>
            public void Synchronize(bool inChangeVelbeRexVariantIdsIfNeeded)
            {
                var famTypeMgr = RevitObject.RvtDocument.FamilyManager;
                if (famTypeMgr.Types.Size != TypeNames.Count)
                {
                    var types = RevitObject.GetAvailablesFamilyTypes();
                    foreach(var ty in types)
                    {
                        // Names already tracked keep their stored id; only unseen names are
                        // appended, so TypeNames and VelbeRexIds grow at the same index.
                        if (TypeNames.IndexOf(ty.Name) == -1)
                        {
                            TypeNames.Add(ty.Name);
                            var velbeRexId = "";
                            if(!string.IsNullOrEmpty(ty.VelbeRexId))
                            {
                                // An id already in VelbeRexIds counts as a duplicate. Example:
                                // types A and B both carry id "7" and C has none; after a first
                                // pass TypeNames is [A, B, C] and VelbeRexIds is ["7", "-1",
                                // "-1"].
                                if(VelbeRexIds.Contains(ty.VelbeRexId))
                                {
                                    velbeRexId = "-1";
                                    if (inChangeVelbeRexVariantIdsIfNeeded)
                                    {
                                        ExternalApplication.TaskProcessor.AddTask(new ChangeVelbeRexVariantIdTask(this));
                                        // The flag is cleared after queuing, so one call queues at
                                        // most one task however many duplicates it meets; that
                                        // task handles every "-1" entry at once.
                                        inChangeVelbeRexVariantIdsIfNeeded = false;
                                    }
                                }
                                else
                                {
                                    velbeRexId = ty.VelbeRexId;
                                }
                            }
                            // Missing ids and duplicates share the "-1" marker, so later code
                            // cannot tell them apart.
                            if(velbeRexId == "")
                            {
                                velbeRexId = "-1";
                            }
                            VelbeRexIds.Add(velbeRexId);
                        }
                    }
                    // check if types have been removed
                    for (var i = TypeNames.Count; --i >= 0;)
                    {
                        // The loop runs from the end so RemoveAt does not shift entries not yet
                        // visited; each name is looked up in the fresh list from
                        // GetAvailablesFamilyTypes.
                        var existLater = types.Find(x => x.Name == TypeNames[i]);
                        if (existLater == null)
                        {
                            TypeNames.RemoveAt(i);
                            // Removing at the same index in both lists keeps them parallel; the
                            // bound check keeps RemoveAt within range of VelbeRexIds.
                            if (i < VelbeRexIds.Count)
                            {
                                VelbeRexIds.RemoveAt(i);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// The family object whose document is mirrored; its RvtDocument also yields this
            /// manager's key in FamilyTypeManagers.
            /// </summary>
            public RFAFamilyRevitObject RevitObject { get; set; }
            public List<string> TypeNames { get; set; }
            public List<string> VelbeRexIds { get; set; }
        }

        /// <summary>
        /// ViewActivated is hooked here through the UIControlledApplication; the application-level
        /// events wait for StartListen, which needs an Application instance.
        /// </summary>
        public RevitDocumentManager(Autodesk.Revit.UI.UIControlledApplication application)
        {
            mRvtApp = application;
            OpenedProjectDocuments = new Dictionary<string, Document>();
            FamilyTypeManagers = new Dictionary<string, RevitFamilyTypeManager>();
            mListening = false;
            StartListenViewActivated();
        }

        /// <summary>
        /// Kept so ViewActivated can be unhooked and hooked again later.
        /// </summary>
        private Autodesk.Revit.UI.UIControlledApplication mRvtApp { get; set; }

        public void StartListen(Autodesk.Revit.ApplicationServices.Application inapp)
        {
            // mListening makes repeated StartListen calls add the handlers only once.
            if (!mListening)
            {
                // StartListenViewActivated checks its own flag, so the handler already hooked by
                // the constructor is not added a second time.
                StartListenViewActivated();

                inapp.ElementTypeDuplicated += OnElementTypeDuplicated;
                inapp.DocumentChanged += DocumentChanged;
                inapp.DocumentClosed += DocumentClosed;
                inapp.DocumentOpened += RvtDocumentOpened;

                mListening = true;
            }
        }

        public void StopListen(Autodesk.Revit.ApplicationServices.Application inapp)
        {
            if (mListening)
            {
                // ViewActivated is unhooked as well, so after StopListen no handler of this class
                // runs until StartListen is called again.
                StopListenViewActivated();

                inapp.ElementTypeDuplicated -= OnElementTypeDuplicated;
                inapp.DocumentChanged -= DocumentChanged;
                inapp.DocumentClosed -= DocumentClosed;
                inapp.DocumentOpened -= RvtDocumentOpened;

                mListening = false;
            }
        }
        
        private void StartListenViewActivated()
        {
            if (!mViewActivatedEventListened)
            {
                mRvtApp.ViewActivated += ViewActivated;

                mViewActivatedEventListened = true;
            }
        }

        private void StopListenViewActivated()
        {
            // Removing a handler that is not attached does nothing in C#, so this runs without
            // checking the flag.
            mRvtApp.ViewActivated -= ViewActivated;

            mViewActivatedEventListened = false;
        }

        /// <summary>
        /// The id is the text of the Document object's hash code, and "null" stands for a missing
        /// document; the same Document instance gives the same key in both dictionaries.
        /// </summary>
        public static string GetDocumentId(Document d)
        {
            if (d == null)
            {
                return "null";
            }
            return d.GetHashCode().ToString();
        }

        /// <summary>
        /// Title is returned as is unless it is null, empty or whitespace; then a family document
        /// falls back to OwnerFamily.Name. Example: a blank-titled family whose owner family is
        /// named X returns X.
        /// </summary>
        public static string GetDocumentName(Document d)
        {
            var s = d.Title;
            if(string.IsNullOrWhiteSpace(s))
            {
                if(d.IsFamilyDocument == false)
                {
                    s = d.Title;
                }
                else
                {
                    s = d.OwnerFamily.Name;
                }
            }
            return s;
        }

        /// <summary>
        /// Only family objects are handled. Dropping the manager lets the next ViewActivated,
        /// RvtDocumentOpened or DocumentChanged for that document build a new one from its current
        /// types.
        /// </summary>
        public void ReinitRevitObjectIfNeeded(BaseRevitObject inRevitObject)
        {
            var revitObject = inRevitObject as RFAFamilyRevitObject;
            if (revitObject == null)
            {
                return;
            }
            if (FamilyTypeManagers.ContainsKey(GetDocumentId(revitObject.RvtDocument)))
            {
                FamilyTypeManagers.Remove(GetDocumentId(revitObject.RvtDocument));
            }
        }

        public void DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            // The event arguments are not used; the first stored document that is null or no
            // longer valid is taken as the closed one.
            foreach(var key in OpenedProjectDocuments.Keys)
            {
                var doc = OpenedProjectDocuments[key];
                if (doc == null || doc.IsValidObject == false)

                {
                    // The factory's cached state for the current document is cleared only when it
                    // points at the closed key.
                    if (RevitObjectFactory.sCurrentDocumentId == key)
                    {
                        RevitObjectFactory.sCurrentDocumentId = "";
                        RevitObjectFactory.sCurrentDocumentObjects = null;
                        RevitObjectFactory.sCurrentDocumentViewImage = "";
                    }
                    GlobalApplication.sBacEngineMgr.DocumentClosed(key);
                    // break must follow Remove, because continuing to enumerate a Dictionary after
                    // changing it throws. At most one project entry is removed per event.
                    OpenedProjectDocuments.Remove(key);
                    break;
                }
            }

            foreach (var key in FamilyTypeManagers.Keys)
            {
                var typeManager = FamilyTypeManagers[key];
                if (typeManager.RevitObject.RvtDocument.IsValidObject == false)
                {
                    // return likewise ends the enumeration right after removal, so at most one
                    // family manager is dropped per event.
                    FamilyTypeManagers.Remove(key);
                    return;
                }
            }
        }

        /// <summary>
        /// Every activated view's document, project or family, is entered into
        /// OpenedProjectDocuments through DocumentOpened.
        /// </summary>
        void ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            // the initial update check is not useful in this case, because the families are handled separately
            DocumentOpened(e.Document, false);

            // Family documents that RevitObjectFactory marks as VelbeRex objects get a manager
            // here if RvtDocumentOpened or DocumentChanged has not already made one.
            if (e.Document.IsFamilyDocument == true)
            {
                if (FamilyTypeManagers.ContainsKey(GetDocumentId(e.Document)) == false)
                {
                    var revitObject = RevitObjectFactory.MakeRevitObject(e.Document);
                    if (revitObject != null && revitObject.IsVelbeRexObject)
                    {
                        FamilyTypeManagers.Add(GetDocumentId(e.Document), new RevitFamilyTypeManager(revitObject as RFAFamilyRevitObject));
                    }
                }
            }
        }

        /// <summary>
        /// Only a document whose id is not yet stored is added. The update command is then sent
        /// just when background work has finished and doInitialUpdateCheck is true, so a document
        /// seen before sends nothing again.
        /// </summary>
        public void DocumentOpened(Autodesk.Revit.DB.Document inRvtDocument, bool doInitialUpdateCheck)
        {
            var rDoc = FindDocument(GetDocumentId(inRvtDocument));
            if (rDoc == null)
            {
                OpenedProjectDocuments.Add(GetDocumentId(inRvtDocument), inRvtDocument);
                if (GlobalApplication.sThreadWorksFinished == true)
                {
                    if (doInitialUpdateCheck == true)
                    {
                        // avoid too much check, or to go with check (some images could be erroned)
                        var revitObjects = RevitObjectFactory.MakeRevitObjects(inRvtDocument);
                        var liObj = new List<string>();
                        foreach (var revitObject in revitObjects)
                        {
                            if (revitObject.IsVelbeRexObject)
                            {
                                liObj.Add(revitObject.RvtDefinitionId);
                            }
                        }

                        // The command carries the document id both as its target and as its only
                        // argument.
                        GlobalApplication.sBacEngineMgr.SendCommand("testupdateobjectproperties", GetDocumentId(inRvtDocument), new[] { GetDocumentId(inRvtDocument) }, false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public Autodesk.Revit.DB.Document FindDocument(string inDocumentId)
        {
            if (OpenedProjectDocuments.ContainsKey(inDocumentId))
            {
                return OpenedProjectDocuments[inDocumentId];
            }
            return null;
        }

        public void CloseDocument(string inDocumentId)
        {

        }

        /// <summary>
        /// Only family documents are handled here.
        /// </summary>
        private void DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            var doc = e.GetDocument();
            if (doc.IsFamilyDocument == false)
            {
                return;
            }
            // A manager is created on the first change to a VelbeRex family that has none yet.
            if (FamilyTypeManagers.ContainsKey(GetDocumentId(doc)) == false)
            {
                var revitObject = RevitObjectFactory.MakeRevitObject(doc);
                if (revitObject != null && revitObject.IsVelbeRexObject)
                {
                    var familyObject = revitObject as RFAFamilyRevitObject;
                    FamilyTypeManagers.Add(GetDocumentId(doc), new RevitFamilyTypeManager(familyObject));
                }
            }
            // The manager is then synchronized with duplicate handling on; for a manager just
            // built, this follows the constructor's own pass.
            if (FamilyTypeManagers.ContainsKey(GetDocumentId(doc)))
            {
                var fm = FamilyTypeManagers[GetDocumentId(doc)];
                if (fm != null)
                {
                    fm.Synchronize(true);
                }
            }
        }
        /// <summary>
        /// Runs for every duplicated element type in any document. When the new type is a VelbeRex
        /// object, its variant id parameter gets empty strings through SetValue. Every exception is
        /// swallowed, so none leaves this handler.
        /// </summary>
        public void OnElementTypeDuplicated(object o, ElementTypeDuplicatedEventArgs args)
        {
            try
            {
                var eltType = args.Document.GetElement(args.NewElementTypeId) as ElementType;
                if (eltType != null)
                {
                    // MakeRevitObject gets no document here, only the element type.
                    var rEltType = RevitObjectFactory.MakeRevitObject(null, eltType);
                    if (rEltType != null)
                    {
                        if (rEltType.IsVelbeRexObject)
                        {
                            var prm = rEltType.FindParameterByName(VelbeRexDefaultParameter.sVariantIdParameter.Name);
                            if (prm != null)
                            {
                                prm.SetValue("", "", null);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // errors are ignored here
            }
        }
        
        /// <summary>
        /// Keyed by GetDocumentId; only family documents that were VelbeRex objects when first seen
        /// have an entry.
        /// </summary>
        private Dictionary<string, RevitFamilyTypeManager> FamilyTypeManagers { get; set; }
        /// <summary>
        /// Holds every document passed to DocumentOpened, family documents included, keyed by
        /// GetDocumentId.
        /// </summary>
        public Dictionary<string, Autodesk.Revit.DB.Document> OpenedProjectDocuments { get; set; }
        /// <summary>
        /// True while the application-level events from StartListen are attached.
        /// </summary>
        private bool mListening;
        /// <summary>
        /// True while ViewActivated is attached; guards against a double subscription.
        /// </summary>
        private bool mViewActivatedEventListened;

        /// <summary>
        /// Only builds family managers; project documents are recorded later, when one of their
        /// views is activated.
        /// </summary>
        private void RvtDocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            if(e.Document == null)
            {
                return;
            }

            if (e.Document.IsFamilyDocument == true)
            {
                if (FamilyTypeManagers.ContainsKey(GetDocumentId(e.Document)) == false)
                {
                    var revitObject = RevitObjectFactory.MakeRevitObject(e.Document);
                    if (revitObject != null && revitObject.IsVelbeRexObject)
                    {
                        FamilyTypeManagers.Add(GetDocumentId(e.Document), new RevitFamilyTypeManager(revitObject as RFAFamilyRevitObject));
                    }
                }
            }
        }

    }
}
