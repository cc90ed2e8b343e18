// Plays Rhino for the plug-in BririTo: loads BririTo.dll as Rhino loads a plug-in, opens a
// document with a few named objects (two selected), runs the command named on the command line,
// then raises Rhino's idle event until the plug-in's task queue stays empty, and prints what the
// engine stand-in received (its log).
//   mono RhinoHost.exe BACUpload
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Runtime;

namespace RhinoHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "BACShowDrasanix";
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            LoadReturnCode loaded = StandInHost.LoadPlugIn(Path.Combine(folder, "BririTo.dll"), out string error);
            Console.WriteLine("Load BririTo.dll: " + loaded + " " + error);
            if (loaded != LoadReturnCode.Success)
                return 1;
            BririTo.BririTo plugIn = BririTo.BririTo.Instance;
            // The user's choice in the engine settings: log every call with its parameters.
            plugIn.mMgr.DeveloperTools.LogPrecision = VelbeRex.BACDeveloperTools.eLogPrecision.kFull;

            RhinoDoc doc = StandInHost.OpenDocument("House.3dm");
            RhinoObject chair = AddPoint(doc, "Chair", 0);
            chair.Attributes.SetUserString(".BACObjectId", "1");
            chair.Select(true);
            AddPoint(doc, "Table", 1).Select(true);
            AddPoint(doc, "Lamp", 2);
            foreach (RhinoObject obj in doc.Objects)
                Console.WriteLine("Object {0} {1}{2}", obj.Name, obj.Id, obj.IsSelected(false) != 0 ? " (selected)" : "");

            // Rhino idles while the engine starts; the plug-in's commands wait for its ready signal.
            for (int i = 0; i < 200 && !plugIn.mCB.IsBacEngineReady(); i++)
                Idle();
            Console.WriteLine("Engine ready: " + plugIn.mCB.IsBacEngineReady());

            try
            {
                Console.WriteLine("Run " + command + ": " + RhinoApp.RunScript(command, false));
            }
            catch (Exception ex)
            {
                // Rhino reports a command's exception and goes on.
                Console.WriteLine("Run {0} failed: {1}: {2}", command, ex.GetType().Name, ex.Message);
            }
            // Idle until the task queue has stayed empty for a second (at most a minute).
            for (int empty = 0, i = 0; empty < 20 && i < 1200; i++)
                empty = Idle() ? 0 : empty + 1;

            StandInHost.Exit();
            PrintEngineLog();
            return 0;
        }

        static RhinoObject AddPoint(RhinoDoc doc, string name, double x)
        {
            return doc.Objects.Find(doc.Objects.AddPoint(new Point3d(x, 0, 0), new ObjectAttributes { Name = name }));
        }

        /// <summary>Raises Rhino's idle event once; answers whether a task was waiting.</summary>
        static bool Idle()
        {
            string next = NextTask();
            if (next != null)
                Console.WriteLine("Task queued: " + next);
            try
            {
                StandInHost.RaiseIdle();
            }
            catch (Exception ex)
            {
                Console.WriteLine("  failed: {0}: {1}", ex.GetType().Name, ex.Message);
            }
            Thread.Sleep(50);
            return next != null;
        }

        /// <summary>Id of the plug-in's next queued task (its queue is private), or null.</summary>
        static string NextTask()
        {
            BririTo.TaskProcessor processor = BririTo.BririTo.Instance.TaskProcessor;
            var queue = (ICollection)typeof(BririTo.TaskProcessor).GetField("mTaskQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(processor);
            lock (typeof(BririTo.TaskProcessor).GetField("mLocker", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                foreach (BririTo.Task task in queue)
                    return task.Id();
            return null;
        }

        static void PrintEngineLog()
        {
            string data = Environment.GetEnvironmentVariable("VELBEREX_ENGINE_DATA");
            if (String.IsNullOrEmpty(data))
                data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelbeRex", "EngineStandIn");
            XmlDocument log = new XmlDocument();
            log.Load(Path.Combine(data, "log.xml"));
            Console.WriteLine("Engine received:");
            foreach (XmlElement message in log.GetElementsByTagName("Message"))
            {
                string line = "  " + message.GetAttribute("Type") + ": " + message.GetAttribute("Value");
                foreach (XmlElement parameter in message.GetElementsByTagName("Parameter"))
                    line += " " + parameter.GetAttribute("Name") + "=" + parameter.GetAttribute("Value");
                Console.WriteLine(line);
            }
        }
    }
}
