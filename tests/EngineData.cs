using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using VelbeRex.Core.Domain.SmartDownload;

namespace VelbeRex.Tests
{
    /// <summary>
    /// The engine stand-in's data folder for one test: a new temporary folder set as
    /// VELBEREX_ENGINE_DATA, catalogue objects stored in it as the platform stores them, and the
    /// engine's log read back.
    /// </summary>
    internal sealed class EngineData : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "velberex-" + Guid.NewGuid().ToString("N"));

        public EngineData()
        {
            Environment.SetEnvironmentVariable("VELBEREX_ENGINE_DATA", Folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        /// <summary>A catalogue object: bundle.xml, with a model file or not, and one variant per width.</summary>
        public void Seed(int inId, string inName, string inCaoId, bool inWithModel, params string[] inVariantWidths)
        {
            var bundle = new SMBundleV4(BundleType.Download) { BimObject = new SMBimObjectV4 { Id = inId, Revision = "1", CaoObjectId = inCaoId } };
            bundle.BimObject.Definitions.Add(new SMDefinition { Name = inName });
            foreach (string width in inVariantWidths)
            {
                var variant = new SMVariantV4 { Id = bundle.BimObject.Variants.Count + 1, Name = inName + " " + width };
                variant.VariantValues.Add(new SMVariantValueV4 { PropertiesData = new SMVariantValueData { Name = "Width", Value = width } });
                bundle.BimObject.Variants.Add(variant);
            }
            string folder = Path.Combine(Folder, "catalogue", inId.ToString());
            Directory.CreateDirectory(folder);
            if (inWithModel)
            {
                bundle.BimObject.Files.Add(new SMModel { Id = "5", Name = inName + ".dwg", ModelType = "3D" });
                File.WriteAllText(Path.Combine(folder, inName + ".dwg"), "model " + inName);
            }
            using (var stream = File.Create(Path.Combine(folder, "bundle.xml")))
                new XmlSerializer(typeof(SMBundleV4)).Serialize(stream, bundle);
        }

        /// <summary>The log's Message entries; read again while the engine thread is writing it.</summary>
        public List<XmlElement> Messages()
        {
            string log = Path.Combine(Folder, "log.xml");
            var doc = new XmlDocument();
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    if (!File.Exists(log))
                        return new List<XmlElement>();
                    // Shared for writing, so the engine is never kept from saving its log.
                    using (var file = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        doc.Load(file);
                    break;
                }
                catch (Exception ex) when ((ex is IOException || ex is XmlException) && attempt < 40)
                {
                    Thread.Sleep(25);
                }
            }
            var messages = new List<XmlElement>();
            foreach (XmlElement message in doc.GetElementsByTagName("Message"))
                messages.Add(message);
            return messages;
        }
    }
}
