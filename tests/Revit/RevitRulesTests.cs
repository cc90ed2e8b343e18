/*
 * Exercises add-in classes that run without Revit. It covers TaskProcessor's queue, which runs one
 * task per Process call, drops a duplicate Id and answers failures through OnFailure. It also
 * checks the add-in's command-finished task, reached by reflection, which answers the engine once
 * with an empty string after a successful run, or once with text after a failure. Further tests
 * cover type catalog parsing and its spec and unit lookup, and the internal Config's language
 * mapping, also reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SharedTorveLor.Tools.Auxiliary;
using VelbeRex.Revit.Addin;
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using Xunit;

namespace VelbeRex.Tests
{
    /// <summary>
    /// Rules of the Revit add-in's classes that load without WPF and without Revit running: the
    /// Idling task queue, the type catalog and unit reading of the batch upload, and the language
    /// maps.
    /// </summary>
    public class RevitRulesTests
    {
        /// <summary>
        /// Every run and every failure answer goes into one shared list, so the order across tasks
        /// can be asserted; with throws set, the task logs its run before it fails.
        /// </summary>
        private class RecordingTask : VelbeRex.Revit.Addin.Task
        {
            private readonly string mId;
            private readonly List<string> mLog;
            private readonly bool mThrows;
            public RecordingTask(string id, List<string> log, bool throws = false) { mId = id; mLog = log; mThrows = throws; }
            public override void Execute(Autodesk.Revit.UI.UIApplication uiApp)
            {
                mLog.Add("run " + mId);
                if (mThrows) throw new InvalidOperationException("no document");
            }
            public override string Id() { return mId; }
            public override string Name() { return mId; }
            public override void OnFailure(string msg) { mLog.Add("answered " + mId + ":" + msg); }
        }

        [Fact]
        public void TaskProcessorRunsOneTaskPerIdleTickAndAnswersDroppedAndFailedTasks()
        {
            List<string> log = new List<string>();
            TaskProcessor processor = new TaskProcessor();
            // Two tasks share the Id a: one of them is answered at once with an empty message, and
            // only one run of a follows later.
            processor.AddTask(new RecordingTask("a", log));
            processor.AddTask(new RecordingTask("a", log));
            processor.AddTask(new RecordingTask("b", log, true));
            Assert.Equal(new[] { "answered a:" }, log);

            // Each Process call runs one queued task; a null UIApplication is fine here because
            // RecordingTask never touches it.
            processor.Process(null);
            Assert.Equal(new[] { "answered a:", "run a" }, log);
            processor.Process(null);
            // Task b throws, and its exception message reaches OnFailure as "no document", logged
            // right after its run.
            processor.Process(null);
            Assert.Equal(new[] { "answered a:", "run a", "run b", "answered b:no document" }, log);
        }

        /// <summary>The engine's side of a signal: the answers the add-in gives it.</summary>
        public class EngineAnswers
        {
            public readonly List<string> Given = new List<string>();
            public void Done(string inErrorString) { Given.Add(inErrorString); }
        }

        /// <summary>
        /// This subclass exists only to hand an EngineAnswers to the base signal's constructor.
        /// </summary>
        private class CommandFinishedSignal : BACCallback.BACEngineCommandFinishedSignal
        {
            public CommandFinishedSignal(EngineAnswers inAnswers) : base(inAnswers) { }
        }

        [Fact]
        public void CommandFinishedTaskAnswersTheEngineOnceItHasRunOrFailed()
        {
            // The task is a nested type, so reflection finds it by the name joined with +; it is
            // built from a signal and false.
            Type type = typeof(TaskProcessor).Assembly.GetType("VelbeRex.Revit.Addin.GlobalApplication+UpdateUITaskWorkarround");
            EngineAnswers ran = new EngineAnswers(), failed = new EngineAnswers();
            TaskProcessor processor = new TaskProcessor();
            processor.AddTask((VelbeRex.Revit.Addin.Task)Activator.CreateInstance(type, new CommandFinishedSignal(ran), false));
            // With a real UIApplication the task runs and answers once with an empty string; with
            // null it fails, and the extra Process call shows the failure is answered only once.
            processor.Process(new Autodesk.Revit.UI.UIApplication());
            processor.AddTask((VelbeRex.Revit.Addin.Task)Activator.CreateInstance(type, new CommandFinishedSignal(failed), false));
            processor.Process(null);
            processor.Process(null);

            Assert.Equal(new[] { "" }, ran.Given);
            Assert.Single(failed.Given);
            Assert.NotEqual("", failed.Given[0]);
        }

        [Fact]
        public void TypeCatalogGivesTypesValuesAndRevitUnits()
        {
            string file = Path.Combine(Path.GetTempPath(), "Door-" + Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                // The header's first cell is empty and its other cells read name##type##unit. The
                // quoted name contains doubled quotes, and the blank line is skipped, which leaves
                // 2 types.
                File.WriteAllText(file, ",Width##LENGTH##MILLIMETERS,Section##SECTION_MODULUS##FEET\n\"Door \"\"A\"\"\",900,2\n\nDoor B,1200,3\n");
                TypeCatalog catalog = Utils.TypeCatalogParser(file);

                Assert.Equal(2, catalog.nbOfTypes);
                Assert.Equal("1200", catalog.TypesTC["Door B"].TypeTCValues["Width"]);
                // The key keeps the outer quotes while each doubled inner quote becomes single.
                Assert.Equal("900", catalog.TypesTC["\"Door \"A\"\""].TypeTCValues["Width"]);
                // BUFManagerRevit asks the unit of each column as ##type##unit.
                ParameterTC width = catalog.ParametersTC["Width"], section = catalog.ParametersTC["Section"];
                // SECTION_MODULUS with FEET resolves to cubic feet, lowercase input resolves like
                // uppercase, and an unknown unit gives null.
                Assert.Equal("autodesk.unit.unit:millimeters-1.0.1", UnitManagerTC.GetForgeTypeIdForSpecAndUnit("##" + width.ParameterType + "##" + width.ParameterUnit).TypeId);
                Assert.Equal("autodesk.unit.unit:cubicFeet-1.0.1", UnitManagerTC.GetForgeTypeIdForSpecAndUnit("##" + section.ParameterType + "##" + section.ParameterUnit).TypeId);
                Assert.Equal("autodesk.unit.unit:millimeters-1.0.1", UnitManagerTC.GetForgeTypeIdForSpecAndUnit("##length##millimeters").TypeId);
                Assert.Null(UnitManagerTC.GetForgeTypeIdForSpecAndUnit("##LENGTH##FURLONGS"));

                // A row with more values than the header has columns makes the whole parse return
                // null.
                File.WriteAllText(file, ",Width##LENGTH##MILLIMETERS\nDoor A,900,2\n");
                Assert.Null(Utils.TypeCatalogParser(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ConfigMapsRevitLanguageToEngineLanguageAndFileCode()
        {
            // Config is internal to the add-in.
            Type configType = typeof(TaskProcessor).Assembly.GetType("VelbeRex.Revit.Addin.Config");
            // Passing true lets Activator use the non-public constructor.
            object config = Activator.CreateInstance(configType, true);
            Func<string, string> map = code =>
            {
                configType.GetField("mRevitLanguageCode").SetValue(config, code);
                return configType.GetProperty("CurrentLanguage").GetValue(config) + " " + configType.GetMethod("GetLanguageCode").Invoke(config, null);
            };
            // de maps to kDe DEU and nl to kNl with file code ENU, while a null code gives kFr
            // FRA.
            Assert.Equal("kDe DEU", map("de"));
            Assert.Equal("kNl ENU", map("nl"));
            Assert.Equal("kFr FRA", map(null));
        }
    }
}
