/*
 * Turns Revit family and project files on disk into upload bundles, and later writes the
 * identifiers returned by the server back into those files. GetBundlesFromFiles walks a folder
 * tree and parses any .txt type catalogs it finds. For each .rfa it builds a bundle with the
 * inherited ScanObject and then ScanModel. ScanModel opens the file in the running Revit session,
 * reads its single object, fills the bundle's software, id, classification and parameter data, and
 * calls ManageVariants to turn each type or catalog row into a variant. ScanModels applies
 * ScanModel to every file of one folder, and InsertVelbeRexIds reopens the models in a Models
 * folder and writes the returned ids inside one transaction per file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using newSDK;
using System.IO;
using VelbeRex.Common;
using VelbeRex.Core.Domain.SmartDownload;
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using Microsoft.WindowsAPICodePack.Shell;

namespace VelbeRex.Revit.Addin.RevitBUF
{
    /// <summary>
    /// Revit-specific bundle builder that shares the _results list and the _somethingIgnored flag
    /// with its base manager.
    /// </summary>
    public class BUFManagerRevit : BUFManager
    {
        public BUFManagerRevit(ILogger logger, string languageCode) : base(logger, languageCode)
        {
        }

        /// <summary>
        /// Builds the SMModel for one file and, for .rfa or .rvt files that open, adds the preview,
        /// variants, software version, ids and classification to the shared bundle. The content is
        /// Base64-encoded before any extension check, so every file is read in full. A model is
        /// returned on every path. Failures add a failed entry to result, while files saved in a
        /// later version are only listed by name in ignoredNewerModels.
        /// </summary>
        private SMModel ScanModel(string path, ref BimObjectBUFResult result, ModeBUF modeBUF, TypeCatalog typeCatalog, ref SMBundleV4 bundle, ref List<string> ignoredNewerModels)
        {
            SMModel tempModel = new SMModel()
            {
                ModelType = "3D",
                Id = null,
                Complements = new List<SMModelComplement>(),
                Name = System.IO.Path.GetFileName(path),
                Type = "Include",
                References = new List<string>(),
                Content = Convert.ToBase64String(System.IO.File.ReadAllBytes(path))
            };
            BimObjectModelBUFResult tempResult = new BimObjectModelBUFResult()
            {
                Name = tempModel.Name,
                Path = path
            };

            string fileExtension = System.IO.Path.GetExtension(path);
            // Archives, libraries, text and PDF files come back with only their name, type and
            // content set, and nothing is added to result.
            string[] ignoredExtensions = new string[4] { ".zip", ".adsklib", ".txt", ".pdf" };
            if (ignoredExtensions.Contains(fileExtension)) return tempModel;

            // Any other extension, for example .dwg, is recorded as a failed model and is not
            // opened.
            if (fileExtension != ".rfa" && fileExtension != ".rvt")
            {
                tempResult.ErrorMessage = "File is not .rfa neither .rvt";
                tempResult.Success = false;
                result.AddModel(tempResult);
                return tempModel;
            }

            tempModel.Software = new SMSoftware();
            tempModel.Software.Name = "revit";
            
            Document doc = null;
            BasicFileInfo basicFileInfo = null;
            //ignore newer models
            try
            {
                // Reads the saved version from the file header without opening the document, so
                // files from a later Revit version can be skipped before OpenDocumentFile is
                // tried.
                basicFileInfo = BasicFileInfo.Extract(path);

                // A newer file is listed by name and sets _somethingIgnored; no failure entry is
                // added for it.
                if (basicFileInfo.IsSavedInLaterVersion)
                {
                    ignoredNewerModels.Add(tempModel.Name);
                    _somethingIgnored = true;
                    return tempModel;

                }               

                // Opens the file through the static UI application handle; every later path closes
                // it again with Close(false).
                doc = GlobalApplication.sUIApp.Application.OpenDocumentFile(path);

            }

            catch (Exception ex)
            {
                // Any exception from reading the header or opening the file becomes a failed model
                // entry that carries the exception message.
                tempResult.ErrorMessage = ex.Message;
                tempResult.Success = false;
                result.AddModel(tempResult);
                return tempModel;

            }

            BaseRevitObject obj = null;

            if (fileExtension == ".rvt")
            {

                // A project file is accepted only when exactly one qualifying object is found by
                // GetObjectsFromRVTFile; with zero or several it is logged, closed without saving
                // and returned bare.
                List<BaseRevitObject> lobjects = GetObjectsFromRVTFile(doc);

                if (lobjects.Count() != 1)
                {
                    _logger?.AddLogWarning("      " + path + " is ignored because number of instances is not 1");
                    tempResult.ErrorMessage = "ignored because number of instances is not 1";
                    tempResult.Success = false;
                    doc.Close(false);

                    return tempModel;
                }
                else { obj = lobjects.FirstOrDefault(); }

            }

            else if (fileExtension == ".rfa")
            {
                // A family file gives one object built from the family document itself.
                obj = RevitObjectFactory.MakeRevitObject(doc);
            }

            // The preview comes from the Windows shell thumbnail of the file rather than from
            // Revit, and one photo is added per scanned file.
            SMPhoto preview = GetPreview(path, obj);
            bundle.BimObject.Photos.Add(preview);
            // Adds one variant per Revit type or catalog row to the bundle, and one reference per
            // variant to this model.
            ManageVariants(obj, typeCatalog, ref bundle, ref tempModel);

            tempModel.UboKind = obj.GetUboKind();
            // The same software name and header format string are written to the model, the bundle
            // and its BimObject.
            bundle.BimObject.Software.Name = "revit";
            bundle.Software.Name = "revit";
            tempModel.Software.Version = basicFileInfo.Format;
            bundle.BimObject.Software.Version = basicFileInfo.Format;
            bundle.Software.Version = basicFileInfo.Format;
            // The document and definition ids both take the object's RvtDefinitionId; only the
            // object id uses RvtId.
            bundle.BimObject.CaoDocumentId = obj.RvtDefinitionId;
            bundle.BimObject.CaoId = obj.RvtDefinitionId;
            bundle.BimObject.CaoObjectId = obj.RvtId;
            bundle.BimObject.UboKind = obj.GetUboKind();

            // Two temporary CAD parameters are appended on each call: an empty definition entry
            // and the object's kind. A bundle filled from several files therefore gets one pair
            // per file.
            SMCaoParameter tempUBODEFINITION = new SMCaoParameter
            {
                CaoName = "revit",
                Name = "TMP_UBODEFINITION",
                Value = ""
            };

            bundle.BimObject.CaoParameters.Add(tempUBODEFINITION);

            SMCaoParameter tempUBOKIND = new SMCaoParameter
            {
                CaoName = "revit",
                Name = "TMP_UBOKIND",
                Value = obj.GetUboKind()
            };

            bundle.BimObject.CaoParameters.Add(tempUBOKIND);

            // A category gives the BuiltInCategory member name for its integer id, such as
            // OST_Walls. Without a category, GetNullCategoryName names fill patterns and line
            // styles, and any unmatched case ends as an empty string.
            if (obj.RvtCategory != null)
            {
                bundle.BimObject.CaoClassification = System.Enum.GetName(typeof(Autodesk.Revit.DB.BuiltInCategory), obj.RvtCategory.Id.IntegerValue);
            }
            else
            {
                bundle.BimObject.CaoClassification = Tools.Auxiliary.Utils.GetNullCategoryName(obj);
            }
            if (bundle.BimObject.CaoClassification == null)
            {
                bundle.BimObject.CaoClassification = "";
            }

            // The document is closed without saving, and the model entry is recorded only after
            // all bundle data has been set.
            doc.Close(false);
            result.AddModel(tempResult);
            return tempModel;
        }

        /// <summary>
        /// Turns the object's types into SMVariantV4 entries. Without a type catalog, each Revit
        /// type becomes a variant whose values come from that type's own parameters. With a
        /// catalog, each catalog row becomes a variant; parameters are still listed from the first
        /// Revit type, and any parameter named in the catalog header takes its value from the row.
        /// </summary>
        private void ManageVariants(BaseRevitObject revitObject, TypeCatalog typeCatalog, ref SMBundleV4 bundle, ref SMModel model)
        {
            List<BaseRevitVariant> typesList = revitObject.GetAvailablesTypes();
            
            //For building the properties only.
            BaseRevitVariant firstVariant = typesList.FirstOrDefault();

            List<string> list = ((typeCatalog == null) ? typesList.Select((BaseRevitVariant x) => x.Name).ToList() : typeCatalog.TypesTC.Keys.ToList());

            foreach (string variantName in list)
            {
                // A blank type name falls back to the file name without extension; for example, a
                // variant of Door.rfa with no name becomes Door.
                string name = ((!string.IsNullOrWhiteSpace(variantName)) ? variantName : Path.GetFileNameWithoutExtension(model.Name));

                SMVariantV4 tempSMVariantV4 = new SMVariantV4
                {
                    Name = name,
                    VariantValues = new List<SMVariantValueV4>()
                };

                // With a catalog, a row name need not exist as a Revit type, so parameter
                // definitions are read from the first type for every row.
                string typeName = ((typeCatalog != null) ? firstVariant.Name : variantName);

                foreach (BaseRevitParameter prop in revitObject.GetParameters(typeName))
                {
                    string value = "";
                    string displayValue = "";
                    //from typecatalog
                    if (typeCatalog != null && typeCatalog.ParametersTC.ContainsKey(prop.VelbeRexProperty.Name))
                    {
                        // The header's spec and unit are joined as ##type##unit, matching the
                        // catalog header layout after its name, to look up a ForgeTypeId.
                        var param = typeCatalog.ParametersTC[prop.VelbeRexProperty.Name];
                        string specUnitCombination = "##" + param.ParameterType + "##" + param.ParameterUnit;
                        // Commas become dots so that 2,5 parses as 2.5 in the invariant culture;
                        // the display value keeps this dotted form as well.
                        string displayValueValue = typeCatalog.TypesTC[tempSMVariantV4.Name].TypeTCValues[prop.VelbeRexProperty.Name]?.Replace(',', '.');
                        if (double.TryParse(displayValueValue, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out double numericValue))
                        {
                            ForgeTypeId requiredUnit = SharedTorveLor.Tools.Auxiliary.UnitManagerTC.GetForgeTypeIdForSpecAndUnit(specUnitCombination);
                            // The numeric value is stored in Revit internal units. For example,
                            // 1000 in millimetres becomes about 3.28 feet. If no unit matches, the
                            // raw text is kept. The converted number is written in the invariant
                            // culture.
                            value = (requiredUnit != null && requiredUnit.IsValidObject) ? UnitUtils.ConvertToInternalUnits(numericValue, requiredUnit).ToString(CultureInfo.InvariantCulture) : displayValueValue;
                        }
                        else
                        {
                            value = displayValueValue;
                        }
                        displayValue = displayValueValue;


                    }
                    //from object
                    else
                    {
                        // Parameters not named in the catalog, or all parameters when there is no
                        // catalog, use the object's own internal and display values.
                        value = prop.VelbeRexProperty.InternalValue;
                        displayValue = prop.VelbeRexProperty.DisplayValue;
                    }

                    // Server ids are left at zero and the visibility flags at null. The CAD fields
                    // carry the mapping key, parameter group, type name, both values and two
                    // custom data entries taken from the property's platform-specific data.
                    SMVariantValueV4 tempSMVariantValue = new SMVariantValueV4
                    {
                        IsDeterminedByFormula = prop.VelbeRexProperty.IsDeterminedByFormula,
                        IsReadOnly = prop.VelbeRexProperty.IsReadOnly,
                        IsPublicVisible = null,
                        IsEditorVisible = null,
                        IsTranslatable = null,
                        IsSmartDownloadAvailable = null,
                        PropertiesData = new SMVariantValueData
                        {
                            Name = prop.VelbeRexProperty.Name,
                            Type = "VELBEREX",
                            Id = 0L,
                            VelbeRexPropertyId = 0,
                            TypeId = 0,
                            EditTypeCode = ((int)prop.VelbeRexProperty.EditType),
                            DataTypeCode = ((int)prop.VelbeRexProperty.DataType),
                            DataTypeCodeAsText = ((int)prop.VelbeRexProperty.DataType).ToString(),
                            EditTypeCodeAsText = ((int)prop.VelbeRexProperty.EditType).ToString(),
                            IFC_PropertySetNames = new List<string>(),
                            IFC_Values = new List<string>(),
                            CAD_MappingKey = prop.VelbeRexProperty.MappingKey,
                            CAD_ParameterGroup = prop.RvtDefinition.ParameterGroup.ToString(),
                            CAD_ParameterTypeName = prop.VelbeRexProperty.CAOTypeName,
                            CAD_Value = value,
                            CAD_DisplayValue = displayValue,
                            SMPlatformSpecificCAOData = new SMPlatformSpecificCAOData
                            {
                                CAD_ParameterType = prop.VelbeRexProperty.PlatformSpecificCAOData.FindCustomData(ParametersMgr.sParamIsInstancePlatformSpecificCAODataName),
                                CAD_MappingType = prop.VelbeRexProperty.PlatformSpecificCAOData.FindCustomData(ParametersMgr.sParamTypePlatformSpecificCAODataName)
                            }
                        }
                    };
                    tempSMVariantV4.VariantValues.Add(tempSMVariantValue);
                }

                bundle.BimObject.Variants.Add(tempSMVariantV4);
                // The model's References list gets the variant names in the same order as the
                // bundle's variants.
                model.References.Add(tempSMVariantV4.Name);
            }
        }

        /// <summary>
        /// Depth-first over the folder tree: subfolders are processed before a folder's own files,
        /// so their bundles come first. In each folder every .txt is parsed as a type catalog, and
        /// those that parse to null are dropped. Each .rfa then gets one bundle, so bundles,
        /// objectsPaths and _results each grow by one entry per family file.
        /// </summary>
        public override void GetBundlesFromFiles(string pathOriginal, ref List<SMBundleV4> bundles, ref List<string> objectsPaths, ref List<string> ignoredNewerModels)
        {
            foreach (string innerPath in Directory.GetDirectories(pathOriginal))
            {
                this.GetBundlesFromFiles(innerPath, ref bundles, ref objectsPaths, ref ignoredNewerModels);
            }

            string[] filesInDirectory = Directory.GetFiles(pathOriginal);
            List<TypeCatalog> typeCatalogs = new List<TypeCatalog>();

            foreach (var filePath in filesInDirectory)
            {
                if (System.IO.Path.GetExtension(filePath) != ".txt") continue;
                TypeCatalog temptc = Tools.Auxiliary.Utils.TypeCatalogParser(filePath);
                if (temptc != null) { typeCatalogs.Add(temptc); }
            }
            
            foreach (string path in filesInDirectory)
            {
                if (System.IO.Path.GetExtension(path) != ".rfa") continue;
                BimObjectBUFResult result = new BimObjectBUFResult();
                // ScanObject creates the base bundle; ScanModel then fills it further and adds its
                // entry to the same result.
                SMBundleV4 bundle = ScanObject(path, result);

                bundle.Software.Name = "revit";
                bundle.BimObject.Files = new List<SMModel>();

                // Pairs a family with a catalog parsed from a .txt of the same base name in the
                // same folder, for example Door.rfa with Door.txt.
                var typecatalog = typeCatalogs.FirstOrDefault(x => x.Name == Path.GetFileNameWithoutExtension(path));

                SMModel model = ScanModel(path, ref result, ModeBUF.OnlyRecursiveModels, typecatalog, ref bundle, ref ignoredNewerModels);

                // A matched catalog's .txt is attached to the model as a Base64 complement; its
                // path is rebuilt from the .rfa path, which names the file the catalog came from.
                if (typecatalog != null)
                {
                    SMModelComplement tempComplement = new SMModelComplement
                    {
                        Name = Path.GetFileNameWithoutExtension(path) + ".txt",
                        Content = Convert.ToBase64String(File.ReadAllBytes(System.IO.Path.ChangeExtension(path, ".txt"))),
                        Type = "Include"
                    };
                    model.Complements.Add(tempComplement);
                }
                bundle.BimObject.Files.Add(model);
                bundles.Add(bundle);
                objectsPaths.Add(path);
                _results.Add(result);


            }
        }

        /// <summary>
        /// Scans every file directly inside path, without subfolders, into models that share one
        /// bundle and one result. _somethingIgnored is reset first so it reflects only this folder.
        /// An empty folder gets one placeholder variant, REF 1, with no values.
        /// </summary>
        public override List<SMModel> ScanModels(SMBundleV4 bundle, string path, BimObjectBUFResult result, ref List<string> ignoredNewerModels)
        {
            var results = new List<SMModel>();
            var files = Directory.GetFiles(path);
            _somethingIgnored = false;
            string[] complementExtensions = new string[3] { ".zip", ".adsklib", ".txt" };

            if (!files.Any())
            {
                bundle.BimObject.Variants.Add(new SMVariantV4() { Name = "REF 1", VariantValues = new List<SMVariantValueV4>() });
            }

            foreach (string file in files)
            {
                _logger?.AddLogMessage($"      {file}");
                SMModel model = ScanModel(file, ref result, ModeBUF.AllMediaFromStructuredFolders, typeCatalog: null, ref bundle, ref ignoredNewerModels);
                string extension = System.IO.Path.GetExtension(file);
                
                // Each model's complements are rebuilt from the folder listing, so every .zip,
                // .adsklib and .txt file is attached to every model, including the models made for
                // those same files.
                model.Complements = new List<SMModelComplement>();
               
                string[] filesInFolder = Directory.GetFiles(path);
                
                foreach (string fileInFolder in filesInFolder)
                {
                    string extensionFile = System.IO.Path.GetExtension(fileInFolder);

                    if (complementExtensions.Contains(extensionFile))
                    {

                        var complement = new SMModelComplement()
                        {
                            Name = System.IO.Path.GetFileName(fileInFolder),
                            Type = "Include",
                            Content = Convert.ToBase64String(System.IO.File.ReadAllBytes(fileInFolder))
                        };
                        model.Complements.Add(complement);
                    }
                }
                results.Add(model);
            }
            return results;
        }

        /// <summary>
        /// Writes the ids from the upload response back into each .rfa or .rvt file in the Models
        /// subfolder of path; a plain file path or a missing Models folder does nothing. Files of a
        /// later version, or files that fail to open, are skipped without any record. For each
        /// remaining file, one transaction sets the object-level parameters and then the id of each
        /// matching variant.
        /// </summary>
        public override void InsertVelbeRexIds(BundleResponse response, string path, BimObjectBUFResult result)
        {
            // File.GetAttributes accepts both files and folders; only a folder goes on.
            if (!File.GetAttributes(path).HasFlag(FileAttributes.Directory)) return;
            string modelsPath = System.IO.Path.Combine(path, "Models");

            if (!Directory.Exists(modelsPath))
            {
                return;
            }

            var files = Directory.GetFiles(modelsPath);
            bool anyRejected = false;

            foreach (string file in files)
            {
                _logger?.AddLogMessage($"      {file}");

                string extension = System.IO.Path.GetExtension(file);
                if (extension != ".rfa" && extension != ".rvt") continue;

                Document doc = null;
                try
                {
                    BasicFileInfo basicFileInfo = BasicFileInfo.Extract(file);
                    if (basicFileInfo.IsSavedInLaterVersion)
                    {
                        continue;
                    }
                    doc = GlobalApplication.sUIApp.Application.OpenDocumentFile(file);
                }
                catch (Exception)
                {
                    continue;

                }

                BaseRevitObject obj = null;

                if (extension == ".rvt")
                {
                    List<BaseRevitObject> lobjects = GetObjectsFromRVTFile(doc);

                    // A project file without exactly one qualifying object marks result as failed
                    // and is closed unsaved, and the flag keeps later files from setting Success
                    // back to true.
                    if (lobjects.Count() != 1)
                    {
                        doc.Close(false);
                        result.Success = false;
                        anyRejected = true;
                        continue;
                    }
                    obj = lobjects.FirstOrDefault();

                }

                else if (extension == ".rfa")
                {
                    obj = RevitObjectFactory.MakeRevitObject(doc);
                }

                List<BaseRevitVariant> typesList = obj.GetAvailablesTypes();

                // Success is set for each file and stays false once a project file has been
                // rejected.
                result.Success = !anyRejected;
                try
                {
                    using (Transaction t = new Transaction(doc))
                    {
                        t.Start("Adding BIM&CO IDs");
                        SharedParameterMgr.FindOrCreateStandardParameter(doc.Application, VelbeRexDefaultParameter.sObjectIdParameter, response.BimObjectId.ToString(), obj);
                        SharedParameterMgr.FindOrCreateStandardParameter(doc.Application, VelbeRexDefaultParameter.sObjectVersionParameter, response.Revision.Number, obj);
                        // Only the first model id in the response is written.
                        SharedParameterMgr.FindOrCreateStandardParameter(doc.Application, VelbeRexDefaultParameter.sModelIdParameter, response.Models.FirstOrDefault().ModelId.ToString(), obj);

                        // The object-level variant id parameter is created empty; ids for each
                        // type are set in the loop below.
                        SharedParameterMgr.FindOrCreateStandardParameter(doc.Application, VelbeRexDefaultParameter.sVariantIdParameter, "", obj);

                        foreach (VariantDetail variantDetail in response.Variants)
                        {
                            // Only variants whose value names an existing type are written; others
                            // are skipped without notice.
                            if (typesList.Any(v => v.Name == variantDetail.VariantValue))
                            {
                                if (extension == ".rfa")
                                {
                                    // In a family, the matching type is made current before the
                                    // identifier call with no element, so each such call runs with
                                    // a different current type.
                                    foreach (FamilyType famType in doc.FamilyManager.Types)
                                    {
                                        if (famType.Name == variantDetail.VariantValue)
                                        {
                                            doc.FamilyManager.CurrentType = famType;
                                            SharedParameterMgr.AddOrUpdateBACIdentifier(doc, "BC_VARIANT_ID", variantDetail.VariantId.ToString(), null);
                                            break;
                                        }
                                    }
                                }
                                else if (extension == ".rvt")
                                {
                                    if (obj.RvtCategory != null)
                                    {
                                        // The category id is turned back into a BuiltInCategory by
                                        // parsing its string form. The first element type of that
                                        // category with the variant's name then receives all four
                                        // identifiers.
                                        BuiltInCategory catType = (Autodesk.Revit.DB.BuiltInCategory)Enum.Parse(typeof(Autodesk.Revit.DB.BuiltInCategory), obj.RvtCategory.Id.ToString());
                                        ElementType objType = new FilteredElementCollector(doc).OfCategory(catType).WhereElementIsElementType().Select(e => e as ElementType).FirstOrDefault(e => e.Name == variantDetail.VariantValue);
                                        SharedParameterMgr.AddOrUpdateBACIdentifier(doc, "BC_VARIANT_ID", variantDetail.VariantId.ToString(), objType);
                                        SharedParameterMgr.AddOrUpdateBACIdentifier(doc, "BC_OBJECT_ID", response.BimObjectId.ToString(), objType);
                                        SharedParameterMgr.AddOrUpdateBACIdentifier(doc, "BC_OBJECT_VERSION", response.Revision.Number, objType);
                                        SharedParameterMgr.AddOrUpdateBACIdentifier(doc, "BC_MODEL_ID", response.Models.FirstOrDefault().ModelId.ToString(), objType);
                                    }
                                }
                            }
                        }
                        // Commit is reached only when every write succeeds; on an exception it is
                        // skipped, and the Revit transaction rolls back when it is disposed.
                        t.Commit();
                    }

                }
                catch (Exception e)
                {
                    TaskDialog.Show("ERROR MESSAGES", e.Message);
                }
                finally
                {
                    // Runs after both success and error, using the parameterless Close instead of
                    // the Close(false) used when a file is rejected.
                    doc.Close();
                }
            }
        }

        /// <summary>
        /// Keeps objects whose category is a model category, is not listed in
        /// OSTEnum.ViewsElements, is not OST_Materials, and has exactly one instance. Objects with
        /// no category are dropped, and the callers accept a file only when one object passes.
        /// </summary>
        private List<BaseRevitObject> GetObjectsFromRVTFile(Document doc)
        {
            List<BaseRevitObject> objects = RevitObjectFactory.MakeRevitObjects(doc).Where(obj =>
            {
                if (obj.RvtCategory != null && obj.RvtCategory.CategoryType == CategoryType.Model)
                {
                    if (!Tools.Auxiliary.OSTEnum.ViewsElements.Contains(((BuiltInCategory)obj.RvtCategory.Id.IntegerValue).ToString()) && ((BuiltInCategory)obj.RvtCategory.Id.IntegerValue).ToString() != "OST_Materials")
                    {
                        return (obj.RvtInstancesIds.Count() == 1);

                    }
                }
                return false;
            }).ToList();

            return objects;
        }

        /// <summary>
        /// Reads the Windows shell thumbnail of the file, encodes the bitmap as JPEG in memory and
        /// stores the bytes as Base64 under the file's base name plus .png.
        /// </summary>
        private SMPhoto GetPreview(string modFile, BaseRevitObject revitObject)
        {

            SMPhoto tempPhoto = new SMPhoto();
            tempPhoto.Name = Path.GetFileNameWithoutExtension(modFile) + ".png";
            tempPhoto.Content = "";
            System.Drawing.Bitmap bitmapThumb = ShellFile.FromFilePath(modFile).Thumbnail.Bitmap;

            using (MemoryStream ms = new MemoryStream())
            {
                bitmapThumb.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                tempPhoto.Content = Convert.ToBase64String(ms.ToArray());
             }
            
            tempPhoto.Type = "Include";
            return tempPhoto;
        }

    }
}
