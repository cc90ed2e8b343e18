/*
 * Tests drive the TortaVan manager through the events of one BACCallback whose handlers, set up in
 * the constructor, answer every signal the engine raises. A test seeds the catalogue through
 * EngineData, calls Create, and passes a request to Run, which blocks until the engine reports the
 * command finished and then returns the last download signal received. Stored reads back what the
 * engine wrote to the catalogue folder, and Dispose destroys any manager still alive before the
 * data folder is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using VelbeRex.Core.Domain.SmartDownload;
using Xunit;

namespace VelbeRex.Tests
{
    /// <summary>
    /// The shared library's jobs through TortaVan and the engine stand-in it loads from beside
    /// VelbeRex.dll. TortaVan is one per process, so every test creating it is in this collection.
    /// </summary>
    [Collection("Engine")]
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// Owns the folder that tests seed and inspect; Stored and the file-copy test both build
        /// paths under its Folder.
        /// </summary>
        private readonly EngineData mData = new EngineData();
        private readonly BACCallback mCallback = new BACCallback();
        /// <summary>
        /// An AutoResetEvent clears itself after each successful WaitOne, so every Run waits for a
        /// new finished signal rather than one left over from an earlier request.
        /// </summary>
        private readonly AutoResetEvent mFinished = new AutoResetEvent(false);
        /// <summary>
        /// Download signals collect here in arrival order; Run returns only the newest one.
        /// </summary>
        private readonly List<BACCallback.BACDownloadIsReadySignal> mDownloads = new List<BACCallback.BACDownloadIsReadySignal>();
        /// <summary>
        /// Assigned by Create or directly by a test; a test that destroys the manager itself must
        /// set this back to null so Dispose does not destroy it a second time.
        /// </summary>
        private TortaVan mMgr;

        public EngineTests()
        {
            // The signal is answered with Done before the waiting test is released, so the engine
            // is never left waiting on a finished command.
            mCallback.BacEngineSignalCommandFinished += s => { s.Done(); mFinished.Set(); };
            mCallback.DownloadIsReady += s => { mDownloads.Add(s); s.Done(); };
        }

        public void Dispose()
        {
            // The null check skips tests that never created a manager or already destroyed it.
            mMgr?.Destroy();
            mData.Dispose();
        }

        private TortaVan Create()
        {
            // The manager is kept in mMgr so Dispose cleans it up; the French language here is why
            // later tests expect "fr" and the text "Maillage".
            return mMgr = TortaVan.Create(mCallback, "DataExch", "2.0", EldeVex.kFr);
        }

        /// <summary>Runs a request and waits for the engine to report it finished.</summary>
        private BACCallback.BACDownloadIsReadySignal Run(Action inRequest)
        {
            inRequest();
            // Waits at most 10 seconds; a timeout fails the test with the message instead of
            // hanging.
            Assert.True(mFinished.WaitOne(10000), "the engine did not finish");
            // LastOrDefault gives null when the request produced no download in this test.
            return mDownloads.LastOrDefault();
        }

        private SMBimObjectV4 Stored(int inId)
        {
            // For example, Stored(1) opens catalogue/1/bundle.xml, deserialises it as an
            // SMBundleV4 and returns only its BimObject; the stream is closed once deserialisation
            // returns.
            using (var stream = File.OpenRead(Path.Combine(mData.Folder, "catalogue", inId.ToString(), "bundle.xml")))
                return ((SMBundleV4)new XmlSerializer(typeof(SMBundleV4)).Deserialize(stream)).BimObject;
        }

        [Fact]
        public void StartRaisesEngineIsReadyOnTheEngineThreadWithTheUsersRights()
        {
            var ready = new ManualResetEvent(false);
            int thread = 0;
            // boost starts true and upload false, so the asserts below pass only if the handler
            // really overwrote both values.
            bool upload = false, boost = true;
            mCallback.BacEngineIsReady += s =>
            {
                thread = Thread.CurrentThread.ManagedThreadId;
                upload = s.IsCommandEnabled("upload");
                boost = s.IsCommandEnabled("isboost");
                s.Done();
                ready.Set();
            };
            // Create returns the same object the static Instance property exposes.
            Assert.Same(Create(), TortaVan.Instance);
            mMgr.Start();

            Assert.True(ready.WaitOne(10000));
            // The handler ran on a thread other than the test's own thread.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, thread);
            Assert.True(upload);
            Assert.False(boost);
            // After Destroy, Instance is null again; mMgr is cleared so Dispose does not destroy
            // it twice.
            mMgr.Destroy();
            Assert.Null(TortaVan.Instance);
            mMgr = null;
        }

        [Fact]
        public void ASignalNobodySubscribesIsAnsweredAtOnce()
        {
            mData.Seed(1, "Chair", "c1", true, "0.45");
            // A separate callback with no DownloadIsReady handler; mMgr is still assigned so
            // Dispose destroys this manager.
            var callback = new BACCallback();
            callback.BacEngineSignalCommandFinished += s => { s.Done(); mFinished.Set(); };
            mMgr = TortaVan.Create(callback, "DataExch", "2.0", EldeVex.kEn);

            // Without the wrapper's own Done the engine would wait on DownloadIsReady forever.
            Run(mMgr.Download);
        }

        [Fact]
        public void CreateWithoutTheEngineFileThrows()
        {
            // The library is copied into the data folder and loaded from there, so it sits in a
            // folder that holds only that copy.
            Directory.CreateDirectory(mData.Folder);
            string copy = Path.Combine(mData.Folder, "VelbeRex.dll");
            File.Copy(typeof(TortaVan).Assembly.Location, copy);
            Assembly library = Assembly.LoadFile(copy);
            // Types are fetched by name from the loaded copy, because they are distinct from the
            // test assembly's own types of the same name.
            object callback = Activator.CreateInstance(library.GetType("VelbeRex.BACCallback"));
            object language = Enum.ToObject(library.GetType("VelbeRex.EldeVex"), 0);

            // Reflection wraps whatever Create throws in a TargetInvocationException, so the real
            // error is checked on InnerException.
            var ex = Assert.Throws<TargetInvocationException>(() => library.GetType("VelbeRex.TortaVan").GetMethod("Create").Invoke(null, new[] { callback, "DataExch", "2.0", language }));
            Assert.IsType<FileNotFoundException>(ex.InnerException);
        }

        [Fact]
        public void DownloadHandsOverEveryCatalogueObject()
        {
            // Chair is seeded with two widths and Table with one; the asserts below expect two
            // Chair variants, "Chair 0.45" and "Chair 0.50", and revision "1" for both objects.
            mData.Seed(1, "Chair", "c1", true, "0.45", "0.50");
            mData.Seed(2, "Table", "c2", true, "1.20");
            Create();

            BACCallback.BACDownloadIsReadySignal signal = Run(mMgr.Download);

            Assert.Equal(BACCallback.DownloadType.kSmartDownload, signal.Type);
            BACObjectCreation[] objects = signal.Objects.ToArray();
            Assert.Equal(new[] { "Chair", "Table" }, objects.Select(o => o.Name));
            Assert.Equal(new[] { "1", "1" }, objects.Select(o => o.BACRevision));
            Assert.Equal(new[] { "Chair 0.45", "Chair 0.50" }, objects[0].Variants.Select(v => v.Name));
            Assert.Equal("0.50", objects[0].Variants[1].Properties.Single(p => p.Name == "Width").Value);
            // The model file the download points to holds "model Chair".
            Assert.Equal("model Chair", File.ReadAllText(objects[0].ModelPath));
        }

        [Fact]
        public void UploadStoresTheDocumentsObjectsAndSendsTheirIdsBack()
        {
            Create();
            // The document lists both c1 and c2, but the upload below asks only for c2, so only c2
            // is expected to be stored and sent back.
            mCallback.GetDocumentObjects += s =>
            {
                BACObjectListNode node = s.Document.RootNode.Childs.Add();
                foreach (string id in new[] { "c1", "c2" })
                {
                    BACObjectInfo info = node.Objects.Add();
                    info.CAOId = id;
                    info.Name = "Lamp " + id;
                }
                s.Done();
            };
            mCallback.GetObjectPropertiesAndVariants += s =>
            {
                // Single makes the test fail if the engine asks for more than one object's
                // properties in this call.
                BACObjectInfo info = s.Objects.Single();
                info.CustomData.AddCustomData("Layer", "Lights");
                info.UboDefinition.XmlString = "<Ubo/>";
                BACObjectProperty property = info.Variants.Add().Properties.Add();
                property.Name = "Power";
                property.InternalValue = "60";
                property.DataType = BACObjectProperty.EDataType.kDTNumerical;
                s.Done();
            };
            mCallback.GetObjectModel += s =>
            {
                BACObjectInfo info = s.Objects.Single();
                // The model is written into the folder the engine supplies, and the engine then
                // copies it into the catalogue.
                info.ModelPath = Path.Combine(s.OutputFolderPath, "lamp.dwg");
                File.WriteAllText(info.ModelPath, "lamp");
                s.Done();
            };

            BACCallback.BACDownloadIsReadySignal signal = Run(() => mMgr.Upload("doc", new[] { "c2" }));

            Assert.Equal(BACCallback.DownloadType.kObjectIdsUpdate, signal.Type);
            BACObjectCreation sent = signal.Objects.Single();
            // c2 becomes catalogue object 1 at revision 1, the first id in an empty catalogue.
            Assert.Equal(new[] { "c2", "1", "1" }, new[] { sent.CaoID, sent.BACId, sent.BACRevision });
            SMBimObjectV4 stored = Stored(1);
            Assert.Equal("Lamp c2", stored.Definitions[0].Name);
            Assert.Equal("Lights", stored.CaoParameters.Single(p => p.Name == "Layer").Value);
            Assert.Equal("<Ubo/>", stored.UboDefinition.Data);
            SMVariantValueData power = stored.Variants.Single().VariantValues.Single().PropertiesData;
            Assert.Equal(new[] { "Power", "60" }, new[] { power.Name, power.Value });
            // A kDTNumerical property is stored with data type code 1.
            Assert.Equal(1, power.DataTypeCode);
            // The stored file name comes from the bundle's Files entry and sits under catalogue/1.
            Assert.Equal("lamp", File.ReadAllText(Path.Combine(mData.Folder, "catalogue", "1", stored.Files.Single().Name)));
        }

        [Fact]
        public void UpstreamStoresANewRevisionUnderTheObjectsId()
        {
            mData.Seed(1, "Chair", "c1", true, "0.45");
            Create();
            // Throwing here proves that Upstream never asks for the document's objects.
            mCallback.GetDocumentObjects += s => throw new InvalidOperationException("not asked on upstream");
            mCallback.GetObjectPropertiesAndVariants += s =>
            {
                s.Objects.Single().Variants.Add().Name = "Chair 0.45";
                s.Done();
            };

            BACCallback.BACDownloadIsReadySignal signal = Run(() => mMgr.Upstream("doc", new[] { "c1" }));

            // Upstream of c1 keeps its id 1 and raises the revision from 1 to 2.
            Assert.Equal(new[] { "1", "2" }, new[] { signal.Objects.Single().BACId, signal.Objects.Single().BACRevision });
            Assert.Equal("2", Stored(1).Revision);
            // The new revision's variant keeps id 1.
            Assert.Equal(1, Stored(1).Variants.Single().Id);
        }

        [Fact]
        public void UpdateSendsTheCataloguesCurrentDataOfTheObjects()
        {
            mData.Seed(1, "Chair", "c1", true, "0.45");
            mData.Seed(2, "Table", "c2", true, "1.20");
            Create();

            BACCallback.BACDownloadIsReadySignal signal = Run(() => mMgr.Update("doc", new[] { "c2" }));

            Assert.Equal(BACCallback.DownloadType.kObjectUpdate, signal.Type);
            // c2 was seeded as object 2, so the signal carries BACId "2" and the name Table.
            Assert.Equal(new[] { "c2", "2", "Table" }, new[] { signal.Objects.Single().CaoID, signal.Objects.Single().BACId, signal.Objects.Single().Name });
        }

        [Fact]
        public void DataDownloadSendsTheCataloguePropertiesOfTheObjects()
        {
            mData.Seed(1, "Chair", "c1", true, "0.45");
            Create();

            // The unknown cao id matches no catalogue object and yields no entry, so only c1 comes
            // back.
            BACCallback.BACDownloadIsReadySignal signal = Run(() => mMgr.DataDownload("doc", new[] { "c1", "unknown" }, false));

            Assert.Equal(BACCallback.DownloadType.kDataDownload, signal.Type);
            BACObjectCreation data = signal.Objects.Single();
            Assert.Equal("c1", data.CaoID);
            Assert.Equal("0.45", data.Variants.Single().Properties.Single().Value);
        }

        [Fact]
        public void DisplayOpensTheEnginesWindowAndShowObjectIsLogged()
        {
            Create();
            // The engine's window is not reported as running until Display has been called.
            Assert.False(mMgr.IsExternalApplicationRunning());
            mMgr.Display();
            mMgr.DisplaySettings();
            mMgr.ShowObject("7", "3");

            Assert.True(mMgr.IsExternalApplicationRunning());
            Assert.Contains("Show object", File.ReadAllText(mMgr.DeveloperTools.CurrentLogPath));
        }

        [Fact]
        public void DeveloperToolsLogWhatLogWindowListsAndClearEmptiesIt()
        {
            Create();
            BACDeveloperTools tools = mMgr.DeveloperTools;
            // Clearing first leaves only this test's entries in the log, which the tree checks
            // below depend on.
            tools.ClearCurrentLog();
            tools.LogPrecision = BACDeveloperTools.eLogPrecision.kPrecise;
            tools.AddLogMessage("outside");
            tools.StartGlobalCommand("Download");
            tools.AddLogWarning("inside");
            tools.AddLogEntry(BACDeveloperTools.eLogEntry.kError, "failed");
            tools.StopGlobalCommand();
            Assert.Equal(BACDeveloperTools.eLogPrecision.kPrecise, tools.LogPrecision);
            Assert.StartsWith(mData.Folder, tools.CurrentLogPath);

            using (var window = new LogWindow(mMgr))
            {
                window.Show();
                TreeView tree = (TreeView)window.Controls.Find("treeView_logs", true).Single();
                // Entries made outside a global command fall under "Defaults", and those made
                // inside it fall under a node named after the command.
                Assert.Equal(new[] { "Defaults", "Download" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // Under "Download" the warning is the first child and the error the second.
                Assert.EndsWith("Error : failed", tree.Nodes[1].Nodes[1].Text);

                ((Button)window.Controls.Find("button_clear_log", true).Single()).PerformClick();
            }
            var log = new XmlDocument();
            log.Load(tools.CurrentLogPath);
            // After the clear button is clicked, the log file's root element has no children.
            Assert.Empty(log.DocumentElement.ChildNodes);
        }

        [Fact]
        public void ReadBundleCAOReadsABundleFileAsADownload()
        {
            mData.Seed(4, "Desk", "c4", true, "1.60");
            Create();

            // ReadBundleCAO returns the signal directly instead of going through DownloadIsReady,
            // so no Run wait is needed.
            BACCallback.BACDownloadIsReadySignal signal = mMgr.DeveloperTools.ReadBundleCAO(Path.Combine(mData.Folder, "catalogue", "4", "bundle.xml"));

            Assert.Equal(BACCallback.DownloadType.kOpenFile, signal.Type);
            Assert.Equal(new[] { "4", "Desk" }, new[] { signal.Objects.Single().BACId, signal.Objects.Single().Name });
        }

        [Fact]
        public void LocalizeGivesTheEnginesTextInTheHostsLanguage()
        {
            Create();

            Assert.Equal("Maillage", BACLocalization.Localize("Mesh"));
            // An id with no translation comes back unchanged.
            Assert.Equal("NoSuchId", BACLocalization.Localize("NoSuchId"));
        }

        [Fact]
        public void CaoConfigurationHoldsTheHostAndCreationToolsMakeProperties()
        {
            Create();
            BACCaoConfig config = mMgr.CaoConfiguration;
            config.NeedIdlingCAO = true;
            BACObjectProperty made = mMgr.CreationTools.CreateBACObjectProperty();
            made.Name = "Colour";
            made.EditType = BACObjectProperty.EEditType.kETSingleSelection;
            BACObjectProperty copy = mMgr.CreationTools.CreateBACObjectProperty();
            // CopyTo carries both the name and the edit type into the second property.
            made.CopyTo(copy);

            Assert.Equal(new[] { "DataExch", "2.0", "fr" }, new[] { config.CaoName, config.CaoVersion, config.CaoLanguage });
            // Reading CaoConfiguration again shows that the flag set above stays on the manager.
            Assert.True(mMgr.CaoConfiguration.NeedIdlingCAO);
            Assert.Equal("Colour", copy.Name);
            Assert.Equal(BACObjectProperty.EEditType.kETSingleSelection, copy.EditType);
        }

        /// <summary>An engine request offering model files for synchronisation.</summary>
        public class SynchroRequest
        {
            /// <summary>
            /// Model paths offered by the request; Marked records each index the wrapper flags
            /// together with its path.
            /// </summary>
            public string[] Paths;
            public Dictionary<uint, string> Marked = new Dictionary<uint, string>();
            public uint GetObjectsNbr() { return (uint)Paths.Length; }
            public string GetPath(uint inIndex) { return Paths[inIndex]; }
            public void SetObjectToSynchro(uint inIndex, string inPath) { Marked[inIndex] = inPath; }
            public bool Answered;
            /// <summary>
            /// Done only records that the request was answered; the error text is ignored.
            /// </summary>
            public void Done(string inError) { Answered = true; }
        }

        [Fact]
        public void ModelsToSynchroniseGoBackUnderTheirOwnIndex()
        {
            // The handler only answers; the marking of paths below is done without any work in the
            // handler.
            mCallback.GetModelToSynchronised += s => s.Done();
            Create();
            var request = new SynchroRequest { Paths = new[] { "a.dwg", "", "c.dwg" } };

            BACCallback.GetModelToSynchronised_wrapper(request, "GetModelToSynchronised");

            // The empty path at index 1 is skipped, and the others keep their own indices 0 and 2
            // instead of being renumbered.
            Assert.Equal(new Dictionary<uint, string> { { 0, "a.dwg" }, { 2, "c.dwg" } }, request.Marked);
        }

        [Fact]
        public void ASynchroniseRequestWithNoHostHandlerIsAnsweredAtOnce()
        {
            Create();
            var request = new SynchroRequest { Paths = new[] { "a.dwg" } };

            // With no GetModelToSynchronised handler subscribed, the request must still be
            // answered so the engine does not wait.
            BACCallback.GetModelToSynchronised_wrapper(request, "GetModelToSynchronised");

            Assert.True(request.Answered);
        }

        [Fact]
        public void MappingDataReadFromACommonBundleCanBeReplaced()
        {
            SMVariantV4 variant = new SMVariantV4 { Id = 1, Name = "REF 1" };
            variant.VariantValues.Add(new SMVariantValueV4 { PropertiesData = new SMVariantValueData { Name = "Width", SMPlatformSpecificCAOData = new SMPlatformSpecificCAOData { CAD_MappingType = "Family" } } });
            SMBimObjectV4 bimObject = new SMBimObjectV4();
            bimObject.Variants.Add(variant);
            // The bundle is built in memory; the variant's CAD_MappingType of "Family" surfaces as
            // the first property's platform-specific custom data.
            BACCustomData mapping = new BACObjectCreation(bimObject, true).Variants[0].Properties[0].PlatformSpecificCAOData;

            // ReplaceCustomData overwrites the existing "Family" value, so FindCustomData then
            // returns "System".
            mapping.ReplaceCustomData("CAD_MappingType", "System");

            Assert.Equal("System", mapping.FindCustomData("CAD_MappingType"));
        }
    }
}
