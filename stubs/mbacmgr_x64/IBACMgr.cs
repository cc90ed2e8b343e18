// Stand-in for the native catalogue engine (mbacmgr_x64.dll): the manager TortaVan creates. It runs
// the host's requests one after the other on the engine's own thread, raises each signal there and
// takes the next step only once the host has called Done.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BACManaged;
using VelbeRex.Common;
using VelbeRex.Core.Domain.SmartDownload;

public class IBACMgr
{
    // Download type codes, as BACCallback.DownloadType numbers them.
    internal const int kQuickDownload = 0, kSmartDownload = 1, kDataDownload = 2, kObjectUpdate = 4,
        kImportProperties = 5, kObjectIdsUpdate = 6, kOpenFile = 8;

    private static readonly string[] sLanguages = { "en", "fr", "de", "it", "es", "nl", "pt", "pl" };

    /// <summary>Rights the signed-in user lacks: the "isboost" account tier, unless a caller grants it.</summary>
    private static readonly HashSet<string> sDeniedCommands = new HashSet<string> { "isboost" };

    private readonly BACCallback mCallback;
    private readonly BACCaoConfig mCaoConfig;
    private readonly BACCreationTools mCreationTools = new BACCreationTools();
    private readonly BACDeveloperTools mDeveloperTools;
    private readonly BlockingCollection<Action> mJobs = new BlockingCollection<Action>();
    private readonly Thread mThread;
    private volatile bool mStopped;
    private bool mDisplayed;
    /// <summary>Open documents, id to name.</summary>
    private readonly Dictionary<string, string> mDocuments = new Dictionary<string, string>();
    /// <summary>Per document, the catalogue objects it holds and the revision it got.</summary>
    private readonly Dictionary<string, Dictionary<int, string>> mDocumentObjects = new Dictionary<string, Dictionary<int, string>>();
    internal string LastPath;

    private IBACMgr(BACCallback inCallback, string inCAO, string inVersion, int inLanguageCode)
    {
        mCallback = inCallback;
        string language = inLanguageCode >= 0 && inLanguageCode < sLanguages.Length ? sLanguages[inLanguageCode] : "en";
        mCaoConfig = new BACCaoConfig(inCAO, inVersion, language);
        mDeveloperTools = new BACDeveloperTools(this);
        IBACLocalization.Language = language;
        mThread = new Thread(Run) { IsBackground = true, Name = "BACEngine" };
        mThread.Start();
    }

    /// <summary>The language arrives as a VelbeRex EldeVex code (kEn 0 ... kPl 7, kInvalid 8).</summary>
    public static IBACMgr Create(BACCallback inCallback, string inCAO, string inVersion, int inLanguageCode)
    {
        Catalogue.Reset();
        EngineLog.Reset();
        EngineLog.Write(EngineLog.kMessage, "Engine created", "CAO", inCAO, "Version", inVersion, "Language", inLanguageCode.ToString());
        return new IBACMgr(inCallback, inCAO, inVersion, inLanguageCode);
    }

    /// <summary>Grants or withdraws a right of the signed-in user (for tests: the "isboost" tier).</summary>
    public static void SetCommandEnabled(string inCommandName, bool inEnabled)
    {
        lock (sDeniedCommands)
        {
            if (inEnabled) sDeniedCommands.Remove(inCommandName);
            else sDeniedCommands.Add(inCommandName);
        }
    }

    internal bool IsCommandEnabled(string inCommandName)
    {
        lock (sDeniedCommands) return !sDeniedCommands.Contains(inCommandName ?? "");
    }

    #region engine thread

    private void Run()
    {
        foreach (Action job in mJobs.GetConsumingEnumerable())
        {
            if (mStopped)
                break;
            try
            {
                job();
            }
            catch (Exception ex)
            {
                // Never let a failure end the engine thread (and with it the host's process).
                try { EngineLog.Write(EngineLog.kError, "Engine job failed: " + ex.Message); }
                catch (Exception) { }
            }
        }
    }

    private void Post(string inName, Action inJob, params string[] inParameters)
    {
        EngineLog.Function(inName, inParameters);
        if (!mStopped)
            mJobs.Add(inJob);
    }

    /// <summary>
    /// Raises a signal and waits for the host's Done (no wait when nobody subscribes). An exception
    /// from the host's handler is logged and counts as the answer.
    /// </summary>
    private void Raise(EngineSignal inSignal)
    {
        if (mStopped)
            return;
        string name = inSignal.GetType().Name;
        EngineLog.Function("Raise " + name);
        try
        {
            if (!mCallback.Raise(inSignal))
                return;
        }
        catch (Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            EngineLog.Write(EngineLog.kError, name + " failed in the host: " + ex.Message);
            return;
        }
        while (!mStopped && !inSignal.WaitDone(50)) { }
        if (!String.IsNullOrEmpty(inSignal.Error))
            EngineLog.Write(EngineLog.kWarning, name + " answered with an error: " + inSignal.Error);
    }

    private void CommandFinished()
    {
        Raise(new EngineSignalCommandFinishedSignal());
    }

    #endregion

    #region life cycle and windows

    public void Start()
    {
        Post("Start", () =>
        {
            EngineLog.Write(EngineLog.kMessage, "Engine started");
            Raise(new EngineIsReadySignal(this));
        });
    }

    public void Close()
    {
        EngineLog.Write(EngineLog.kMessage, "Engine closed");
        mDisplayed = false;
        Stop();
    }

    public void Destroy()
    {
        EngineLog.Write(EngineLog.kMessage, "Engine destroyed");
        Stop();
    }

    private void Stop()
    {
        mStopped = true;
        mJobs.CompleteAdding();
    }

    /// <summary>The host's crash as the engine records it.</summary>
    public void Crash()
    {
        EngineLog.Write(EngineLog.kError, "The host application crashed", "CAO", mCaoConfig.GetCaoName());
    }

    /// <summary>
    /// No catalogue panel is drawn here. Display only marks the engine as displayed, which
    /// IsExternalApplicationRunning then reports until Close, Destroy or Stop.
    /// </summary>
    public void Display()
    {
        mDisplayed = !mStopped;
        EngineLog.Write(EngineLog.kMessage, "Display the catalogue panel");
    }

    /// <summary>
    /// The settings window has no controls here: it stays open for a moment, as a user reads it, then
    /// closes, which ends the command. The moment keeps the signal behind the host's command that
    /// opened it.
    /// </summary>
    public void DisplaySettings()
    {
        EngineLog.Write(EngineLog.kMessage, "Display the settings");
        Post("DisplaySettings", () =>
        {
            Thread.Sleep(500);
            CommandFinished();
        });
    }

    /// <summary>
    /// No message is shown to the user here; the text only goes to the engine log as an error.
    /// </summary>
    public void DisplayErrorMsg(string inMsg)
    {
        EngineLog.Write(EngineLog.kError, inMsg);
    }

    /// <summary>Whether the engine's own window is open (after Display, until Close).</summary>
    public bool IsExternalApplicationRunning()
    {
        return mDisplayed && !mStopped;
    }

    /// <summary>
    /// Nothing is shown here either. ShowObject marks the engine as displayed and logs whether the
    /// catalogue on disk holds the id, as a catalogue id or as the CAO id it was uploaded from.
    /// </summary>
    public void ShowObject(string inObjectId, string inVariantId, string inLinkedVariantIds)
    {
        mDisplayed = !mStopped;
        int id = Catalogue.Find(inObjectId);
        EngineLog.Write(id < 0 ? EngineLog.kWarning : EngineLog.kMessage, id < 0 ? "Show object: not in the catalogue" : "Show object",
            "Object", inObjectId, "Variant", inVariantId, "LinkedVariants", inLinkedVariantIds);
    }

    public void DocumentOpened(string inDocumentId, string inDocumentName)
    {
        lock (mDocuments) mDocuments[inDocumentId ?? ""] = inDocumentName;
        EngineLog.Write(EngineLog.kMessage, "Document opened", "Id", inDocumentId, "Name", inDocumentName);
    }

    public void DocumentClosed(string inDocumentId)
    {
        lock (mDocuments)
        {
            mDocuments.Remove(inDocumentId ?? "");
            mDocumentObjects.Remove(inDocumentId ?? "");
        }
        EngineLog.Write(EngineLog.kMessage, "Document closed", "Id", inDocumentId);
    }

    public void DocumentChanged(string inDocumentId)
    {
        EngineLog.Write(EngineLog.kMessage, "Document changed", "Id", inDocumentId);
    }

    public void Match(string inDocumentId, string inObjectCAOId)
    {
        EngineLog.Write(EngineLog.kMessage, "Match", "Document", inDocumentId, "Object", inObjectCAOId);
    }

    public BACCaoConfig GetCaoConfiguration() { return mCaoConfig; }
    public BACDeveloperTools GetDeveloperTools() { return mDeveloperTools; }
    public BACCreationTools GetCreationTools() { return mCreationTools; }

    #endregion

    #region catalogue requests

    /// <summary>The user's pick in the catalogue is every object of the catalogue.</summary>
    public void Download()
    {
        Post("Download", () => DownloadObjects("", Catalogue.Ids(), kSmartDownload));
    }

    /// <summary>
    /// download_sync: a download restricted by its filter ("files": the objects with a model file,
    /// as quick download; otherwise every object, as smart download). testupdateobjectproperties:
    /// ObjectUpdateAvailables when the catalogue holds a newer revision of an object in the
    /// document. asyncserverrequestexport_quitcao: EngineRequestQuit. Every command is logged
    /// (sendversionnumber: the plug-in's version).
    /// </summary>
    public void SendCommand(string inCommandName, string inDocumentId, string[] inParameters, bool inCommandSyncAvailable)
    {
        string[] parameters = inParameters ?? new string[0];
        EngineLog.Write(EngineLog.kMessage, "Command " + inCommandName, "Document", inDocumentId, "Parameters", String.Join(";", parameters));
        switch (inCommandName)
        {
            case "download_sync":
                bool files = parameters.Contains("files");
                Post(inCommandName, () =>
                {
                    List<int> ids = Catalogue.Ids();
                    if (files)
                        ids = ids.Where(id => Catalogue.Read(id).BimObject?.Files.Count > 0).ToList();
                    DownloadObjects(inDocumentId, ids, files ? kQuickDownload : kSmartDownload);
                });
                break;
            case "testupdateobjectproperties":
                Post(inCommandName, () =>
                {
                    if (UpdatableObjects(inDocumentId).Count > 0)
                        Raise(new ObjectUpdateAvailablesSignal());
                });
                break;
            case "asyncserverrequestexport_quitcao":
                Post(inCommandName, () => Raise(new EngineRequestQuitSignal()));
                break;
        }
    }

    /// <summary>The catalogue properties of the objects named (by catalogue id or by the CAO id they were uploaded from).</summary>
    public void DataDownload(string inDocumentId, string[] inCAOObjectsIds, bool inShowSets)
    {
        Post("DataDownload", () =>
        {
            var creations = new List<BACObjectCreation>();
            foreach (string caoId in inCAOObjectsIds ?? new string[0])
            {
                int id = Catalogue.Find(caoId);
                if (id >= 0)
                    creations.Add(Catalogue.Creation(id, caoId));
                else
                    EngineLog.Write(EngineLog.kWarning, "Data download: not in the catalogue", "Object", caoId);
            }
            Deliver(inDocumentId, creations, inShowSets ? kImportProperties : kDataDownload);
            CommandFinished();
        }, "Document", inDocumentId);
    }

    /// <summary>The catalogue's current data of the objects named; none named: those the document holds.</summary>
    public void Update(string inDocumentId, string[] inObjectIds)
    {
        Post("Update", () =>
        {
            var creations = new List<BACObjectCreation>();
            if (inObjectIds == null || inObjectIds.Length == 0)
            {
                foreach (int id in DocumentObjects(inDocumentId))
                    creations.Add(Catalogue.Creation(id, null));
            }
            else
            {
                foreach (string objectId in inObjectIds)
                {
                    int id = Catalogue.Find(objectId);
                    if (id >= 0)
                        creations.Add(Catalogue.Creation(id, objectId));
                    else
                        EngineLog.Write(EngineLog.kWarning, "Update: not in the catalogue", "Object", objectId);
                }
            }
            Deliver(inDocumentId, creations, kObjectUpdate);
            CommandFinished();
        }, "Document", inDocumentId);
    }

    public void Upload(string inDocumentId, string[] inCAOObjectsIds)
    {
        Post("Upload", () => Publish(inDocumentId, inCAOObjectsIds, false), "Document", inDocumentId);
    }

    public void Upstream(string inDocumentId, string[] inCAOObjectsIds)
    {
        Post("Upstream", () => Publish(inDocumentId, inCAOObjectsIds, true), "Document", inDocumentId);
    }

    private void DownloadObjects(string inDocumentId, List<int> inIds, int inDownloadType)
    {
        if (inIds.Count == 0)
            EngineLog.Write(EngineLog.kWarning, "Download: the catalogue has no object to pick");
        else
            Deliver(inDocumentId, inIds.Select(id => Catalogue.Creation(id, "")).ToList(), inDownloadType);
        CommandFinished();
    }

    /// <summary>Raises DownloadIsReady and notes which revisions the document now holds.</summary>
    private void Deliver(string inDocumentId, List<BACObjectCreation> inCreations, int inDownloadType)
    {
        if (inCreations.Count == 0)
            return;
        foreach (BACObjectCreation creation in inCreations)
        {
            if (!String.IsNullOrEmpty(creation.ModelPath))
                LastPath = Path.GetDirectoryName(creation.ModelPath);
            if (inDocumentId != null && Int32.TryParse(creation.BACId, out int id))
                lock (mDocuments)
                {
                    if (!mDocumentObjects.TryGetValue(inDocumentId, out var held))
                        mDocumentObjects[inDocumentId] = held = new Dictionary<int, string>();
                    held[id] = creation.BACRevision;
                }
        }
        EngineLog.Write(EngineLog.kMessage, "Download is ready", "Objects", String.Join(";", inCreations.Select(c => c.BACId)), "Type", inDownloadType.ToString());
        Raise(new DownloadIsReadySignal(inCreations, inDownloadType));
    }

    private List<int> DocumentObjects(string inDocumentId)
    {
        lock (mDocuments)
            return mDocumentObjects.TryGetValue(inDocumentId ?? "", out var held) ? held.Keys.ToList() : new List<int>();
    }

    private List<int> UpdatableObjects(string inDocumentId)
    {
        var result = new List<int>();
        Dictionary<int, string> held;
        lock (mDocuments)
            held = mDocumentObjects.TryGetValue(inDocumentId ?? "", out var h) ? new Dictionary<int, string>(h) : new Dictionary<int, string>();
        List<int> ids = Catalogue.Ids();
        foreach (var entry in held)
            if (ids.Contains(entry.Key) && Catalogue.Read(entry.Key).BimObject?.Revision != entry.Value)
                result.Add(entry.Key);
        return result;
    }

    /// <summary>
    /// Upload (new objects) and Upstream (new revisions): asks the host for the document's objects
    /// (Upload only), their properties and variants, then their models; stores each object in the
    /// catalogue and sends the ids back.
    /// </summary>
    private void Publish(string inDocumentId, string[] inIds, bool inUpstream)
    {
        var ids = (inIds ?? new string[0]).ToList();
        // Upstream of no object named: every catalogue object uploaded from this document.
        if (inUpstream && ids.Count == 0)
            ids = Catalogue.Ids().Select(id => Catalogue.Read(id).BimObject).Where(b => b != null && b.CaoDocumentId == inDocumentId && !String.IsNullOrEmpty(b.CaoObjectId))
                .Select(b => b.CaoObjectId).ToList();
        var objects = new List<BACObjectInfo>();
        if (!inUpstream)
        {
            var document = new BACDocument(inDocumentId);
            lock (mDocuments)
                if (mDocuments.TryGetValue(inDocumentId ?? "", out string name))
                    document.SetName(name);
            Raise(new GetDocumentObjectsSignal(document));
            // The user's pick in the upload window: the objects named, else every uploadable one.
            objects = document.GetRootNode().AllObjects()
                .Where(o => ids.Count == 0 ? o.GetUploadableFlag() : ids.Contains(o.GetCAOId())).ToList();
        }
        foreach (string id in ids.Where(i => !objects.Any(o => o.GetCAOId() == i)))
        {
            var info = new BACObjectInfo(inDocumentId);
            info.SetCAOId(id);
            int existing = inUpstream ? Catalogue.Find(id) : -1;
            if (existing >= 0)
            {
                SMBimObjectV4 bim = Catalogue.Read(existing).BimObject;
                info.SetBACId(existing.ToString());
                info.SetBACRevision(bim.Revision);
                info.SetName(bim.Definitions.FirstOrDefault()?.Name);
            }
            objects.Add(info);
        }
        if (objects.Count == 0)
        {
            EngineLog.Write(EngineLog.kWarning, "Upload: no object to publish", "Document", inDocumentId);
            CommandFinished();
            return;
        }

        foreach (BACObjectInfo info in objects.Where(o => String.IsNullOrEmpty(o.GetCurrentCaoId())))
            info.SetCurrentCaoId(info.GetCAOId());
        // A published object carries all its types, so the host is asked for all of them.
        Raise(new GetObjectPropertiesAndVariantsSignal(objects, true));
        string output = Path.Combine(Catalogue.DataFolder, "upload", DateTime.Now.Ticks.ToString());
        Directory.CreateDirectory(output);
        var creations = new List<BACObjectCreation>();
        foreach (BACObjectInfo info in objects)
            creations.Add(inUpstream && Int32.TryParse(info.GetBACId(), out int bacId) && Catalogue.Ids().Contains(bacId) ? Catalogue.Creation(bacId, info.GetCAOId()) : null);
        Raise(new GetObjectModelSignal(objects, creations, output));

        var stored = new List<BACObjectCreation>();
        foreach (BACObjectInfo info in objects)
        {
            int id = -1;
            if (inUpstream)
            {
                id = Int32.TryParse(info.GetBACId(), out int known) && Catalogue.Ids().Contains(known) ? known : Catalogue.Find(info.GetCAOId());
            }
            string revision = "1";
            SMBimObjectV4 previous = id >= 0 ? Catalogue.Read(id).BimObject : null;
            if (previous != null)
                revision = ((Int32.TryParse(previous.Revision, out int r) ? r : 0) + 1).ToString();
            var files = new Dictionary<string, string>();
            SMBundleV4 bundle = ToBundle(inDocumentId, info, revision, previous, files);
            id = Catalogue.Store(bundle, id, files);
            EngineLog.Write(EngineLog.kMessage, inUpstream ? "Object upstreamed" : "Object uploaded", "Object", id.ToString(), "Revision", revision, "CAOId", info.GetCAOId());
            stored.Add(Catalogue.Creation(id, info.GetCAOId() ?? ""));
        }
        Deliver(inDocumentId, stored, kObjectIdsUpdate);
        CommandFinished();
    }

    /// <summary>The bundle of one host object, as the host described it.</summary>
    private SMBundleV4 ToBundle(string inDocumentId, BACObjectInfo inInfo, string inRevision, SMBimObjectV4 inPrevious, Dictionary<string, string> outFiles)
    {
        var bundle = new SMBundleV4(inPrevious == null ? BundleType.Upload : BundleType.Update)
        {
            Version = "4",
            UserLanguage = mCaoConfig.GetCaoLanguage(),
            Software = new SMSoftware { Name = mCaoConfig.GetCaoName(), Version = mCaoConfig.GetCaoVersion() },
        };
        var bim = new SMBimObjectV4
        {
            Revision = inRevision,
            ObjectType = ObjectType.UserContent,
            CaoId = inInfo.GetCAOId(),
            CaoObjectId = inInfo.GetCAOId(),
            CaoDocumentId = inDocumentId,
            CaoClassification = inInfo.GetCAOCategoryName(),
            CaoHost = inInfo.GetHost(),
            UboKind = inInfo.GetUboKind(),
            Software = bundle.Software,
        };
        bundle.BimObject = bim;
        bim.Definitions.Add(new SMDefinition { Name = inInfo.GetName() ?? inPrevious?.Definitions.FirstOrDefault()?.Name, LanguageCode = mCaoConfig.GetCaoLanguage() });
        foreach (var entry in inInfo.GetCustomData().Entries)
            bim.CaoParameters.Add(new SMCaoParameter { CaoName = mCaoConfig.GetCaoName(), Name = entry.Key, Value = entry.Value });
        if (!String.IsNullOrEmpty(inInfo.GetUboDefinition().GetXmlString()))
            bim.UboDefinition = new SMUboDefinition { Data = inInfo.GetUboDefinition().GetXmlString() };

        foreach (BACObjectVariant variant in inInfo.Variants)
        {
            int variantId = Int32.TryParse(variant.GetBacId(), out int v) ? v : 0;
            if (variantId == 0 && inPrevious != null)
                variantId = inPrevious.Variants.FirstOrDefault(p => p.Name == variant.GetName())?.Id ?? 0;
            var smVariant = new SMVariantV4 { Id = variantId, Name = variant.GetName() };
            foreach (BACObjectProperty property in variant.Properties)
            {
                var data = new SMVariantValueData
                {
                    Name = property.GetName(),
                    Value = property.GetInternalValue() ?? property.GetDisplayValue(),
                    CAD_Value = property.GetInternalValue(),
                    CAD_DisplayValue = property.GetDisplayValue(),
                    CAD_MappingKey = property.GetMappingKey(),
                    CAD_ParameterGroup = property.GetCAOParameterGroupName(),
                    CAD_ParameterTypeName = property.GetCAOTypeName(),
                    DataTypeCode = property.GetDataType(),
                    EditTypeCode = property.GetEditType(),
                };
                if (Int32.TryParse(property.GetBACPropertyId(), out int propertyId))
                    data.VelbeRexPropertyId = propertyId;
                BACCustomData platform = property.GetPlatformSpecificCAOData();
                if (platform.Entries.Count > 0)
                    data.SMPlatformSpecificCAOData = new SMPlatformSpecificCAOData
                    {
                        CAD_ParameterType = platform.FindCustomData("CAD_ParameterType"),
                        CAD_MappingType = platform.FindCustomData("CAD_MappingType"),
                        CAD_OldMappingType = platform.FindCustomData("CAD_OldMappingType"),
                    };
                smVariant.VariantValues.Add(new SMVariantValueV4
                {
                    IsReadOnly = property.GetIsReadOnly(),
                    IsDeterminedByFormula = property.GetIsDeterminedByFormula(),
                    PropertiesData = data,
                });
            }
            foreach (BACObjectLinkedVariant linked in variant.LinkedVariants)
                if (Int32.TryParse(linked.GetId(), out int linkedId))
                    smVariant.LinkedVariants.Add(new SMLinkedVariant { Id = linkedId });
            bim.Variants.Add(smVariant);
        }

        string modelPath = inInfo.GetModelPath();
        if (!String.IsNullOrEmpty(modelPath) && File.Exists(modelPath))
        {
            string name = Path.GetFileName(String.IsNullOrEmpty(inInfo.GetUserModelFileName()) ? modelPath : inInfo.GetUserModelFileName());
            string modelId = inPrevious?.Files.FirstOrDefault()?.Id;
            bim.Files.Add(new SMModel { Name = name, ModelType = "3D", Type = "Include", Id = modelId, Software = bundle.Software });
            outFiles[name] = modelPath;
        }
        string preview = inInfo.GetPreview().GetImageBase64Data();
        if (!String.IsNullOrEmpty(preview))
            bim.Photos.Add(new SMPhoto { Name = "preview.png", Content = preview, Type = "Include" });
        return bundle;
    }

    #endregion
}
