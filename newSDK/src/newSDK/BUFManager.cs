/*
 * Builds one upload bundle per object found under a chosen folder, sends each to the server, and
 * records progress in observable result entries. ScanFolderAsync clears the results and fills the
 * lists bundles and objectsPaths, either through the subclass's GetBundlesFromFiles or through
 * GetBundlesFromFolders. It then uploads the bundles in order and updates the result at the same
 * index. ScanObject turns one folder into a bundle from its Documents, Images and Models
 * subfolders. Model scanning, file-based discovery and writing returned ids back are left to
 * subclasses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using VelbeRex;
using VelbeRex.Common;
using VelbeRex.Core.Domain.SmartDownload;
using VelbeRex.Utilities;

namespace newSDK
{
    public abstract class BUFManager : IBUFManager
    {
        /// <summary>
        /// When true, CreateLocalBundle writes each bundle as XML to the desktop before it is
        /// uploaded.
        /// </summary>
        private bool localBundle = false; //for debug only 
        /// <summary>
        /// Reset at the start of each ScanFolderAsync run and passed by ref to the subclass
        /// scanning methods, which may add to it.
        /// </summary>
        private List<string> ignoredNewerModels;
        protected bool _somethingIgnored = false;


        /// <summary>
        /// Static, so every manager shares one logger, and the latest constructor call replaces it
        /// for all of them.
        /// </summary>
        protected static ILogger _logger;
        protected string _languageCode;

        protected System.Collections.ObjectModel.ObservableCollection<BimObjectBUFResult> _results;
        protected IContext _context;

        protected const string DEFAULT_VARIANT_NAME = "REF 1";

        public abstract List<SMModel> ScanModels(SMBundleV4 bundle, string path, BimObjectBUFResult result, ref List<string> ignoredNewerModels);

        public abstract void GetBundlesFromFiles(string path, ref List<SMBundleV4> bundles, ref List<string> objectsPaths, ref List<string> ignoredNewerModels);

        public abstract void InsertVelbeRexIds(BundleResponse response, string path, BimObjectBUFResult result);

        public BUFManager(ILogger logger, string languageCode)
        {
            _logger = logger;
            _languageCode = languageCode;
            _context = new Context();
            _results = new System.Collections.ObjectModel.ObservableCollection<BimObjectBUFResult>();
        }

        /// <summary>
        /// Relies on _results, bundles and objectsPaths being filled in step, one entry per object,
        /// so index i names the same object in all three. A mode other than the two handled leaves
        /// them empty, and nothing is uploaded.
        /// </summary>
        public void ScanFolderAsync(string path, ModeBUF inputModeBUF, bool canAddIDs)
        {
            _results.Clear();
            BundleUploader bundleUploader = new BundleUploader(_context, _logger);
            List<string> objectsPaths = new List<string>();
            this.ignoredNewerModels = new List<string>();
            List<SMBundleV4> bundles = new List<SMBundleV4>();
            _somethingIgnored = false;

            // Get bundles related to folders chose by user
            if (inputModeBUF == ModeBUF.OnlyRecursiveModels)
            {
                GetBundlesFromFiles(path, ref bundles, ref objectsPaths, ref ignoredNewerModels);
            }
            else if (inputModeBUF == ModeBUF.AllMediaFromStructuredFolders)
            {
                string[] objectsFromFolders = Directory.GetDirectories(path);
                GetBundlesFromFolders(objectsFromFolders, ref bundles, ref objectsPaths);
            }

            int index = 1;
            for (int i = 0; i < bundles.Count; ++i)
            {
                // index starts at 1, so debug files are numbered from 1 while i counts from 0.
                CreateLocalBundle(localBundle, index++, bundles[i]);
                _results[i].Status = BaseBimObjectBUFResult.StatusUploading;
                BundleResponse response = bundleUploader.UploadBundleAsync(bundles[i]);

                // A null response means the reply could not be read as JSON. It is handled as a
                // failure and leaves ErrorMessage null.
                if (response != null && response.Code == 200)
                {
                    _results[i].Status = BaseBimObjectBUFResult.StatusUploaded;
                    // The lambda assigns true and returns it, so All never stops early and sets
                    // Success on every file entry.
                    _results[i].Files.All(f => f.Success = true);
                    _results[i].Success = true;

                    // Only successful uploads get their returned ids written back, using the
                    // object's source path.
                    if (canAddIDs)
                        InsertVelbeRexIds(response, objectsPaths[i], _results[i]);

                }
                else
                {
                    _results[i].ErrorMessage = response?.Message;
                    _results[i].Success = false;
                    foreach (var file in _results[i].Files)
                        file.Success = false;
                    _results[i].Status = BaseBimObjectBUFResult.StatusError;
                }
            }
        }

        /// <summary>
        /// Adds one bundle, one path and one result per directory, in the order
        /// Directory.GetDirectories returns them, which keeps the three lists aligned.
        /// </summary>
        public void GetBundlesFromFolders(string[] objectsFromFolders, ref List<SMBundleV4> bundles, ref List<string> objectsPaths)
        {
            foreach (string path in objectsFromFolders)
            {
                BimObjectBUFResult result = new BimObjectBUFResult();
                bundles.Add(ScanObject(path, result));
                objectsPaths.Add(path);
                _results.Add(result);
            }
        }

        /// <summary>
        /// Sets the result's Path and Name here. ScanDocuments, ScanImages and ScanModels then add
        /// the result's file entries.
        /// </summary>
        protected SMBundleV4 ScanObject(string path, BimObjectBUFResult result)
        {
            _logger?.AddLogMessage(path);

            string pathDocument = Path.Combine(path, "Documents");
            string pathImage = Path.Combine(path, "Images");
            string pathModel = Path.Combine(path, "Models");

            var bundle = new SMBundleV4(BundleType.Publish, false);
            bundle.UserLanguage = _languageCode;
            bundle.Version = "4";
            bundle.Software = new SMSoftware();
            bundle.BundleType = BundleType.Publish;
            bundle.AddRemoveAllParameters = false;
            bundle.AddRemoveAllVariants = false;
            bundle.BimObject = new SMBimObjectV4();
            bundle.BimObject.Revision = "1";
            bundle.BimObject.ObjectType = ObjectType.Generic;
            bundle.BimObject.CaoParameters = new List<SMCaoParameter>();
            bundle.BimObject.Variants = new List<SMVariantV4>();
            bundle.BimObject.Software = new SMSoftware();
            bundle.BimObject.Definitions = new List<SMDefinition>();
            // The content-management id comes from the registry through the context and defaults
            // to 1.
            bundle.BimObject.ContentManagement = new SMContentManagement()
            {
                Id = _context.GetDrasanixId()
            };

            result.Path = path;
            // A path that is a file rather than a folder becomes a bundle with only a definition
            // named after the file without its extension. It gets no media and no variant.
            if ((File.GetAttributes(path) & FileAttributes.Directory) != FileAttributes.Directory)
            {
                bundle.BimObject.Definitions.Add(new SMDefinition { Name = Path.GetFileNameWithoutExtension(path), LanguageCode = _languageCode });
                result.Name = Path.GetFileName(path);
                return bundle;
            }
            // Appending a backslash makes GetDirectoryName return the folder itself, so
            // GetFileName yields the last segment. For example, C:\objs\Chair becomes
            // C:\objs\Chair\, then C:\objs\Chair, then Chair.
            bundle.BimObject.Definitions.Add(new SMDefinition { Name = Path.GetFileName(Path.GetDirectoryName(path + "\\")), LanguageCode = _languageCode });

            result.Name = bundle.BimObject.Definitions.FirstOrDefault().Name;

            if (Directory.Exists(pathDocument))
            {
                _logger?.AddLogMessage("   " + pathDocument);
                bundle.BimObject.Documents = ScanDocuments(pathDocument, result);
            }

            if (Directory.Exists(pathImage))
            {
                _logger?.AddLogMessage("   " + pathImage);
                bundle.BimObject.Photos = ScanImages(pathImage, result);
            }

            // With a Models folder, variants are left to ScanModels. Without one, the object gets
            // a single default variant with no values.
            if (Directory.Exists(pathModel))
            {
                _logger?.AddLogMessage("   " + pathModel);
                bundle.BimObject.Files = ScanModels(bundle, pathModel, result, ref ignoredNewerModels);
            }
            else
            {
                /* Manage variant */
                bundle.BimObject.Variants.Add(new SMVariantV4() { Name = DEFAULT_VARIANT_NAME, VariantValues = new List<SMVariantValueV4>() });
            }
            return bundle;
        }


        /// <summary>
        /// Reads only the files directly inside the folder, not subfolders, and loads each fully
        /// into memory as Base64. Each file also gets a result entry in Initial status.
        /// </summary>
        private List<SMDocument> ScanDocuments(string path, BimObjectBUFResult result)
        {
            List<SMDocument> documents = new List<SMDocument>();

            var files = Directory.GetFiles(path);

            foreach (var file in files)
            {
                var document = new SMDocument();
                document.Name = Path.GetFileName(file);
                document.Content = Convert.ToBase64String(File.ReadAllBytes(file));
                document.Type = "Include";
                document.DocumentType = "Other";
                document.DisplayName = Path.GetFileNameWithoutExtension(file);
                documents.Add(document);

                _logger?.AddLogMessage("      " + file);
                result.AddDocument(new BimObjectDocumentBUFResult()
                {
                    Name = document.Name,
                    Path = file,
                    Status = BaseBimObjectBUFResult.StatusInitial
                });
            }
            return documents;
        }

        /// <summary>
        /// Photos are sorted by name after their result entries were added in file-system order, so
        /// the two orders can differ.
        /// </summary>
        private List<SMPhoto> ScanImages(string path, BimObjectBUFResult result)
        {
            List<SMPhoto> images = new List<SMPhoto>();

            var files = Directory.GetFiles(path);

            foreach (var file in files)
            {
                var image = new SMPhoto();
                image.Name = Path.GetFileName(file);
                image.Content = Convert.ToBase64String(File.ReadAllBytes(file));
                image.Type = "Include";
                images.Add(image);

                _logger?.AddLogMessage("      " + file);
                result.AddPhoto(new BimObjectPhotoBUFResult()
                {
                    Name = image.Name,
                    Path = file,
                    Status = BaseBimObjectBUFResult.StatusInitial
                });
            }
            images = images.OrderBy(i => i.Name).ToList();

            return images;
        }

        /// <summary>
        /// Uses a plain XmlSerializer, so unlike the upload path it does not suppress IgnoreErrors.
        /// File.Create replaces an earlier file with the same index.
        /// </summary>
        private void CreateLocalBundle(bool create, int index, SMBundleV4 bundle)
        {
            if (create)
            {
                // Write bundle to output (desktop) for debug purpose
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SMBundleV4));
                FileStream myWriter = File.Create(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "BundleProv " + index + ".xml"));
                xmlSerializer.Serialize(myWriter, bundle);
                myWriter.Close();
            }
        }

        /// <summary>
        /// Returns the same collection instance for the manager's lifetime. Each run clears and
        /// refills it, so bindings stay attached.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<BimObjectBUFResult> Results
        {
            get { return _results; }
        }
    }
}
