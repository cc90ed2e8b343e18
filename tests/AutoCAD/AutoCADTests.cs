using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using VelbeRex.Core.Domain.SmartDownload;
using Xunit;

namespace VelbeRex.Tests
{
    /// <summary>
    /// The AutoCAD plug-in's jobs that run without WPF, with the plug-in loaded into the AutoCAD
    /// stand-in as AutoCAD loads it and the engine stand-in answering.
    /// </summary>
    [Collection("Engine")]
    public class AutoCADTests : IDisposable
    {
        private readonly string mData = Path.Combine(Path.GetTempPath(), "velberex-autocad-" + Guid.NewGuid().ToString("N"));
        private global::AutoCAD.AutoCAD mPlugIn;

        public AutoCADTests()
        {
            Environment.SetEnvironmentVariable("VELBEREX_ENGINE_DATA", mData);
        }

        public void Dispose()
        {
            StandInHost.Quit();
            try { Directory.Delete(mData, true); } catch (IOException) { }
        }

        /// <summary>AutoCAD's start: load the plug-in, open a drawing, wait for the engine.</summary>
        private Document Start()
        {
            mPlugIn = (global::AutoCAD.AutoCAD)StandInHost.LoadExtension(typeof(global::AutoCAD.AutoCAD).Assembly.Location);
            Document document = Application.DocumentManager.Add("acad.dwt");
            Assert.True(Wait(() => Ready));
            return document;
        }

        private bool Ready => mPlugIn.mBACEngine.mCB.IsBacEngineReady();

        private static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        private Queue<global::AutoCAD.Task> Queue =>
            (Queue<global::AutoCAD.Task>)typeof(global::AutoCAD.TaskProcessor).GetField("mTaskQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mPlugIn.TaskProcessor);

        /// <summary>The engine's log; read again while the engine thread is writing it.</summary>
        private string[] Logged()
        {
            string log = Path.Combine(mData, "log.xml");
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return File.Exists(log) ? XDocument.Load(log).Descendants("Message").Select(m => (string)m.Attribute("Value")).ToArray() : new string[0];
                }
                catch (Exception ex) when ((ex is IOException || ex is XmlException) && attempt < 40)
                {
                    Thread.Sleep(25);
                }
            }
        }

        /// <summary>A catalogue object as the platform stores it; with a model file or not.</summary>
        private void Seed(int inId, string inName, bool inWithModel)
        {
            var bundle = new SMBundleV4(BundleType.Download) { BimObject = new SMBimObjectV4 { Id = inId, Revision = "1" } };
            bundle.BimObject.Definitions.Add(new SMDefinition { Name = inName });
            string folder = Path.Combine(mData, "catalogue", inId.ToString());
            Directory.CreateDirectory(folder);
            if (inWithModel)
            {
                bundle.BimObject.Files.Add(new SMModel { Id = "1", Name = inName + ".dwg", ModelType = "3D" });
                File.WriteAllText(Path.Combine(folder, inName + ".dwg"), "model " + inName);
            }
            using (var stream = File.Create(Path.Combine(folder, "bundle.xml")))
                new XmlSerializer(typeof(SMBundleV4)).Serialize(stream, bundle);
        }

        private class RecordingTask : global::AutoCAD.Task
        {
            public readonly List<Document> Ran = new List<Document>();
            private readonly string mId;
            public RecordingTask(string inId) { mId = inId; }
            public override void Execute(Document inDoc) { Ran.Add(inDoc); }
            public override string Id() { return mId; }
        }

        [Fact]
        public void StartRunsTheEngineSendsTheVersionAndRunsQueuedTasksOnIdle()
        {
            Document document = Start();

            Assert.True(Wait(() => Logged().Contains("Command sendversionnumber")));
            Assert.True(mPlugIn.mBACEngine.mMgr.CaoConfiguration.PseudoSyncMode);
            Assert.True(mPlugIn.mBACEngine.mMgr.CaoConfiguration.NeedIdlingCAO);
            // No ribbon exists here, so no button waits to be enabled.
            Assert.Null(mPlugIn.mVelberexRibbonBuilder.mXMLTools);

            var task = new RecordingTask("t");
            mPlugIn.TaskProcessor.AddTask(task);
            StandInHost.RaiseIdle();
            Assert.Equal(new[] { document }, task.Ran);

            StandInHost.Quit();
            Assert.Equal("Engine closed", Logged().Last());
        }

        [Fact]
        public void TheProcessorDropsAWaitingDuplicateAndRunsOneTaskPerCall()
        {
            var processor = new global::AutoCAD.TaskProcessor();
            var first = new RecordingTask("a");
            var duplicate = new RecordingTask("a");
            var other = new RecordingTask("b");
            processor.AddTask(first);
            processor.AddTask(duplicate);
            processor.AddTask(other);

            processor.Process(null);
            Assert.Single(first.Ran);
            Assert.Empty(other.Ran);
            processor.Process(null);
            processor.Process(null);
            Assert.Empty(duplicate.Ran);
            Assert.Single(other.Ran);
        }

        [Theory]
        [InlineData("BACDownloadObjects", BACCallback.DownloadType.kSmartDownload, new[] { "1", "2" })]
        [InlineData("BACDownloadFiles", BACCallback.DownloadType.kQuickDownload, new[] { "1" })]
        public void ADownloadQueuesTheEnginesAnswerAsAnInsertTask(string inCommand, BACCallback.DownloadType inType, string[] inIds)
        {
            Seed(1, "Chair", true);
            Seed(2, "Table", false);
            Start();

            Assert.True(StandInHost.RunCommand(inCommand));

            Assert.False(Ready);
            Assert.True(Wait(() => Queue.Count > 0));
            var task = Assert.IsType<global::AutoCAD.InsertFileTask>(Queue.Single());
            var signal = (BACCallback.BACDownloadIsReadySignal)typeof(global::AutoCAD.InsertFileTask).GetField("mSignal", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(task);
            Assert.Equal(inType, signal.Type);
            Assert.Equal(inIds, signal.Objects.Select(o => o.BACId));
        }

        [Fact]
        public void CommandFinishedMakesTheEngineReadyAgain()
        {
            Start();

            // An empty catalogue has nothing to hand over, so the engine only reports the end.
            StandInHost.RunCommand("BACDownloadObjects");

            Assert.True(Wait(() => Ready));
            Assert.Contains("Command download_sync", Logged());
            Assert.Empty(Queue);
        }

        [Theory]
        [InlineData("BACSettings", "Display the settings")]
        [InlineData("BACShowDrasanix", "Display the catalogue panel")]
        public void ADisplayCommandReachesTheEngineAndLeavesItReady(string inCommand, string inLogged)
        {
            Start();

            StandInHost.RunCommand(inCommand);

            Assert.Contains(inLogged, Logged());
            Assert.True(Ready);
        }

        [Fact]
        public void CommandsDoNothingUntilTheEngineIsReady()
        {
            Start();
            mPlugIn.mBACEngine.mCB.SetBacEngineReady(false);

            StandInHost.RunCommand("BACSettings");
            StandInHost.RunCommand("BACDownloadObjects");

            Assert.DoesNotContain("Display the settings", Logged());
            Assert.DoesNotContain("Command download_sync", Logged());
        }

        [Fact]
        public void ARibbonClickRunsTheButtonsCommand()
        {
            Start();

            new global::AutoCAD.Handlers.CommandHandler().Execute(new RibbonButton { CommandParameter = "BACSettings " });

            Assert.Contains("Display the settings", Logged());
        }
    }
}
