using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VelbeRex;

namespace VelbeRexExample
{
    /// <summary>
    /// The shared library's example: drives the catalogue engine through TortaVan as a host does,
    /// answering its signals from a small in-memory object list.
    ///   VelbeRexExample download        every catalogue object, with its variants and properties
    ///   VelbeRexExample upload [name..] the in-memory objects (all, or those named) into the catalogue
    ///   VelbeRexExample --log           the engine log in LogWindow
    /// </summary>
    internal class Program
    {
        private class HostObject
        {
            public string Id, Name;
            public Dictionary<string, Dictionary<string, string>> Variants;
        }

        /// <summary>
        /// Upload arguments are matched against Name and sent as Id. A name that matches no object
        /// is sent unchanged.
        /// </summary>
        private static readonly List<HostObject> sObjects = new List<HostObject>
        {
            new HostObject { Id = "obj-1", Name = "Chair", Variants = new Dictionary<string, Dictionary<string, string>>
            {
                { "Chair 45", new Dictionary<string, string> { { "Width", "0.45" }, { "Material", "Oak" } } },
                { "Chair 50", new Dictionary<string, string> { { "Width", "0.50" }, { "Material", "Beech" } } },
            } },
            new HostObject { Id = "obj-2", Name = "Table", Variants = new Dictionary<string, Dictionary<string, string>>
            {
                { "Table 120", new Dictionary<string, string> { { "Length", "1.20" }, { "Seats", "4" } } },
            } },
        };

        private static readonly ManualResetEvent sReady = new ManualResetEvent(false);
        private static readonly ManualResetEvent sFinished = new ManualResetEvent(false);
        /// <summary>
        /// This is set on the engine's callback thread and read only after sFinished is signalled.
        /// </summary>
        private static bool sDownloaded;

        /// <summary>
        /// STAThread is required for the WinForms message loop that LogWindow runs under in --log
        /// mode.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // With no arguments the command is empty, fails every check below, and prints the
            // usage.
            string command = args.FirstOrDefault() ?? "";
            if (command != "download" && command != "upload" && command != "--log")
            {
                Console.WriteLine("usage: VelbeRexExample download | upload [name...] | --log");
                return 1;
            }

            BACCallback callback = new BACCallback();
            // Each signal is acknowledged with Done before the main thread is released.
            callback.BacEngineIsReady += s => { s.Done(); sReady.Set(); };
            callback.BacEngineSignalCommandFinished += s => { s.Done(); sFinished.Set(); };
            callback.GetDocumentObjects += OnGetDocumentObjects;
            callback.GetObjectPropertiesAndVariants += OnGetObjectPropertiesAndVariants;
            callback.GetObjectModel += OnGetObjectModel;
            callback.DownloadIsReady += OnDownloadIsReady;

            // All handlers are attached before Create and Start, so no early signal is missed.
            TortaVan manager = TortaVan.Create(callback, "DataExch", "1.0", EldeVex.kEn);
            manager.Start();
            // The wait for the engine to get ready is capped at 10 seconds.
            if (!sReady.WaitOne(10000))
            {
                Console.WriteLine("The engine did not get ready.");
                return 2;
            }

            if (command == "--log")
            {
                Application.Run(new LogWindow(manager));
            }
            else
            {
                manager.DeveloperTools.StartGlobalCommand(command);
                if (command == "download")
                    manager.Download();
                else
                    manager.Upload("example-document", args.Skip(1).Select(n => sObjects.FirstOrDefault(o => o.Name == n)?.Id ?? n).ToArray());
                // The wait is capped at 30 seconds. StopGlobalCommand runs whether or not the
                // engine finished.
                bool finished = sFinished.WaitOne(30000);
                manager.DeveloperTools.StopGlobalCommand();
                if (!finished)
                    Console.WriteLine("The engine did not finish the command.");
                else if (!sDownloaded)
                    Console.WriteLine("Nothing came back (see the engine log: VelbeRexExample --log).");
            }
            manager.Destroy();
            return 0;
        }

        private static void OnGetDocumentObjects(BACCallback.BACGetDocumentObjectsSignal inSignal)
        {
            // All host objects go under a single child node whose name entry is "Objects".
            BACObjectListNode node = inSignal.Document.RootNode.Childs.Add();
            node.NodeId = "name";
            node.NodeValue = "Objects";
            foreach (HostObject hostObject in sObjects)
            {
                BACObjectInfo info = node.Objects.Add();
                info.CAOId = hostObject.Id;
                info.Name = hostObject.Name;
            }
            inSignal.Done();
        }

        private static void OnGetObjectPropertiesAndVariants(BACCallback.BACGetPropertiesAndVariantSignal inSignal)
        {
            foreach (BACObjectInfo info in inSignal.Objects)
            {
                HostObject hostObject = sObjects.FirstOrDefault(o => o.Id == info.CAOId);
                // An object with an unknown CAOId is left without variants, and the signal is
                // still completed below.
                if (hostObject == null)
                    continue;
                foreach (var hostVariant in hostObject.Variants)
                {
                    BACObjectVariant variant = info.Variants.Add();
                    variant.Name = hostVariant.Key;
                    foreach (var hostProperty in hostVariant.Value)
                    {
                        BACObjectProperty property = variant.Properties.Add();
                        property.Name = hostProperty.Key;
                        // Every property is sent as text, with the same string as internal and
                        // display value.
                        property.InternalValue = hostProperty.Value;
                        property.DisplayValue = hostProperty.Value;
                        property.DataType = BACObjectProperty.EDataType.kDTText;
                    }
                }
            }
            inSignal.Done();
        }

        private static void OnGetObjectModel(BACCallback.BACGetModelSignal inSignal)
        {
            foreach (BACObjectInfo info in inSignal.Objects)
            {
                // The file is named after the object, so two objects with the same name write to
                // the same path and the later one wins.
                string path = Path.Combine(inSignal.OutputFolderPath, info.Name + ".obj");
                // This is a minimal OBJ file: a comment line and a single vertex.
                File.WriteAllText(path, "# " + info.Name + "\nv 0 0 0\n");
                info.ModelPath = path;
            }
            inSignal.Done();
        }

        private static void OnDownloadIsReady(BACCallback.BACDownloadIsReadySignal inSignal)
        {
            sDownloaded = true;
            Console.WriteLine("Download ready: " + inSignal.Type);
            foreach (BACObjectCreation creation in inSignal.Objects)
            {
                Console.WriteLine("Object " + creation.BACId + " '" + creation.Name + "' revision " + creation.BACRevision
                    + (String.IsNullOrEmpty(creation.CaoID) ? "" : " for " + creation.CaoID) + ", model " + creation.ModelPath);
                foreach (BACObjectCreation.Variant variant in creation.Variants)
                {
                    Console.WriteLine("  variant " + variant.Id + " '" + variant.Name + "'");
                    foreach (BACObjectCreation.Property property in variant.Properties)
                        Console.WriteLine("    " + property.Name + " = " + property.Value);
                }
            }
            inSignal.Done();
        }
    }
}
