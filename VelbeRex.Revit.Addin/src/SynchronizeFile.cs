/*
 * Exports one downloaded object as a Revit file into a "sync" subfolder of the requested export
 * folder and records the outcome through GenerateExportTools. Run reads its settings from the
 * object's custom data, lets SmartDownload.Apply prepare the object, then saves it either directly
 * or, for system families, by copying its elements into a fresh project through
 * SaveSystemFamilyFile. The failure and dialog handlers from GenerateExportTools are attached only
 * while Run executes, and the log, elapsed time and version are written whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using VelbeRex.Revit.Addin.Tools;
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using DB = Autodesk.Revit.DB;

namespace VelbeRex.Revit.Addin
{
    class SynchronizeFile
    {
        /// <summary>
        /// Status ends as SUCCESS, ERROR_SMARTDOWNLOAD_FAILED or ERROR_OTHER; exceptions do not
        /// leave Run, they become log entries.
        /// </summary>
        public void Run(Autodesk.Revit.UI.UIApplication uiApp, BaseRevitObject revitObject, BACObjectCreation inObject, BACCallback.DownloadType inDownloadType, string inDefaultSPFilePath, string inUnknownSPFilePath, GenerateExportTools generateExportTools)
        {
            var stopWatch = new Stopwatch();
            // start the time measurement
            stopWatch.Start();
            // The handlers are attached before the try, so the finally block can always detach
            // them.
            uiApp.Application.FailuresProcessing += generateExportTools.TemporaryFailureProcessor;
            uiApp.DialogBoxShowing += generateExportTools.TemporaryDialogBoxShowingManager;

            // Declared outside the try so the finally block can pass it to WriteVersion even if
            // Run failed before the category was read; it stays empty then.
            var categoryName = "";

            try
            {
                var exportFormat = inObject.CustomData.FindCustomData("ExportFormat");
                var exportVariant = inObject.CustomData.FindCustomData("ExportVariant");
                var exportFolder = inObject.CustomData.FindCustomData("ExportFolder");
                var exportFilename = inObject.CustomData.FindCustomData("ExportFileName");
                
                // default name
                if (exportFilename == "")
                {
                    // Example: a ModelPath ending in Door.rfa gives the name Door.
                    exportFilename = Path.GetFileNameWithoutExtension(inObject.ModelPath);
                }

                // The file name has a default but the folder and format do not; an empty one
                // raises an exception that the outer catch turns into ERROR_OTHER.
                if (exportFolder == "" || exportFormat == "")
                {
                    throw new Exception("Synchronize::Run : ExportFormat and/or ExportFolder are empty. We cannot export.");
                }

                //Set to the log path
                generateExportTools.Filename = Path.Combine(exportFolder, exportFilename + ".log");
                // A null category falls back to Utils.GetNullCategoryName.
                categoryName = (revitObject.RvtCategory == null ? Utils.GetNullCategoryName(revitObject) : revitObject.RvtCategory.Name);

                if (SmartDownload.Apply(uiApp.Application, revitObject, inObject, inDownloadType, generateExportTools, inDefaultSPFilePath, inUnknownSPFilePath, false, false))
                {
                    //Create sync directory
                    var tempExportFolder = Path.Combine(exportFolder, "sync");
                    try
                    {
                        // Any earlier sync folder is deleted with its contents so it holds only
                        // this export; errors here are ignored and Run goes on to the save.
                        if (Directory.Exists(tempExportFolder))
                        {
                            Directory.Delete(tempExportFolder, true);
                        }
                        Directory.CreateDirectory(tempExportFolder);
                    }
                    catch (Exception)
                    {
                        // nothing to do
                    }

                    // The saved copy keeps the source model's extension under the export file
                    // name. Example: ExportFileName Wall and a .rfa model give sync/Wall.rfa.
                    var ext = Path.GetExtension(inObject.ModelPath);
                    var tempGeneratedMedia = Path.Combine(tempExportFolder, exportFilename + ext);
                    // System families are written through a new project document, the others
                    // through their own Save.
                    if (revitObject.IsSystemFamily)
                    {
                        if (!SaveSystemFamilyFile(uiApp, revitObject as DefaultSystemFamilyRevitObject, inObject, tempGeneratedMedia))
                        {
                            throw new Exception("Synchronize::Run : Saving the system family file failed for object " + inObject.ModelPath);
                        }
                    }
                    else
                    {
                        revitObject.Save(tempGeneratedMedia);
                    }

                    // The object is closed only after a successful save; an exception before this
                    // line leaves it open.
                    revitObject.Close();
                    generateExportTools.Status = GenerateExportTools.SUCCESS;
                    generateExportTools.AddLogMessage("Successfull conversion of : " + exportFilename + ext);
                }
                else
                {
                    generateExportTools.Status = GenerateExportTools.ERROR_SMARTDOWNLOAD_FAILED;
                    generateExportTools.AddLogMessage("Smart download failed for object " + inObject.ModelPath);
                }
            }
            catch (Exception ex)
            {
                generateExportTools.AddLogMessage(ex.ToString());
                generateExportTools.Status = GenerateExportTools.ERROR_OTHER;
            }
            finally
            {
                uiApp.Application.FailuresProcessing -= generateExportTools.TemporaryFailureProcessor;
                uiApp.DialogBoxShowing -= generateExportTools.TemporaryDialogBoxShowingManager;
                // time measurement complete
                stopWatch.Stop();
                // get the elapsed time as a TimeSpan value
                var ts = stopWatch.Elapsed;
                // Example: 1 h 2 min 3.456 s prints as 01:02:03.45, the last field being
                // hundredths taken from Milliseconds / 10.
                const string time = "{0:00}:{1:00}:{2:00}.{3:00}";
                // format and display the TimeSpan value
                string elapsedTime = string.Format(time,
                    ts.Hours, ts.Minutes, ts.Seconds,
                    ts.Milliseconds / 10);
                generateExportTools.AddLogMessage("Elapsed time for this operation : " + elapsedTime);
                // Log and version are written in finally, so a failed export still leaves a
                // record.
                generateExportTools.WriteLogFile();
                generateExportTools.WriteVersion(uiApp.Application.VersionNumber, categoryName);
            }
        }

        /// <summary>
        /// Copies the system family type and/or element into a new blank project and saves it to
        /// inModelPath. It returns false when creating, copying, committing or saving throws; the
        /// InvalidOperationException with which Revit closes this document itself is swallowed.
        /// </summary>
        public bool SaveSystemFamilyFile(Autodesk.Revit.UI.UIApplication uiApp, DefaultSystemFamilyRevitObject inRevitSystemFamily, BACObjectCreation inObject, string inModelPath)
        {
            bool retval = true;
            try
            {
                // The target is a new project in imperial units; it is changed only inside the
                // transaction t.
                var newDoc = uiApp.Application.NewProjectDocument(DB.UnitSystem.Imperial);
                var t = new BACTransaction(newDoc, "VelbeRex generate system family drafter element", true);
                t.Start();

                var allEltIds = new List<DB.ElementId>();
                var allTypeNames = new List<string>(); // type names are surely redundant, because probably there is only one type anyway

                // The type id, when present, is added first and the element id second; the
                // category rules below depend on this order.
                if (inRevitSystemFamily.mRvtSystemFamilyElementType != null)
                {
                    allEltIds.Add(inRevitSystemFamily.mRvtSystemFamilyElementType.Id);
                    allTypeNames.Add(inRevitSystemFamily.mRvtSystemFamilyElementType.Name);
                }
                if (inRevitSystemFamily.mRvtSystemFamilyElement != null)
                {
                    allEltIds.Add(inRevitSystemFamily.mRvtSystemFamilyElement.Id);
                }

                //Copy element to the opened document
                var copyOptions = new DB.CopyPasteOptions();
                // Revit asks this handler when a copied type name already exists in newDoc.
                copyOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                var category = inObject.Category;
                // With both ids present, an MEP category drops the first id (the type) and copies
                // only the element, while a host category drops the last id (the element) and
                // copies only the type. Example: [typeId, eltId] becomes [eltId] or [typeId].
                var multipleElement = allEltIds.Count > 1;

                // for pipes and conduits, remove the material, to avoid problems later
                if (OSTEnum.MEPFamilies.Contains(category) && multipleElement)
                {
                    allEltIds.RemoveAt(0);
                }
                else if (OSTEnum.hostFamilies.Contains(category) && multipleElement)
                {
                    allEltIds.RemoveAt(allEltIds.Count - 1);
                }

                // Copies into newDoc with the identity transform, so the copies keep their source
                // positions.
                var newEltIds = DB.ElementTransformUtils.CopyElements(inRevitSystemFamily.RvtDocument, allEltIds, newDoc, DB.Transform.Identity, copyOptions);

                DB.ElementId theNewTypeId = null;
                // Picks a copied element type whose name matches a source type name; if several
                // match the last one wins, and if none does theNewTypeId stays null and no type is
                // changed.
                foreach (var newId in newEltIds)
                {
                    var n = newDoc.GetElement(newId) as DB.ElementType;
                    if (n != null)
                    {
                        if (allTypeNames.Contains(n.Name))
                        {
                            theNewTypeId = newId;
                        }
                    }
                }
                if (theNewTypeId != null)
                {
                    // Each copied non-type element is switched to that type; type elements are
                    // skipped.
                    foreach (var newEltId in newEltIds)
                    {
                        var newElt = newDoc.GetElement(newEltId);
                        if (newElt != null)
                        {
                            if (!(newElt is DB.ElementType))
                            {
                                newElt.ChangeTypeId(theNewTypeId);
                            }
                        }
                    }
                }

                // Changes are committed before SaveAs; an exception up to here skips the save and
                // makes the method return false.
                t.Commit();

                try
                {
                    // OverwriteExistingFile lets a file already at inModelPath be replaced.
                    newDoc.SaveAs(inModelPath, new Autodesk.Revit.DB.SaveAsOptions() { OverwriteExistingFile = true });
                    newDoc.Close(false);
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                    // This is the normal way the system families document closes itself
                    // and there is no reason to provide feedback to the user
                }
                catch
                {
                    // The save failed: report it and release the document
                    retval = false;
                    // The document is closed without saving after a failed save.
                    newDoc.Close(false);
                }
            }
            catch (Exception )
            {
                // Any failure before or during the copy yields false.
                retval = false;
            }
            return retval;
        }
    }
}
