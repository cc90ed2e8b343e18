/*
 * Each test gets its own temp root and an UploadServer whose BaseUrl is written into the current
 * user's registry key. Dispose stops the server, removes that value and deletes the root.
 * UploadChair builds one structured object folder and runs the add-in's scan over it. One test
 * checks that an accepted upload lands in catalogue folder 1 and is marked uploaded. The other
 * checks that a refused upload is marked as an error with nothing stored.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Win32;
using newSDK;
using PlatformServer;
using VelbeRex.Core.Domain.SmartDownload;
using VelbeRex.Revit.Addin.RevitBUF;
using Xunit;

namespace VelbeRex.Tests
{
    /// <summary>
    /// Batch folder upload through the add-in's BUFManagerRevit to the platform stand-in, which the
    /// registry value read by newSDK's Context points at.
    /// </summary>
    public class BUFUploadTests : IDisposable
    {
        /// <summary>
        /// The key is in the current user's hive; the constructor sets its server value and Dispose
        /// deletes only that value, leaving the key in place.
        /// </summary>
        private const string ServerKey = "Software\\Velberex\\BACEngine\\v4\\other";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh Guid root and
        /// cannot see another test's files.
        /// </summary>
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "buf-" + Guid.NewGuid().ToString("N"));
        private readonly UploadServer mServer;

        public BUFUploadTests()
        {
            // The server's data folder sits under mRoot, so deleting mRoot in Dispose also removes
            // whatever the server stored.
            mServer = new UploadServer(0, Path.Combine(mRoot, "data"));
            mServer.Start();
            // CreateSubKey opens the key if it already exists, and the value has to be written
            // before any BUFManagerRevit is built by a test.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ServerKey))
                key.SetValue("server", mServer.BaseUrl);
        }

        /// <summary>
        /// The server is disposed before mRoot is deleted, because its data folder lies inside
        /// mRoot.
        /// </summary>
        public void Dispose()
        {
            mServer.Dispose();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ServerKey))
                key.DeleteValue("server", false);
            Directory.Delete(mRoot, true);
        }

        /// <summary>
        /// objects/Chair with a Documents and an Images folder and no Models folder.
        /// </summary>
        private BimObjectBUFResult UploadChair(string documentName)
        {
            // The layout is objects/Chair with Documents and Images subfolders; the folder name
            // Chair reappears as the stored definition name.
            string chair = Path.Combine(mRoot, "objects", "Chair");
            Directory.CreateDirectory(Path.Combine(chair, "Documents"));
            Directory.CreateDirectory(Path.Combine(chair, "Images"));
            File.WriteAllText(Path.Combine(chair, "Documents", documentName), "%PDF");
            File.WriteAllText(Path.Combine(chair, "Images", "front.png"), "PNG");
            BUFManagerRevit manager = new BUFManagerRevit(null, "en");
            // The scan starts at the objects folder, and Single then requires it to yield exactly
            // one result, for Chair.
            manager.ScanFolderAsync(Path.Combine(mRoot, "objects"), ModeBUF.AllMediaFromStructuredFolders, true);
            return manager.Results.Single();
        }

        [Fact]
        public void StructuredFolderArrivesInTheCatalogueAndIsMarkedUploaded()
        {
            // sheet.pdf and front.png have different names, so both files can be stored side by
            // side.
            BimObjectBUFResult result = UploadChair("sheet.pdf");

            Assert.Equal(BaseBimObjectBUFResult.StatusUploaded, result.Status);
            // Two files means the document and the image; with no Models folder there is no model
            // file to count.
            Assert.True(result.Success && result.Files.Count == 2 && result.Files.All(f => f.Success));
            // The first stored object gets folder 1, and the upload adds one variant, REF 1 with
            // Id 1, although the folder supplied none.
            string stored = Path.Combine(mServer.CatalogueFolder, "1");
            SMBundleV4 bundle;
            using (StreamReader reader = new StreamReader(Path.Combine(stored, "bundle.xml")))
                bundle = (SMBundleV4)new XmlSerializer(typeof(SMBundleV4)).Deserialize(reader);
            Assert.Equal("Chair", bundle.BimObject.Definitions.Single().Name);
            Assert.Equal("REF 1", bundle.BimObject.Variants.Single().Name);
            Assert.Equal(1, bundle.BimObject.Variants[0].Id);
            Assert.Equal("%PDF", File.ReadAllText(Path.Combine(stored, "sheet.pdf")));
            Assert.Equal("PNG", File.ReadAllText(Path.Combine(stored, "front.png")));
        }

        [Fact]
        public void UploadTheServerRefusesIsMarkedAsError()
        {
            // A document named like a photo would overwrite it in the catalogue folder.
            BimObjectBUFResult result = UploadChair("front.png");

            // The refusal shows up on the result in four ways: error status, a message naming the
            // clashing file, no successful file, and no catalogue folder 1.
            Assert.Equal(BaseBimObjectBUFResult.StatusError, result.Status);
            Assert.Contains("front.png", result.ErrorMessage);
            Assert.False(result.Success || result.Files.Any(f => f.Success));
            Assert.False(Directory.Exists(Path.Combine(mServer.CatalogueFolder, "1")));
        }
    }
}
