using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.PlugIns;
using Rhino.Runtime;
using Xunit;

namespace VelbeRex.Tests
{
    /// <summary>
    /// The Rhino plug-in 003 loaded by the Rhino stand-in, talking to the engine stand-in. Commands
    /// that read the selection (RhinoTools.GetSelectedObjects) and the queued tasks name the WPF
    /// MessageBox and can't run under Mono; they are checked by reading.
    /// </summary>
    [Collection("Engine")]
    public class RhinoPlugInTests : IDisposable
    {
        readonly EngineData mData = new EngineData();
        readonly int mLanguage = AppearanceSettings.LanguageIdentifier;

        public RhinoPlugInTests()
        {
        }

        public void Dispose()
        {
            StandInHost.Exit();
            AppearanceSettings.LanguageIdentifier = mLanguage;
            mData.Dispose();
        }

        static BririTo.BririTo PlugIn { get { return BririTo.BririTo.Instance; } }

        /// <summary>Rhino starts: loads the plug-in, opens a document, idles until the engine is ready.</summary>
        static void StartRhino()
        {
            Assert.Equal(LoadReturnCode.Success, StandInHost.LoadPlugIn(typeof(BririTo.BririTo).Assembly.Location, out string error));
            StandInHost.OpenDocument("House.3dm");
            Assert.True(WaitFor(() => PlugIn.mCB.IsBacEngineReady()));
        }

        static bool WaitFor(Func<bool> condition, bool idle = true)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                if (idle)
                    StandInHost.RaiseIdle();
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>The engine's log, one "Type: Value Name=Value ..." line per entry.</summary>
        List<string> Log()
        {
            var lines = new List<string>();
            foreach (XmlElement message in mData.Messages())
            {
                string line = message.GetAttribute("Type") + ": " + message.GetAttribute("Value");
                foreach (XmlElement parameter in message.GetElementsByTagName("Parameter"))
                    line += " " + parameter.GetAttribute("Name") + "=" + parameter.GetAttribute("Value");
                lines.Add(line);
            }
            return lines;
        }

        [Theory]
        [InlineData(1036, "1")] // French Rhino: kFr
        [InlineData(1041, "0")] // a language the engine lacks: kEn
        public void Load_StartsTheEngineAsRhinocerosInRhinosLanguage(int rhinoLanguage, string engineLanguage)
        {
            AppearanceSettings.LanguageIdentifier = rhinoLanguage;
            StartRhino();

            Assert.Contains("Message: Engine created CAO=Rhinoceros Version=" + RhinoApp.ExeVersion + " Language=" + engineLanguage, Log());
            Assert.True(PlugIn.mMgr.CaoConfiguration.PseudoSyncMode);
            Assert.True(PlugIn.mMgr.CaoConfiguration.NeedIdlingCAO);
        }

        [Fact]
        public void EngineReady_SendsThePlugInVersion()
        {
            StartRhino();

            Assert.True(WaitFor(() => Log().Contains("Message: Command sendversionnumber Document= Parameters=1.0.3")));
        }

        [Theory]
        [InlineData("BACShowDrasanix", "Message: Display the catalogue panel")]
        [InlineData("BACSettings", "Message: Display the settings")]
        [InlineData("BACDownload", "Warning: Download: the catalogue has no object to pick")]
        public void Command_ReachesTheEngine(string command, string engineEntry)
        {
            StartRhino();

            Assert.True(RhinoApp.RunScript("_" + command, false));
            Assert.True(WaitFor(() => Log().Contains(engineEntry)));
        }

        [Fact]
        public void CommandFinished_ArmsTheCommandsAgain()
        {
            StartRhino();

            // The settings window ends with the command-finished signal, as a download does.
            RhinoApp.RunScript("BACSettings", false);
            Assert.True(WaitFor(() => PlugIn.mCB.IsBacEngineReady()));
            RhinoApp.RunScript("BACShowDrasanix", false);
            RhinoApp.RunScript("BACDownload", false);

            Assert.True(WaitFor(() => Log().Contains("Warning: Download: the catalogue has no object to pick")));
            Assert.Contains("Message: Display the settings", Log());
            Assert.Contains("Message: Display the catalogue panel", Log());
        }

        [Fact]
        public void UploadRequest_IsQueuedAsTaskOnTheDocument()
        {
            StartRhino();
            uint doc = RhinoDoc.ActiveDoc.RuntimeSerialNumber;
            // Read first: the plug-in makes its processor on first use, and the engine's thread
            // must not make a second one at the same moment.
            var queue = (System.Collections.ICollection)typeof(BririTo.TaskProcessor)
                .GetField("mTaskQueue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(PlugIn.TaskProcessor);

            // The call BACUpload makes (the command reads the selection in a method naming WPF).
            PlugIn.mMgr.Upload(doc.ToString(), new string[0]);

            // Not idling: the queued task would run, and its body names WPF.
            Assert.True(WaitFor(() => queue.Count == 1, idle: false));
            Assert.Equal("GetDocumentObjectsTask-" + doc, queue.Cast<BririTo.Task>().Single().Id());
        }

        [Fact]
        public void UploadRequest_ForADocumentNotOpen_IsAnsweredAtOnce()
        {
            StartRhino();
            string closed = (RhinoDoc.ActiveDoc.RuntimeSerialNumber + 1).ToString();

            PlugIn.mMgr.Upload(closed, new string[0]);

            Assert.True(WaitFor(() => Log().Contains("Warning: Upload: no object to publish Document=" + closed), idle: false));
        }

        [Fact]
        public void RhinoClosing_ClosesTheEngine()
        {
            StartRhino();

            StandInHost.Exit();

            Assert.Contains("Message: Engine closed", Log());
        }
    }
}
