using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using VelbeRex;

namespace AutoCADHost
{
    /// <summary>
    /// Plays AutoCAD for the plug-in: loads VelbeRex.AutoCAD.dll from the plug-in's build folder (as
    /// AutoCAD loads a plug-in from its own folder, with no binding redirect for its dependencies),
    /// calls its Initialize, opens a drawing with a few blocks, runs the command named on the command
    /// line, then raises the idle event until the plug-in's task queue is empty. It prints what the
    /// engine answered (the queued tasks) and what the engine received (its log).
    ///   AutoCADHost BACDownloadObjects | BACDownloadFiles | BACSettings | BACShowDrasanix | BACUpload
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: AutoCADHost <command>   (BACDownloadObjects, BACDownloadFiles, BACSettings, BACShowDrasanix, BACUpload)");
                return 1;
            }

            int logged = EngineLog().Count();
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            string plugInFolder = Path.Combine(folder, "..", "..", "..", "..", "..", "AutoCAD", "bin", new DirectoryInfo(folder).Parent.Name, "net48");
            IExtensionApplication plugIn = StandInHost.LoadExtension(Path.GetFullPath(Path.Combine(plugInFolder, "VelbeRex.AutoCAD.dll")));
            // The ribbon tab's title and an image, read from the plug-in's resources as its ribbon reads them
            // (the tab itself is WPF, which Mono lacks).
            Type resources = plugIn.GetType().Assembly.GetType("AutoCAD.Properties.Resources");
            Func<string, object> resource = name => resources.GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            try
            {
                Console.WriteLine("Ribbon tab " + resource("VelbeRexName") + ", button " + resource("DownloadObjectCommandName") + " with image " + resource("DARK_DL_obj"));
            }
            catch (TargetInvocationException ex)
            {
                Console.WriteLine("The plug-in's resources can't be read: " + ex.InnerException.Message);
            }

            object engine = Field(plugIn, "mBACEngine");
            object callback = Field(engine, "mCB");
            if (!Wait(() => (bool)callback.GetType().GetMethod("IsBacEngineReady").Invoke(callback, null)))
            {
                Console.WriteLine("The engine did not get ready.");
                return 2;
            }

            Document document = Application.DocumentManager.Add("acad.dwt");
            AddBlocks(document.Database, "Chair", "Table", "Lamp");
            Console.WriteLine("Drawing " + document.Name + " with blocks Chair, Table, Lamp");

            Console.WriteLine("Command: " + args[0]);
            try
            {
                if (!StandInHost.RunCommand(args[0]))
                    Console.WriteLine("Unknown command \"" + args[0] + "\".");
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("The command failed: " + ex.Message);
            }

            // The engine answers on its own thread: wait until it has queued a task or is ready again.
            object processor = plugIn.GetType().GetProperty("TaskProcessor").GetValue(plugIn);
            ICollection queue = (ICollection)Field(processor, "mTaskQueue");
            Wait(() => queue.Count > 0 || (bool)callback.GetType().GetMethod("IsBacEngineReady").Invoke(callback, null));

            while (queue.Count > 0)
            {
                object task = queue.Cast<object>().First();
                Console.WriteLine("Queued task: " + task.GetType().Name);
                if (Field(task, "mSignal") is BACCallback.BACDownloadIsReadySignal download)
                {
                    Console.WriteLine("  download type " + download.Type);
                    foreach (BACObjectCreation creation in download.Objects)
                        Console.WriteLine("  object " + creation.BACId + " " + creation.Name + ", model " + creation.ModelPath);
                }
                StandInHost.RaiseIdle();
                if (Field(processor, "mException") is System.Exception failure)
                    Console.WriteLine("  the task failed here: " + failure.Message);
            }

            StandInHost.Quit();
            Console.WriteLine("The engine received:");
            foreach (XElement message in EngineLog().Skip(logged))
                Console.WriteLine("  " + message.Attribute("Value")?.Value + String.Concat(message.Elements("Parameter")
                    .Select(p => ", " + p.Attribute("Name")?.Value + " " + p.Attribute("Value")?.Value)));
            return 0;
        }

        /// <summary>Each block (an empty definition) is placed once in model space.</summary>
        private static void AddBlocks(Database database, params string[] names)
        {
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                BlockTable blocks = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForWrite);
                BlockTableRecord modelSpace = (BlockTableRecord)transaction.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                for (int i = 0; i < names.Length; i++)
                {
                    BlockTableRecord block = new BlockTableRecord { Name = names[i] };
                    ObjectId id = blocks.Add(block);
                    transaction.AddNewlyCreatedDBObject(block, true);
                    BlockReference reference = new BlockReference(new Point3d(2 * i, 0, 0), id);
                    modelSpace.AppendEntity(reference);
                    transaction.AddNewlyCreatedDBObject(reference, true);
                }
                transaction.Commit();
            }
        }

        /// <summary>The entries of the engine's log, in the folder the engine stand-in keeps its catalogue.</summary>
        private static XElement[] EngineLog()
        {
            string data = Environment.GetEnvironmentVariable("VELBEREX_ENGINE_DATA");
            if (String.IsNullOrEmpty(data))
                data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelbeRex", "EngineStandIn");
            string log = Path.Combine(data, "log.xml");
            return File.Exists(log) ? XDocument.Load(log).Descendants("Message").ToArray() : new XElement[0];
        }

        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        private static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }
    }
}
