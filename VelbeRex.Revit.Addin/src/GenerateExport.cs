/*
 * Drives the export of one Revit family into one or more formats. RunExport reads its settings
 * from the object's custom data, checks them, synchronizes the family through SmartDownload.Apply,
 * and chooses which types to export. For each type it makes that type current and calls the
 * exporter for each requested format. Every outcome goes to the GenerateExportTools log: any
 * exception is caught, logged and turned into ERROR_OTHER, and the finally block closes the
 * object, records the elapsed time, and writes the log and version files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using VelbeRex.Revit.Addin.Tools.Auxiliary;

namespace VelbeRex.Revit.Addin
{
    class GenerateExport
    {
        public void RunExport(
            UIApplication uiApp,
            BaseRevitObject inRevitObject,
            BACObjectCreation inObject,
            BACCallback.DownloadType inDownloadType,
            string inDefaultSPFilePath,
            string inUnknownSPFilePath,
            GenerateExportTools generateExportTools)
        {
            Stopwatch exportStopWatch = new Stopwatch();
            exportStopWatch.Start();
            try
            {
                // Missing custom-data keys are turned into empty strings, so the checks below
                // compare against "" only.
                var exportFormats = inObject.CustomData.FindCustomData("ExportFormat");
                if (exportFormats == null)
                    exportFormats = "";

                string exportVariant = inObject.CustomData.FindCustomData("ExportVariant");
                if (exportVariant == null)
                    exportVariant = "";

                string lExportFolder = inObject.CustomData.FindCustomData("ExportFolder");
                if (lExportFolder == null)
                    lExportFolder = "";

                string useVariantName = inObject.CustomData.FindCustomData("UseVariantName");
                if (useVariantName == null)
                    useVariantName = "";

                string sPreviewVisibility = inObject.CustomData.FindCustomData("PreviewVisibility");
                if (sPreviewVisibility == null)
                    sPreviewVisibility = "";

                bool previewVisibility = true;
                // Any non-empty value other than a case-insensitive "false" means true, so "yes"
                // enables preview visibility and "" disables it.
                if (sPreviewVisibility == "" || sPreviewVisibility.ToLower () == "false")
                {
                    previewVisibility = false;                
                }

                string lExportFileName = inObject.CustomData.FindCustomData("ExportFileName");
                if (lExportFileName == null)
                    lExportFileName = "";

                if (lExportFileName == "")
                {
                    // Defaults to the model file name, so a ModelPath ending in Door.rfa gives
                    // Door.
                    lExportFileName = Path.GetFileNameWithoutExtension(inObject.ModelPath);
                }

                // This is thrown before the log path is assigned below, so WriteLogFile in the
                // finally block uses whatever Filename generateExportTools already held.
                if (lExportFolder == "" || exportFormats == "")
                    throw new Exception("GenerateExport::RunExport : ExportFormat and/or ExportFolder are empty. We cannot export.");

                bool isLocalExport = IsLocalExport(lExportFolder);
                if (isLocalExport)
                {
                    // Local exports go into a subfolder named after the model id and file name, so
                    // id 42 and Door give 42_Door; CreateDirectory does nothing if the folder
                    // already exists.
                    lExportFolder = Path.Combine(lExportFolder, string.Format("{0}_{1}", inObject.BACModelId, lExportFileName));
                    Directory.CreateDirectory(lExportFolder);
                }

                //Report part
                generateExportTools.Filename = Path.Combine(lExportFolder, lExportFileName + ".log");

                string modelFilePath = inObject.ModelPath;

                // Only .rvt and .rfa paths pass, compared without case.
                if (!IsFileAcceptable(modelFilePath))
                    throw new Exception("GenerateExport::RunExport : Input Model file is not compatible with our export code.");

                RFAFamilyRevitObject lFamilyData = inRevitObject as RFAFamilyRevitObject;
                // Only a loadable family passes; a system family or any other BaseRevitObject
                // subtype is rejected.
                if (inRevitObject.IsSystemFamily || lFamilyData == null)
                {
                    throw new Exception("GenerateExport::RunExport : Input Model file is not a Revit family.");
                }

                // A failed synchronization aborts the run before any type is touched.
                if (!SmartDownload.Apply(uiApp.Application, inRevitObject, inObject, inDownloadType, generateExportTools, inDefaultSPFilePath, inUnknownSPFilePath, false, false))
                {
                    throw new Exception("GenerateExport::RunExport : We cannot synchronize the model.");
                }

                List<BaseRevitVariant> ModelVariant = new List<BaseRevitVariant>();
                if (inRevitObject != null)
                {
                    // For "param" the family's current type is exported, whatever ExportVariant
                    // says.
                    if (exportFormats == "param")
                    {
                        //export current variant, we don't care about variant transmitted by the caller
                        exportVariant = inRevitObject.CurrentType.Name;
                    }

                    if (!exportVariant.Equals(""))
                    {
                        // Matching is by exact name; an unknown name is logged as a warning and
                        // the current type is exported instead.
                        BaseRevitVariant variant = inRevitObject.GetAvailablesTypes().Find(x => x.Name == exportVariant);
                        if (variant == null)
                        {
                            generateExportTools.AddLogMessage("Warning : \"" + exportVariant + "\" does'nt exist in this object. We export object's current variant.");
                            variant = inRevitObject.CurrentType;
                        }

                        if (variant != null)
                        {
                            ModelVariant.Add(variant);
                        }
                    }
                    else
                    {
                        // Adding types to list
                        ModelVariant = inRevitObject.GetAvailablesTypes();
                    }
                }

                //Preload types
                foreach (BaseRevitVariant variant in ModelVariant)
                {
                    // Each type is made current once, in its own committed transaction, before any
                    // export, with failures ignored; the loop below sets the types again and
                    // treats failure as fatal.
                    if (variant != null && variant is RFAFamilyRevitVariant)
                    {
                        using (Transaction rvtTransaction = new Transaction(lFamilyData.RvtDocument))
                        {
                            rvtTransaction.Start("GenerateExport : Preload types");
                            try
                            {
                                lFamilyData.RvtDocument.FamilyManager.CurrentType = (variant as RFAFamilyRevitVariant).mRvtFamilyType;
                            }
                            catch (Exception)
                            {

                            }
                            rvtTransaction.Commit();
                        }
                    }
                }

                foreach (BaseRevitVariant variant in ModelVariant)
                {
                    // Variants that are not RFAFamilyRevitVariant are skipped without a log entry.
                    if (variant != null && variant is RFAFamilyRevitVariant)
                    {
                        using (Transaction rvtTransaction = new Transaction(lFamilyData.RvtDocument))
                        {
                            rvtTransaction.Start("GenerateExport : Changed the current Family type");
                            try
                            {
                                lFamilyData.RvtDocument.FamilyManager.CurrentType = (variant as RFAFamilyRevitVariant).mRvtFamilyType;
                            }
                            catch (Exception e)
                            {
                                // The type name and Revit's message reach the log through the
                                // outer catch, which ends the whole run, so later types are not
                                // exported.
                                throw new Exception("GenerateExport::RunExport : Cannot set current type \"" + variant.Name + "\" : " + e.Message);
                            }
                            rvtTransaction.Commit();
                        }

                        string fileName = variant.VelbeRexId;
                        // Local exports and named-variant requests use the variant name, cleaned
                        // for file names; otherwise the VelbeRex id is used when present.
                        if (useVariantName == "true" || isLocalExport || string.IsNullOrEmpty(fileName))
                        {
                            fileName = Utils.ReplaceInvalidFileNameChars(variant.Name);
                        }

                        // Formats are separated by '&' and matched exactly, dot included, so
                        // ".obj&.dwg" runs the OBJ exporter and then the DWG exporter for each
                        // type. An unmatched entry throws and stops the remaining exports, and
                        // files already written stay in place.
                        foreach (string format in exportFormats.Split('&'))
                            switch (format)
                            {
                                case ".obj":
                                    GenerateObj gObj = new GenerateObj();
                                    gObj.Export(lFamilyData.RvtDocument, lExportFolder, fileName, ref generateExportTools, previewVisibility);
                                    break;
                                case ".ifc":
                                    GenerateIfc gIfc = new GenerateIfc();
                                    gIfc.Export(uiApp, lFamilyData.RvtDocument, lExportFolder, fileName, ref generateExportTools, modelFilePath, previewVisibility);
                                    break;
                                case ".sat":
                                    GenerateSat gSat = new GenerateSat();
                                    gSat.Export(uiApp, lFamilyData.RvtDocument, lExportFolder, fileName, ref generateExportTools, previewVisibility);
                                    break;
                                case ".dwg":
                                    GenerateDwg lDwg = new GenerateDwg();
                                    lDwg.Export(uiApp, lFamilyData.RvtDocument, lExportFolder, fileName, ref generateExportTools, previewVisibility);
                                    break;
                                default:
                                    throw new Exception("GenerateExport::RunExport : Unknown/unmanaged export format : " + exportFormats);
                            }
                    }
                }

                // SUCCESS means the loop finished; individual exporters can still set
                // mHasFailures, which suppresses the success message.
                generateExportTools.Status = GenerateExportTools.SUCCESS;

                if (!generateExportTools.mHasFailures)
                {
                    // The message joins the file name and the raw format list, so Door and
                    // ".obj&.dwg" give Door.obj&.dwg.
                    generateExportTools.AddLogMessage("Successfull conversion of : " + lExportFileName + exportFormats);
                }
            }
            catch (Exception e)
            {
                // Any exception, including those from the exporters, ends here, and the status
                // becomes ERROR_OTHER even if the loop had partly run.
                generateExportTools.AddLogMessage(e.Message);
                generateExportTools.Status = GenerateExportTools.ERROR_OTHER;
            }
            finally
            {
                // Close runs on every path, including after a validation failure.
                inRevitObject.Close();
                exportStopWatch.Stop();
                TimeSpan ts = exportStopWatch.Elapsed;
                // Elapsed time prints as hours, minutes, seconds and hundredths, so 65.437 s gives
                // 00:01:05.43.
                string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
                generateExportTools.AddLogMessage("Elapsed time for this operation : " + elapsedTime);
                generateExportTools.WriteLogFile();
                generateExportTools.WriteVersion(uiApp.Application.VersionNumber, inObject.Category);
            }
        }

        /// <summary>
        /// Check the file path
        /// </summary>
        /// <param name="inFilePath"></param>
        /// <returns> if the file is acceptable </returns>
        private bool IsFileAcceptable(string inFilePath)
        {
            bool isValid = false;

            List<string> validExtensions = new List<string>();
            validExtensions.Add(".rvt");
            validExtensions.Add(".rfa");

            // Path.GetExtension gives "" for a path without an extension, which matches neither
            // entry, so "Door.RFA" passes and "Door" fails.
            string extension = Path.GetExtension(inFilePath);

            foreach (string validExtension in validExtensions)
                if (extension.Equals(validExtension, StringComparison.OrdinalIgnoreCase))
                {
                    isValid = true;
                    break;
                }

            return isValid;
        }

        private bool IsLocalExport(string exportFolderName)
        {
            // The folder counts as local unless its last '/'-separated segment is all digits. So
            // "exports/12345" is not local, "C:\Out" is local, and so is "C:\exports\123", since
            // backslashes are not split. A value made only of slashes leaves no segment, and All
            // then throws on the null.
            return !exportFolderName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault().All(Char.IsDigit);
        }
    }
}
