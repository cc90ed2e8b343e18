/*
 * Connects Rhino to an external engine run by TortaVan. Engine signals arrive on
 * BACEngineCallback, which answers the readiness and command-finished signals at once and wraps
 * most other signals in a Task on the plug-in's TaskProcessor. RhinoApp.Idle then runs one queued
 * task per event against the active document, and the tasks end by calling Done on their signal.
 * The tasks list document objects as a category tree, attach variant properties, export objects to
 * .3dm files, and import or update objects tagged with identifier user strings. The static
 * Instance is how the callback and the tasks reach mMgr and the queue.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.IO;


using VelbeRex;
using System.Text;

namespace BririTo
{
    /// <summary>
    /// Defers the answer to a generic engine signal to the idle queue, where Execute does nothing
    /// but call Done. The id embeds the signal's hash code, so AddTask drops the same signal object
    /// if it is queued a second time before running.
    /// </summary>
    internal class GenericSignalTask : Task
    {
        private BACCallback.BACGenericSignal mSignal;
        private string mId;

        public GenericSignalTask(BACCallback.BACGenericSignal inSignal)
        {
            mSignal = inSignal;
            mId = "GenericSignal-" + mSignal.GetHashCode().ToString();
        }
        public override void Execute(Rhino.RhinoDoc inDoc)
        {
            mSignal.Done();
        }
        public override string Id()
        {
            return mId;
        }
    }

    ///<summary>
    /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
    /// class. DO NOT create instances of this class yourself. It is the
    /// responsibility of Rhino to create an instance of this class.</para>
    ///</summary>
    public class BririTo : Rhino.PlugIns.PlugIn
    {
        /// <summary>
        /// Sent to the engine as the only argument of the sendversionnumber command when the engine
        /// reports ready. It is static so the callback can read it through the class name.
        /// </summary>
        public static string mRhinoPluginVersionNumber = "1.0.3";

        /// <summary>
        /// Created lazily by the TaskProcessor property when the first task is queued; until then
        /// the Idle handler has nothing to run.
        /// </summary>
        private TaskProcessor taskProcessor;
        /// <summary>
        /// Created in OnLoad before the manager because TortaVan.Create takes it; BACShowDrasanix
        /// reads its readiness flag.
        /// </summary>
        public BACEngineCallback mCB;
        /// <summary>
        /// Started in OnLoad and closed when Rhino closes; the engine-ready handler sends commands
        /// through it and BACShowDrasanix calls Display on it.
        /// </summary>
        public TortaVan mMgr;
        /// <summary>
        /// Static and initially true, so only the first CloseDocument event after load is skipped
        /// and every later one falls through.
        /// </summary>
        public static bool mFirstTimeTrick = true;

        public BririTo()
        {
            // Rhino constructs this class once. Storing it here gives the callback and the tasks,
            // which hold no reference to the plug-in, a way back to mMgr and TaskProcessor.
            Instance = this;
        }

        /// <summary>Gets the only instance of the BririTo plug-in.</summary>
        public static BririTo Instance
        {
            get; private set;
        }

        public override Rhino.PlugIns.PlugInLoadTime LoadTime
        {
            get
            {
                // Loading at startup makes OnLoad create and start the engine and hook the
                // document and idle events before any command runs.
                return Rhino.PlugIns.PlugInLoadTime.AtStartup;
            }
        }
        /// <summary>
        /// Deletes this plug-in's stored toolbar (.rui) file from both the 6.0 and 7.0 profile
        /// folders under the user's roaming application data. For an assembly named BririTo, the
        /// second path ends in \7.0\UI\Plug-ins\BririTo.rui. A missing file is skipped, and a
        /// failed delete is swallowed so the second folder is still tried.
        /// </summary>
        private void ReloadRUIFile()
        {
            // remove existing rui file
            StringBuilder sb6 = new StringBuilder();
            sb6.Append(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            sb6.Append("\\McNeel\\Rhinoceros\\6.0\\UI\\Plug-ins\\");
            sb6.AppendFormat("{0}.rui", this.Assembly.GetName().Name);
            string ruiFile6 = sb6.ToString();

            if (System.IO.File.Exists(ruiFile6))
            {
                try { System.IO.File.Delete(ruiFile6); }
                catch { }
            }

            // remove existing rui file
            StringBuilder sb7 = new StringBuilder();
            sb7.Append(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            sb7.Append("\\McNeel\\Rhinoceros\\7.0\\UI\\Plug-ins\\");
            sb7.AppendFormat("{0}.rui", this.Assembly.GetName().Name);
            string ruiFile7 = sb7.ToString();

            if (System.IO.File.Exists(ruiFile7))
            {
                try { System.IO.File.Delete(ruiFile7); }
                catch { }
            }
        }
 

        /// <summary>
        /// The order is callback, manager, configuration, Start, and only then the Rhino event
        /// subscriptions, so the Closing and CloseDocument handlers cannot run before mMgr and mCB
        /// exist. The method returns Success on every path that reaches its end.
        /// </summary>
        protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
        {
            // The callback must exist before TortaVan.Create, which takes it as an argument. Its
            // constructor wires every engine handler, so no signal can arrive unhandled.
            mCB = new BACEngineCallback();

            // The manager receives the host name, the running Rhino version and the UI language as
            // reported by RhinoTools.
            string rhinoVersion = RhinoApp.ExeVersion.ToString();
            
            mMgr = TortaVan.Create(mCB, "Rhinoceros", rhinoVersion, RhinoTools.GetRhinoLanguage());
            mMgr.CaoConfiguration.PseudoSyncMode = true;            
            mMgr.CaoConfiguration.NeedIdlingCAO = true;
           
            mMgr.Start();

            RhinoDoc.CloseDocument += RhinoDoc_CloseDocument;
            RhinoApp.Idle += RhinoApp_Idle;
            RhinoApp.Closing += RhinoApp_Closing;

            return Rhino.PlugIns.LoadReturnCode.Success;
        }

        void RhinoApp_Closing(object sender, EventArgs e)
        {
            mMgr.Close();

 
        }


        /// <summary>
        /// Runs at most one queued task per idle event, against whichever document is active at
        /// that moment. Document work triggered by engine signals therefore happens inside Rhino's
        /// idle loop. Process rethrows any exception a task raises.
        /// </summary>
        void RhinoApp_Idle(object sender, EventArgs e)
        {
            if (taskProcessor != null)
            {
                taskProcessor.Process(RhinoDoc.ActiveDoc);
            }
        }

        void RhinoDoc_CloseDocument(object sender, DocumentEventArgs e)
        {
            // The first close notification after load only clears the static flag; later ones
            // query the callback's readiness flag.
            if (mFirstTimeTrick)
            {
                mFirstTimeTrick = false;
                return;
            }

            mCB.IsBacEngineReady();
          

        }
        void RhinoDoc_EndOpenDocument(object sender, DocumentOpenEventArgs e)
        {
        
  
        }
        /// <summary>
        /// Creates the queue on first access. The callback handlers enqueue through this property,
        /// and the first of them also gives the Idle handler a queue to drain.
        /// </summary>
        public TaskProcessor TaskProcessor
        {
            get
            {
                if (taskProcessor == null)
                    taskProcessor = new TaskProcessor();
                return taskProcessor;
            }
        }


    }

    /// <summary>
    /// Handles engine signals. Command-finished and engine-ready set the readiness flag and are
    /// answered immediately. The remaining wired signals are queued as tasks whose Done runs later
    /// from the idle loop. The exception is a document-objects request for an unknown document,
    /// which is marked done at once.
    /// </summary>
    public class BACEngineCallback : BACCallback
    {
        /// <summary>
        /// Set true by either the command-finished signal or the engine-ready signal. BACShowDrasanix
        /// will not display the engine until then.
        /// </summary>
        public bool mBacEngineIsReady = false;

        public void SetBacEngineReady(Boolean ready)
        {
            mBacEngineIsReady = ready;
        }
        public Boolean IsBacEngineReady()
        {
            return mBacEngineIsReady;
        }
        public BACEngineCallback()
            : base()
        {
            this.BacEngineSignalCommandFinished += BACEngineCallback_SignalCommandFinished;
            this.BacEngineIsReady += new BACCallback.BacEngineIsReadyHandler(BACEngineCallback_BrowserIsReady);
            this.DownloadIsReady += new BACCallback.DownloadIsReadyHandler(MCB_DownloadIsReady);
            this.GetDocumentObjects += new BACCallback.GetDocumentObjectsHandler(MCB_GetDocumentObjects);
            this.GetObjectModel += new BACCallback.GetObjectModelHandler(MCB_GetObjectModel);
            this.GetObjectPropertiesAndVariants += new BACCallback.GetObjectPropertiesAndVariantsHandler(MCB_GetObjectPropertiesAndVariant);
            this.GenericSignal += new BACGenericSignalHandler(MCB_GenericSignal);


        }

        /// <summary>
        /// Any finished command is taken as evidence that the engine is up; the signal is answered
        /// with an empty string.
        /// </summary>
        void BACEngineCallback_SignalCommandFinished(BACEngineCommandFinishedSignal inSignal)
        {
            mBacEngineIsReady = true;
            inSignal.Done("");
 
        }

        /// <summary>
        /// Marks the engine ready, then sends sendversionnumber with a one-element argument array
        /// holding mRhinoPluginVersionNumber, and only after that calls Done. It reaches the
        /// manager through the plug-in's static Instance.
        /// </summary>
        void BACEngineCallback_BrowserIsReady(BACEngineIsReadySignal inSignal)
        {
            mBacEngineIsReady = true;

            List<string> commands = new List<string>();
            commands.Add(BririTo.mRhinoPluginVersionNumber);
            BririTo.Instance.mMgr.SendCommand("sendversionnumber", "", commands.ToArray(), false); 
             
            inSignal.Done("");


        }


        /// <summary>
        /// This handler and the next three do no document work themselves. Each wraps its signal in
        /// a task and queues it, and AddTask drops the task if one with the same id is already
        /// waiting.
        /// </summary>
        void MCB_GetObjectPropertiesAndVariant(BACGetPropertiesAndVariantSignal inSignal)
        {
            GetObjectPropertiesandVariantsTask task = new GetObjectPropertiesandVariantsTask(inSignal);
            BririTo.Instance.TaskProcessor.AddTask(task);
        }

        void MCB_GetObjectModel(BACGetModelSignal inSignal)
        {
            GetObjectsModelTask task = new GetObjectsModelTask(inSignal);
            BririTo.Instance.TaskProcessor.AddTask(task);
        }
        public void MCB_DownloadIsReady(BACDownloadIsReadySignal inSignal)
        {
            InsertFileTask task = new InsertFileTask(inSignal);
            BririTo.Instance.TaskProcessor.AddTask(task); 
        }

        public void MCB_GetDocumentObjects(BACGetDocumentObjectsSignal inSignal)
        {
            // The engine names documents by their Rhino runtime serial number as a string;
            // uint.Parse throws on anything that is not a valid unsigned integer.
            RhinoDoc outDoc = RhinoDoc.FromRuntimeSerialNumber(uint.Parse(inSignal.Document.Id));
            // When no open document has that serial number, nothing is queued and the signal
            // is marked done at once.
            if (outDoc == null)
            {
                inSignal.Done();
                return;
            }

            // The task later lists the objects of the document passed to Execute, which the Idle
            // handler takes from RhinoDoc.ActiveDoc, not of the document looked up here.
            GetDocumentObjectsTask task = new GetDocumentObjectsTask(inSignal);
            BririTo.Instance.TaskProcessor.AddTask(task); 
        }
        void MCB_GenericSignal(BACGenericSignal inSignal)
        {
            GenericSignalTask task = new GenericSignalTask(inSignal);
            BririTo.Instance.TaskProcessor.AddTask(task);
        }


    } // class BACEngineCallback


    /// <summary>
    /// Fills the signal's document tree: one root child holding the document name, one node per
    /// object category under it, and one entry per distinct object under each category, with
    /// repeats recorded as instances. The id is built from the document id, so a second request for
    /// the same document is dropped while the first is still waiting in the queue.
    /// </summary>
    public class GetDocumentObjectsTask : Task
    {
        private BACCallback.BACGetDocumentObjectsSignal mSignal;
        private string mId;
        public GetDocumentObjectsTask(BACCallback.BACGetDocumentObjectsSignal inSignal)
        {
            mSignal = inSignal;
            mId = "GetDocumentObjectsTask-" + mSignal.Document.Id;;
        }
        public override void Execute(Rhino.RhinoDoc inDoc)
        {

            try
            {
                BACObjectListNode rootNode = mSignal.Document.RootNode.Childs.Add();
                rootNode.NodeId = "name";
                rootNode.NodeValue = Path.GetFileNameWithoutExtension(inDoc.Name);

                // Holds the Rhino objects that received their own entry, in document order; the
                // duplicate check below compares styles against this list.
                List<RhinoObject> addedObjects = new List<RhinoObject>();
                addedObjects.Clear();

                int objectCount = 0;
                foreach (RhinoObject currentRhinoObject in inDoc.Objects)
                {
                    // Get object attributes
                    var attributes = currentRhinoObject.Attributes;

                    // Get BAC Object Classifiaction
                    string classificationMapping = RhinoTools.GetObjectClassification(currentRhinoObject);
                                        
                    // Get Object Category Name
                    string objectCategoryName = RhinoTools.GetObjectCategoryName(currentRhinoObject);
                    string objectName = RhinoTools.GetRhinoObjectName(currentRhinoObject);
                    Boolean filtered = false;
                        // filtered comes back by reference with the style name. The merge check
                        // below only consults the flag of objects already in addedObjects, not
                        // this object's own flag.
                        string objectStyleName = RhinoTools.GetObjectStyleName(currentRhinoObject, ref filtered);                    

                    // Unused but sometime useful values
                    BoundingBox bounidingBox = currentRhinoObject.Geometry.GetBoundingBox(false);
                    double volume = bounidingBox.Volume;
                    string volumeAsString = volume.ToString();

                    // An object with an empty category name is grouped under its classification
                    // mapping instead.
                    if (objectCategoryName == "")
                        objectCategoryName = classificationMapping;

                    // Create or find same object category 
                    BACObjectListNode objectCategory = rootNode.Childs.Find(x => x.NodeValue == objectCategoryName);
                    if (objectCategory == null)
                    {
                        objectCategory = rootNode.Childs.Add();
                        objectCategory.NodeId = "objecttype";
                        objectCategory.NodeValue = objectCategoryName;
                    }

                    // Add current object under current object category
                    // Make sure we do not already have this object in the list. 
                    bool objectFound = false;
                    // An object joins an existing entry only when that entry has the same name and
                    // classification, and some earlier-added object reports a flagged style equal
                    // to this object's style. Example: two objects named Door share a
                    // classification, and the first has the flagged style Oak; the second, also
                    // Oak, becomes an instance of the first entry. If the first object's style was
                    // not flagged, the second object gets an entry of its own.
                    foreach (BACObjectInfo inBACObject in objectCategory.Objects)
                    {
                        if ((inBACObject.Name == objectName) && (inBACObject.CAOCategoryMappingKey == classificationMapping))                        
                        {
                            // We found an object with the same name.  But if this object has a style, we need to check
                            // that the other object with the same name has a different style otherwise we are going to 
                            // collapse the object with the same style.
                            foreach (RhinoObject otherRhinoObject in addedObjects)
                            {
                                bool otherFiltered = false;
                                string otherObjectStyleName = RhinoTools.GetObjectStyleName(otherRhinoObject, ref otherFiltered);
                                if (otherFiltered)
                                {
                                    // Other object has a style.
                                    if (otherObjectStyleName == objectStyleName)
                                    {
                                        // Other object has the same style.
                                        objectFound = true;
                                        objectCount++;
                                        inBACObject.Instances.AddInstance(currentRhinoObject.Id.ToString(), "");                                        
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Add a new object into BAC browser.
                    if (!objectFound)
                    {
                        // The new entry stores the Rhino object id as CAOId, which the later tasks
                        // match against object ids. The object is also remembered in addedObjects
                        // for later style checks.
                        BACObjectInfo newObject = objectCategory.Objects.Add();
                        addedObjects.Add(currentRhinoObject);
                        newObject.CAOCategoryMappingKey = classificationMapping;
                        newObject.Name = objectName;
                        newObject.CAOId = currentRhinoObject.Id.ToString();

                        // these attributes are passed in import for internal (in Rhino Doc) referencing and not to show in the UI.
                        string objectBACId = RhinoTools.GetBACId(currentRhinoObject);
                        // Each identifier is assigned only when RhinoTools returns a non-null
                        // value; otherwise the property is left unassigned.
                        if (objectBACId != null)
                            newObject.BACId = objectBACId;

                        string objectBACModelId = RhinoTools.GetBACModelId(currentRhinoObject);
                        if (objectBACModelId != null)
                            newObject.BACModelId = objectBACModelId;


                        string objectBACRevision = RhinoTools.GetBACRevision(currentRhinoObject);
                        if (objectBACRevision != null)
                            newObject.BACRevision = objectBACRevision;                  
                            

                        // The preview is built from the id string just stored in CAOId and handed
                        // on as base64 image data.
                        string preview = RhinoTools.CreatePreview(newObject.CAOId);
                        newObject.Preview.SetImageBase64Data(preview);

                        }
                }
                addedObjects.Clear();

            }
            catch (Exception excp)
            {
                // A failure ends the listing where it stopped and shows a message box. The signal
                // is still marked done below, so the engine receives whatever tree was built up to
                // that point.
                MessageBox.Show("Exception in GetDocumentObjectsTask : " + excp.Message.ToString());
            }
                mSignal.Done("");
        
            }
        public override string Id()
        {
            return mId;
        }

    } // class GetDocumentObjectsTask  
    /// <summary>
    /// Answers a properties request. For each requested entry, it finds the document object whose
    /// id string equals CAOId and adds one variant named Definitions.sVariantName. RhinoTools fills
    /// that variant, and so does VisualArqTools when RhinoTools.IsVisualArqInstalled returns true.
    /// Entries with no matching object get no variant.
    /// </summary>
    class GetObjectPropertiesandVariantsTask : Task
    {
        private BACCallback.BACGetPropertiesAndVariantSignal mSignal;
        private string mId;
        public GetObjectPropertiesandVariantsTask(BACCallback.BACGetPropertiesAndVariantSignal inSignal)
        {
            mSignal = inSignal;
            mId = "GetObjectPropertiesandVariantsTask-" + mSignal.GetHashCode().ToString();
        }
        public override void Execute(Rhino.RhinoDoc inDoc)
        {
            try
            {
                foreach (BACObjectInfo curBACObject in mSignal.Objects)
                {
                    foreach (RhinoObject curRhinoObject in inDoc.Objects)
                    {
                        if (curRhinoObject.Id.ToString() == curBACObject.CAOId)
                        {
                            // Object Variant

                            // Add Variant Attributes to BAC Object
                            BACObjectVariant variant = curBACObject.Variants.Add();
                            variant.Name = Definitions.sVariantName;
                            string variantBacId = RhinoTools.GetBACVariantId(curRhinoObject);
                            if (variantBacId != null)
                                variant.BacId = variantBacId;

                            // Get Rhino Attributes
                            RhinoTools.RhinoObjectToBacObject(curRhinoObject, ref variant);
                          
                            // Check if VisualARQ dynamic data is Object is present and add to BAC Object
                            if (RhinoTools.IsVisualArqInstalled())
                                VisualArqTools.VisualArcDataToBacObject(curRhinoObject, ref variant);
                            // Object ids are unique within a document, so the scan stops at the
                            // first match and each entry gets at most one variant.
                            break;

                        }
                    }
                }
            }
            catch (Exception excp)
            {
                // An exception skips the remaining entries, but Done is still called below.
                MessageBox.Show("Exception in GetObjectPropertiesandVariantsTask : " + excp.Message.ToString());
            }
            mSignal.Done("");
        }
        public override string Id()
        {
            return mId;
        }
    } // class GetObjectPropertiesandVariantsTask

    /// <summary>
    /// Exports each requested object, matched by id string against CAOId, to its own .3dm file in
    /// the signal's output folder and records the path in ModelPath. The file name on disk comes
    /// from GetRhinoObjectName with its flag set to true, while UserModelFileName uses the plain
    /// name; both get .3dm appended.
    /// </summary>
    class GetObjectsModelTask : Task
    {
        private BACCallback.BACGetModelSignal mSignal;
        private string mId;
        public GetObjectsModelTask(BACCallback.BACGetModelSignal inSignal)
        {
            mSignal = inSignal;
            mId = "GetObjectsModel-" + mSignal.GetHashCode().ToString();
        }
        public override void Execute(Rhino.RhinoDoc inDoc)
        {
            foreach (BACObjectInfo curBACObject in mSignal.Objects)
            {
                foreach (RhinoObject curRhinoObject in inDoc.Objects)
                {
                    if (curRhinoObject.Id.ToString() == curBACObject.CAOId)
                    {
                        // Export the model.
                        string exportFileName = RhinoTools.GetRhinoObjectName(curRhinoObject, true);
                        // For a returned name of Chair, the path is Path.Combine(OutputFolderPath,
                        // "Chair.3dm").
                        exportFileName += ".3dm";
                        string exportPath = Path.Combine(mSignal.OutputFolderPath, exportFileName);
                        RhinoTools.ExportToFile(curRhinoObject, exportPath);

                        // Update BAC Object.
                        curBACObject.ModelPath = exportPath;

                        // User file name.
                        curBACObject.UserModelFileName = RhinoTools.GetRhinoObjectName(curRhinoObject)+ ".3dm";
                        
                    }
                }
            }
            mSignal.Done("");
        }
        public override string Id()
        {
            return mId;
        }
    } // class GetObjectsModelTask  

    /// <summary>
    /// Applies a download to the document, with the signal's Type selecting the branch; Type is the
    /// same for every entry. Quick and smart downloads import one model file per entry and tag the
    /// imported object. The id-update, properties-update and object-update branches find existing
    /// objects by id string (CaoID) and rewrite their identifier user strings, and the last two
    /// also copy parameters. Import-properties copies parameters onto the object returned by
    /// RhinoTools.PickObject. Any other type does nothing.
    /// </summary>
    public class InsertFileTask : Task
    {
        private BACCallback.BACDownloadIsReadySignal mSignal;
        private string mId;
        public InsertFileTask(BACCallback.BACDownloadIsReadySignal inSignal)
        {
            mSignal = inSignal;
            mId = "InsertFileTask-" + mSignal.GetHashCode().ToString();
        }
        public override string Id()
        {
            return mId;
        }
        public override void Execute(Rhino.RhinoDoc inDoc)
        {
            try
            {
                foreach (BACObjectCreation curBACObject in mSignal.Objects)
                {
                    // An import failure throws out of the whole entry loop: later entries are
                    // skipped, the message box names the path, and Done is still sent.
                    if ((mSignal.Type == BACCallback.DownloadType.kQuickDownload) ||
                        (mSignal.Type == BACCallback.DownloadType.kSmartDownload))
                    {
                        string modelPath = curBACObject.ModelPath;
                        RhinoObject inserted = RhinoTools.ImportFromFile(modelPath, curBACObject);
                        if (inserted == null)
                            throw new Exception("We couldn't import : " + modelPath);

                        // Set Object Id/Version 
                        RhinoTools.SetUserStringAttribute(inserted, Definitions.sBACObjectId, curBACObject.BACId);
                        RhinoTools.SetUserStringAttribute(inserted, Definitions.sBACModelId, curBACObject.BACModelId);
                        RhinoTools.SetUserStringAttribute(inserted, Definitions.sBACRevision, curBACObject.BACRevision);

                        // Set Variant Id
                        // Check if a Variant exists (depends on object inside BAC browser)
                        if (curBACObject.Variants.Count > 0)
                        {
                            // Only the first variant's Id is stored; any further variants on the
                            // entry are not used.
                            string variantMappingKey = curBACObject.Variants[0].Id;
                            RhinoTools.SetUserStringAttribute(inserted, Definitions.sBACVariantId, variantMappingKey);
                        }

                        // Set Object/Variant parameters
                        RhinoTools.BacObjectToRhinoObject(curBACObject, inserted);
                    }
                    else if (mSignal.Type == BACCallback.DownloadType.kObjectIdsUpdate)
                    {
                        foreach (RhinoObject curRhinoObject in inDoc.Objects)
                        {
                            if (curRhinoObject.Id.ToString() == curBACObject.CaoID)
                            {
                                // If reloaded from MSAccess : confirm on nothing trick
                                if ((curBACObject.BACId != "0") && (curBACObject.BACId != "")) 
                                { 
                                    // Set Id/ModelId/Version 
                                    RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACObjectId, curBACObject.BACId);
                                    RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACModelId, curBACObject.BACModelId);
                                    RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACRevision, curBACObject.BACRevision);

                                    // Check if a Variant exists (depends on object inside BAC browser)
                                    if (curBACObject.Variants.Count > 0)
                                    {
                                        string variantMappingKey = curBACObject.Variants[0].Id;
                                        RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACVariantId, variantMappingKey);
                                    }
                                    curRhinoObject.CommitChanges();
                                }
                            }
                        }
                    }
                    else if (mSignal.Type == BACCallback.DownloadType.kPropertiesUpdate)
                    {
                        // Takes the same steps as the object-update branch below: rewrite the
                        // identifier strings, store the first variant's id, then copy parameters
                        // onto the matched object.
                        foreach (RhinoObject curRhinoObject in inDoc.Objects)
                        {
                            // Object/Model/Variant Id
                            if (curRhinoObject.Id.ToString() == curBACObject.CaoID)
                            {
                                // Set Id/ModelId/Version 
                                RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACObjectId, curBACObject.BACId);
                                RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACModelId, curBACObject.BACModelId);
                                RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACRevision, curBACObject.BACRevision);

                                // Check if a Variant exists (depends on object inside BAC browser)
                                if (curBACObject.Variants.Count > 0)
                                {
                                    string variantMappingKey = curBACObject.Variants[0].Id;
                                    RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACVariantId, variantMappingKey);
                                }

                                // Set Object/Variant parameters
                                RhinoTools.BacObjectToRhinoObject(curBACObject, curRhinoObject);
                            }
                        }

                    } // end if (mSignal.Type == BACCallback.DownloadType.kPropertiesUpdate) 
                    else if (mSignal.Type == BACCallback.DownloadType.kObjectUpdate)
                    {
                        foreach (RhinoObject curRhinoObject in inDoc.Objects)
                        {
                            // Object/Model/Variant Id
                            if (curRhinoObject.Id.ToString() == curBACObject.CaoID)
                            {
                                // Set Id/ModelId/Version 
                                RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACObjectId, curBACObject.BACId);
                                RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACModelId, curBACObject.BACModelId);
                                RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACRevision, curBACObject.BACRevision);

                                // Check if a Variant exists (depends on object inside BAC browser)
                                if (curBACObject.Variants.Count > 0)
                                {
                                    string variantMappingKey = curBACObject.Variants[0].Id;
                                    RhinoTools.SetUserStringAttribute(curRhinoObject, Definitions.sBACVariantId, variantMappingKey);
                                }

                                // Set Object/Variant parameters
                                RhinoTools.BacObjectToRhinoObject(curBACObject, curRhinoObject);
                            }
                        }

                    } // end if (mSignal.Type == BACCallback.DownloadType.kObjectUpdate) 

                    else if (mSignal.Type == BACCallback.DownloadType.kImportProperties)
                    {
                        // PickObject runs once per entry, so a signal with three entries leads to
                        // three calls; a null result skips that entry.
                        RhinoObject activeObject = RhinoTools.PickObject(inDoc);
                        if (activeObject != null)
                        {
                            // Set Parameters Value.
                            RhinoTools.BacObjectToRhinoObject(curBACObject, activeObject);
                        }
                    } // end if (mSignal.Type == BACCallback.DownloadType.kImportProperties) 

                } // end foreach (BACObjectCreation curBACObject in mSignal.Objects) 
            }
            catch (Exception excp)
            {
                MessageBox.Show("Exception in InsertFileTask : " + excp.Message.ToString());
            }
            // Done is sent whether or not an exception was caught above, so the engine still gets
            // an answer after a failure.
            mSignal.Done("");
        }
        
    } // class InsertFileTask  



} // namespace BririTo
