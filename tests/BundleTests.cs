/*
 * Checks two round trips. In the first, a version 4 bundle is written by CustomXmlSerializer and
 * read back by the standard XmlSerializer. In the second, a conversion log is saved to a temp file
 * and read by ModelConversionUtils.GetConvertStatus. The first test fills each collection the
 * bundle's object carries, so a value lost in any one of them fails its own assertion. The second
 * shows that a success status comes back as a value, while an error status raises an exception
 * whose message includes the status.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using VelbeRex.Common;
using VelbeRex.Core.Domain.SmartDownload;
using VelbeRex.Utilities;
using Xunit;

namespace VelbeRex.Tests
{
    public class BundleTests
    {
        [Fact]
        public void BundleWrittenWithCustomXmlSerializerReadsBackIntact()
        {
            SMBundleV4 bundle = new SMBundleV4(BundleType.Publish) { Version = "4", UserLanguage = "en" };
            bundle.BimObject = new SMBimObjectV4 { Id = 12, Revision = "3", ObjectType = ObjectType.Generic };
            bundle.BimObject.Definitions.Add(new SMDefinition { Name = "Chair", LanguageCode = "en" });
            SMVariantV4 variant = new SMVariantV4 { Id = 7, Name = "REF 1" };
            variant.VariantValues.Add(new SMVariantValueV4 { PropertiesData = new SMVariantValueData { Name = "Width", Value = "0.45", Unit = "m" } });
            bundle.BimObject.Variants.Add(variant);
            bundle.BimObject.Files.Add(new SMModel { Name = "chair.rfa", Software = new SMSoftware { Name = "revit", Version = "2024" } });
            bundle.BimObject.Photos.Add(new SMPhoto { Name = "front.png", Content = "iVBORw0=", Type = "Include" });
            bundle.BimObject.Documents.Add(new SMDocument { Name = "sheet.pdf", Content = "JVBERi0=", Type = "Include", DocumentType = "Other" });

            // The XML is kept as a string so it can be both searched as text and fed back to a
            // reader.
            StringWriterUtf8 writer = new StringWriterUtf8();
            new CustomXmlSerializer(typeof(SMBundleV4)).Serialize(writer, bundle);
            string xml = writer.ToString();
            // Reading with the plain XmlSerializer proves the custom writer's output stays
            // readable by the standard one.
            SMBundleV4 back = (SMBundleV4)new XmlSerializer(typeof(SMBundleV4)).Deserialize(new StringReader(xml));

            // The text IgnoreErrors must not appear anywhere in the written XML, and BundleType
            // must be written as its name, Publish.
            Assert.DoesNotContain("IgnoreErrors", xml);
            Assert.Contains("<BundleType>Publish</BundleType>", xml);
            Assert.Equal(ObjectType.Generic, back.BimObject.ObjectType);
            Assert.Equal("Chair", back.BimObject.Definitions[0].Name);
            Assert.Equal("REF 1", back.BimObject.Variants[0].Name);
            Assert.Equal("0.45", back.BimObject.Variants[0].VariantValues[0].PropertiesData.Value);
            Assert.Equal("2024", back.BimObject.Files[0].Software.Version);
            Assert.Equal("iVBORw0=", back.BimObject.Photos[0].Content);
            Assert.Equal("Other", back.BimObject.Documents[0].DocumentType);
        }

        [Fact]
        public void ConversionLogGivesItsStatusOrThrowsWithTheLog()
        {
            // GetTempFileName creates an empty file and returns its path, and both saves below go
            // to that same path.
            string file = Path.GetTempFileName();
            LogConstantes log = new LogConstantes { Filename = file, Status = LogConstantes.CONVERTLOG_SUCCESS };
            log.SaveToFile();
            // With a success status, GetConvertStatus returns the stored status rather than
            // throwing.
            Assert.Equal(LogConstantes.CONVERTLOG_SUCCESS, ModelConversionUtils.GetConvertStatus(file));

            log.Status = LogConstantes.CONVERTLOG_ERROR_CAN_NOT_LOAD_RFA;
            log.AddMessage(LogConstantes.ERROR_MSG_CAN_NOT_LOAD_RFA);
            log.SaveToFile();
            // After the status is switched to the load error and its message is added, the same
            // call throws a plain Exception whose message shows that status as "STATUS : 3".
            System.Exception error = Assert.Throws<System.Exception>(() => ModelConversionUtils.GetConvertStatus(file));
            Assert.Contains("STATUS : 3", error.Message);
            File.Delete(file);
        }
    }
}
