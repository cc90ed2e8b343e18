// Stand-in for the native catalogue engine (mbacmgr_x64.dll): the online catalogue it browses,
// kept on disk and shared with the platform-server stand-in:
// <data>/catalogue/<objectId>/bundle.xml (an SMBundleV4) with the object's files beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using VelbeRex.Core.Domain.SmartDownload;

namespace BACManaged
{
    /// <summary>The catalogue on disk; the platform-server stand-in stores its uploads through it too.</summary>
    public static class Catalogue
    {
        private static readonly XmlSerializer sSerializer = new XmlSerializer(typeof(SMBundleV4));

        /// <summary>VELBEREX_ENGINE_DATA, else %APPDATA%/VelbeRex/EngineStandIn; read again by each IBACMgr.Create.</summary>
        internal static string DataFolder { get; private set; } = FindDataFolder();

        internal static void Reset()
        {
            DataFolder = FindDataFolder();
        }

        public static string FindDataFolder()
        {
            string folder = Environment.GetEnvironmentVariable("VELBEREX_ENGINE_DATA");
            if (String.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelbeRex", "EngineStandIn");
            return folder;
        }

        internal static string Folder => Path.Combine(DataFolder, "catalogue");

        /// <summary>The ids of the catalogue's objects, in numeric order.</summary>
        internal static List<int> Ids()
        {
            return Ids(Folder);
        }

        private static List<int> Ids(string inCatalogueFolder)
        {
            if (!Directory.Exists(inCatalogueFolder))
                return new List<int>();
            return Directory.GetDirectories(inCatalogueFolder)
                .Select(d => Int32.TryParse(Path.GetFileName(d), out int id) && File.Exists(Path.Combine(d, "bundle.xml")) ? id : -1)
                .Where(id => id >= 0).OrderBy(id => id).ToList();
        }

        internal static SMBundleV4 Read(int inId)
        {
            using (var stream = File.OpenRead(Path.Combine(Folder, inId.ToString(), "bundle.xml")))
                return (SMBundleV4)sSerializer.Deserialize(stream);
        }

        /// <summary>The catalogue object a host id names: its catalogue id, else the CAO object it was uploaded from.</summary>
        internal static int Find(string inId)
        {
            foreach (int id in Ids())
            {
                if (id.ToString() == inId)
                    return id;
            }
            foreach (int id in Ids())
            {
                SMBimObjectV4 bim = Read(id).BimObject;
                if (bim != null && !String.IsNullOrEmpty(inId) && (bim.CaoObjectId == inId || bim.CaoId == inId))
                    return id;
            }
            return -1;
        }

        /// <summary>
        /// Writes a bundle under the given id (a new one when 0 or less): assigns the missing variant
        /// and model ids, writes each file named by its Name (from its base64 Content, else from
        /// inFiles, name to source path) beside bundle.xml, and returns the id.
        /// </summary>
        internal static int Store(SMBundleV4 inBundle, int inId, Dictionary<string, string> inFiles)
        {
            return Store(Folder, inBundle, inId, inFiles);
        }

        /// <summary>The same, in the catalogue folder given.</summary>
        public static int Store(string inCatalogueFolder, SMBundleV4 inBundle, int inId, Dictionary<string, string> inFiles)
        {
            if (inId <= 0)
                inId = Ids(inCatalogueFolder).DefaultIfEmpty(0).Max() + 1;
            string folder = Path.Combine(inCatalogueFolder, inId.ToString());
            Directory.CreateDirectory(folder);
            SMBimObjectV4 bim = inBundle.BimObject;
            bim.Id = inId;
            int nextVariant = bim.Variants.Select(v => v.Id).DefaultIfEmpty(0).Max() + 1;
            foreach (SMVariantV4 variant in bim.Variants.Where(v => v.Id <= 0))
                variant.Id = nextVariant++;
            int nextModel = bim.Files.Select(m => Int32.TryParse(m.Id, out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            foreach (SMModel model in bim.Files.Where(m => !Int32.TryParse(m.Id, out int n) || n <= 0))
                model.Id = (nextModel++).ToString();

            var named = bim.Files.Select(m => new { m.Name, m.Content })
                .Concat(bim.Photos.Select(p => new { p.Name, p.Content }))
                .Concat(bim.Documents.Select(d => new { d.Name, d.Content }));
            foreach (var file in named.Where(f => !String.IsNullOrEmpty(f.Name)))
            {
                string target = Path.Combine(folder, Path.GetFileName(file.Name));
                if (!String.IsNullOrEmpty(file.Content))
                    File.WriteAllBytes(target, Convert.FromBase64String(file.Content));
                else if (inFiles != null && inFiles.TryGetValue(file.Name, out string source) && File.Exists(source)
                         && Path.GetFullPath(source) != Path.GetFullPath(target))
                    File.Copy(source, target, true);
            }
            using (var stream = File.Create(Path.Combine(folder, "bundle.xml")))
                sSerializer.Serialize(stream, inBundle);
            return inId;
        }

        /// <summary>A bundle file read into the object creation a download hands out.</summary>
        internal static BACObjectCreation ReadBundleFile(string inPath)
        {
            SMBundleV4 bundle;
            using (var stream = File.OpenRead(inPath))
                bundle = (SMBundleV4)sSerializer.Deserialize(stream);
            return ToCreation(bundle, Path.GetDirectoryName(Path.GetFullPath(inPath)), null);
        }

        /// <summary>
        /// The object creation of a catalogue object; its model (the first one) is copied into
        /// <data>/downloads/<id>/ and ModelPath points at the copy.
        /// </summary>
        internal static BACObjectCreation Creation(int inId, string inCaoId)
        {
            return ToCreation(Read(inId), Path.Combine(Folder, inId.ToString()), inCaoId);
        }

        private static BACObjectCreation ToCreation(SMBundleV4 inBundle, string inFolder, string inCaoId)
        {
            SMBimObjectV4 bim = inBundle.BimObject ?? new SMBimObjectV4();
            SMModel model = bim.Files.FirstOrDefault(m => String.Equals(m.ModelType, "3D", StringComparison.OrdinalIgnoreCase)) ?? bim.Files.FirstOrDefault();
            var creation = new BACObjectCreation
            {
                UboKind = bim.UboKind,
                CaoId = inCaoId ?? bim.CaoObjectId ?? bim.CaoId ?? "",
                Name = bim.Definitions.FirstOrDefault()?.Name ?? model?.Name,
                Category = bim.CaoClassification,
                BACId = bim.Id.ToString(),
                BACRevision = bim.Revision,
                BACModelId = model?.Id,
                ModelPath = "",
                AddOrRemoveProperties = inBundle.AddRemoveAllParameters,
                AddOrRemoveVariants = inBundle.AddRemoveAllVariants,
            };
            if (model != null && !String.IsNullOrEmpty(model.Name))
            {
                string source = Path.Combine(inFolder, Path.GetFileName(model.Name));
                string targetFolder = Path.Combine(DataFolder, "downloads", bim.Id.ToString());
                string target = Path.Combine(targetFolder, Path.GetFileName(model.Name));
                Directory.CreateDirectory(targetFolder);
                if (!String.IsNullOrEmpty(model.Content))
                    File.WriteAllBytes(target, Convert.FromBase64String(model.Content));
                else if (File.Exists(source))
                    File.Copy(source, target, true);
                if (File.Exists(target))
                    creation.ModelPath = target;
            }
            foreach (SMCaoParameter parameter in bim.CaoParameters)
                creation.CustomData.AddCustomData(parameter.Name, parameter.Value);
            creation.UboDefinition.SetXmlString(bim.UboDefinition?.Data);
            foreach (SMProperty removed in bim.RemovedProperties)
                creation.RemovedProperties.Add(new BACObjectCreationProperty { Name = removed.PropertyCode, MappingKey = removed.CAD_OldMappingKey });
            var created = new HashSet<string>();
            foreach (SMVariantV4 variant in bim.Variants)
            {
                var v = new BACObjectCreation.Variant { Name = variant.Name, Id = variant.Id.ToString() };
                foreach (SMVariantValueV4 value in variant.VariantValues.Where(vv => vv.PropertiesData != null))
                {
                    BACObjectCreationProperty property = ToProperty(value);
                    v.Properties.Add(property);
                    // Every property the object carries is one the host may have to create.
                    if (created.Add(property.Name ?? ""))
                        creation.CreatedProperties.Add(ToProperty(value));
                }
                foreach (SMLinkedVariant linked in variant.LinkedVariants)
                    v.LinkedVariants.Add(new BACObjectCreationLinkedVariant { Id = linked.Id.ToString() });
                creation.Variants.Add(v);
            }
            return creation;
        }

        private static BACObjectCreationProperty ToProperty(SMVariantValueV4 inValue)
        {
            SMVariantValueData data = inValue.PropertiesData;
            var property = new BACObjectCreationProperty
            {
                Name = data.Name,
                CAOParameterTypeName = data.CAD_ParameterTypeName,
                CAOParameterGroup = data.CAD_ParameterGroup,
                MappingKey = data.CAD_MappingKey,
                BACPropertyId = data.VelbeRexPropertyId != 0 ? data.VelbeRexPropertyId.ToString() : data.PropertyId?.ToString(),
                Value = data.Value ?? data.CAD_Value,
                Unit = data.Unit,
                DataType = data.DataTypeCode ?? 0,
                EditType = data.EditTypeCode ?? 0,
                IsReadOnly = inValue.IsReadOnly,
                IsDeterminedByFormula = inValue.IsDeterminedByFormula,
            };
            SMPlatformSpecificCAOData platform = data.SMPlatformSpecificCAOData;
            if (platform != null)
            {
                if (platform.CAD_ParameterType != null) property.PlatformSpecificCAOData.AddCustomData("CAD_ParameterType", platform.CAD_ParameterType);
                if (platform.CAD_MappingType != null) property.PlatformSpecificCAOData.AddCustomData("CAD_MappingType", platform.CAD_MappingType);
                if (platform.CAD_OldMappingType != null) property.PlatformSpecificCAOData.AddCustomData("CAD_OldMappingType", platform.CAD_OldMappingType);
            }
            if (!String.IsNullOrEmpty(data.CAD_OldMappingKey))
                property.PropertyInModel = new BACObjectCreationProperty { Name = data.Name, MappingKey = data.CAD_OldMappingKey, Value = data.CAD_Value };
            if (!String.IsNullOrEmpty(data.IFC_PropertyName))
            {
                property.IFCData = new BACIFCData
                {
                    PropertyName = data.IFC_PropertyName,
                    PropertyDescription = data.IFC_PropertyDescription,
                    PropertyType = data.IFC_PropertyType,
                    DataType = data.IFC_DataType,
                };
                property.IFCData.PropertySetNames.AddRange(data.IFC_PropertySetNames);
                property.IFCData.Values.AddRange(data.IFC_Values);
            }
            return property;
        }
    }
}
