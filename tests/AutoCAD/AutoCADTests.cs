using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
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
        private readonly EngineData mData = new EngineData();
        /// <summary>
        /// Null until Start or a test loads the plug-in, so Ready and Queue can only be used after
        /// that.
        /// </summary>
        private global::AutoCAD.AutoCAD mPlugIn;

        public AutoCADTests()
        {
        }

        /// <summary>
        /// xUnit calls this after each test, so the host is quit even when an assertion has failed.
        /// </summary>
        public void Dispose()
        {
            StandInHost.Quit();
            mData.Dispose();
        }

        /// <summary>AutoCAD's start: load the plug-in, open a drawing, wait for the engine.</summary>
        private Document Start()
        {
            // Loaded from the plug-in assembly's file path, as AutoCAD loads an extension DLL.
            mPlugIn = (global::AutoCAD.AutoCAD)StandInHost.LoadExtension(typeof(global::AutoCAD.AutoCAD).Assembly.Location);
            Document document = Application.DocumentManager.Add("acad.dwt");
            Assert.True(Wait(() => Ready));
            return document;
        }

        private bool Ready => mPlugIn.mBACEngine.mCB.IsBacEngineReady();

        /// <summary>
        /// Polls up to 200 times at 50 ms, about 10 seconds, then checks once more, so a condition
        /// that turns true during the last sleep still passes.
        /// </summary>
        private static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        /// <summary>
        /// GetField returns null if mTaskQueue is renamed, and GetValue then throws, so this must
        /// follow the field name in TaskProcessor.
        /// </summary>
        private Queue<global::AutoCAD.Task> Queue =>
            (Queue<global::AutoCAD.Task>)typeof(global::AutoCAD.TaskProcessor).GetField("mTaskQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mPlugIn.TaskProcessor);

        /// <summary>The values of the engine's log entries.</summary>
        private string[] Logged()
        {
            return mData.Messages().Select(m => m.GetAttribute("Value")).ToArray();
        }

        private class RecordingTask : global::AutoCAD.Task
        {
            public readonly List<Document> Ran = new List<Document>();
            private readonly string mId;
            public RecordingTask(string inId) { mId = inId; }
            public override void Execute(Document inDoc) { Ran.Add(inDoc); }
            /// <summary>
            /// TaskProcessor compares tasks by this Id: two tasks with Id "a" count as duplicates
            /// in the processor test.
            /// </summary>
            public override string Id() { return mId; }
        }

        [Fact]
        public void StartRunsTheEngineSendsTheVersionAndRunsQueuedTasksOnIdle()
        {
            Document document = Start();

            // Polled because the version command reaches the log only after the engine has
            // started.
            Assert.True(Wait(() => Logged().Contains("Command sendversionnumber")));
            Assert.True(mPlugIn.mBACEngine.mMgr.CaoConfiguration.PseudoSyncMode);
            Assert.True(mPlugIn.mBACEngine.mMgr.CaoConfiguration.NeedIdlingCAO);
            // No ribbon exists here, so no button waits to be enabled.
            Assert.Null(mPlugIn.mVelberexRibbonBuilder.mXMLTools);

            var task = new RecordingTask("t");
            mPlugIn.TaskProcessor.AddTask(task);
            // The idle event runs the queued task against the active drawing, here the one Start
            // opened.
            StandInHost.RaiseIdle();
            Assert.Equal(new[] { document }, task.Ran);

            StandInHost.Quit();
            // Quitting inside the test lets the closing entry be checked while mData still exists.
            Assert.Equal("Engine closed", Logged().Last());
        }

        [Fact]
        public void AnUploadWithNoDrawingOpenIsAnsweredAtOnce()
        {
            // Drawings of earlier tests stay open in the stand-in; none is active here.
            Application.DocumentManager.MdiActiveDocument = null;
            // Loaded without Start, so no drawing is added and none is active.
            mPlugIn = (global::AutoCAD.AutoCAD)StandInHost.LoadExtension(typeof(global::AutoCAD.AutoCAD).Assembly.Location);
            Assert.True(Wait(() => Ready));

            mPlugIn.mBACEngine.mMgr.Upload("", new string[0]);

            Assert.True(Wait(() => Logged().Contains("Upload: no object to publish")));
        }

        [Fact]
        public void TheProcessorDropsAWaitingDuplicateAndRunsOneTaskPerCall()
        {
            // A processor built on its own, with no plug-in, and Process is given no document.
            var processor = new global::AutoCAD.TaskProcessor();
            var first = new RecordingTask("a");
            var duplicate = new RecordingTask("a");
            var other = new RecordingTask("b");
            processor.AddTask(first);
            processor.AddTask(duplicate);
            processor.AddTask(other);

            // After one call only the first "a" has run; the two further calls leave the duplicate
            // never run and "b" run exactly once.
            processor.Process(null);
            Assert.Single(first.Ran);
            Assert.Empty(other.Ran);
            processor.Process(null);
            processor.Process(null);
            Assert.Empty(duplicate.Ran);
            Assert.Single(other.Ran);
        }

        /// <summary>
        /// Both objects are seeded; BACDownloadObjects expects ids 1 and 2, BACDownloadFiles only
        /// id 1.
        /// </summary>
        [Theory]
        [InlineData("BACDownloadObjects", BACCallback.DownloadType.kSmartDownload, new[] { "1", "2" })]
        [InlineData("BACDownloadFiles", BACCallback.DownloadType.kQuickDownload, new[] { "1" })]
        public void ADownloadQueuesTheEnginesAnswerAsAnInsertTask(string inCommand, BACCallback.DownloadType inType, string[] inIds)
        {
            mData.Seed(1, "Chair", null, true);
            mData.Seed(2, "Table", null, false);
            Start();

            Assert.True(StandInHost.RunCommand(inCommand));

            // Right after the command the engine is busy, and it stays not ready while its answer
            // waits in the queue.
            Assert.False(Ready);
            Assert.True(Wait(() => Queue.Count > 0));
            var task = Assert.IsType<global::AutoCAD.InsertFileTask>(Queue.Single());
            // mSignal is read by reflection, so renaming that field in InsertFileTask breaks this
            // line.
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

            // Nothing is seeded, so the only answer is the command-finished signal, which sets the
            // ready flag again.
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
            // Forces the flag the commands check, without stopping the engine.
            mPlugIn.mBACEngine.mCB.SetBacEngineReady(false);

            StandInHost.RunCommand("BACSettings");
            StandInHost.RunCommand("BACDownloadObjects");

            // Neither command reached the engine, so neither log value appears.
            Assert.DoesNotContain("Display the settings", Logged());
            Assert.DoesNotContain("Command download_sync", Logged());
        }

        [Fact]
        public void ARibbonClickRunsTheButtonsCommand()
        {
            Start();

            // The handler is built directly with a ribbon button, and the trailing space ends the
            // command as in an AutoCAD command macro.
            new global::AutoCAD.Handlers.CommandHandler().Execute(new RibbonButton { CommandParameter = "BACSettings " });

            Assert.Contains("Display the settings", Logged());
        }
    }
}
