/*
 * Prepares the parameter export of a family. It loads the family into a new imperial project,
 * places instances of its types and registers that project. Through the ref arguments it reports
 * the XML path, the project's document id and a placed instance's id. The XML file itself is not
 * written here: Run only recreates the "param" folder and computes the path. Failure and dialog
 * handlers are attached first, and the finally block writes the log and version files with the
 * status and elapsed time.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Xml.Serialization;
using System.Diagnostics;
using Autodesk.Revit.DB.Structure;
using VelbeRex.Revit.Addin.Tools;
using VelbeRex.Revit.Addin.Tools.Auxiliary;

namespace VelbeRex.Revit.Addin
{
    class GenerateParam
    {
        public void Run(UIApplication inApplication, BaseRevitObject inRevitObject, BACObjectCreation inObject, BACCallback.DownloadType inDownloadType, string inDefaultSPFilePath,
            string inUnknownSPFilePath, GenerateExportTools generateExportTools, ref string inOutFilePath, ref string inOutDocumentId, ref string inOutObjectId)
        {
            Stopwatch lTimer = new Stopwatch();
            lTimer.Start();

            // Attached before any document work, so that failures and dialogs raised while the
            // family is loaded and placed are logged and answered.
            inApplication.Application.FailuresProcessing += generateExportTools.TemporaryFailureProcessor;
            inApplication.DialogBoxShowing += generateExportTools.TemporaryDialogBoxShowingManager;

            string lRvtCategoryName = String.Empty;
            try
            {
                string lExportFormat = inObject.CustomData.FindCustomData("ExportFormat");
                string lExportVariant = inObject.CustomData.FindCustomData("ExportVariant");
                string lExportFolder = inObject.CustomData.FindCustomData("ExportFolder");
                string lExportFileName = inObject.CustomData.FindCustomData("ExportFileName");
                // An empty ExportFileName falls back to the model id, which then names both the
                // log and the XML file.
                if (lExportFileName == "")
                    lExportFileName = inObject.BACModelId;

                // Both values are required. The exception thrown here is turned into status
                // ERROR_OTHER by the catch below.
                if (lExportFolder == "" || lExportFormat == "")
                    throw new Exception("GenerateParam::Run : ExportFormat and/or ExportFolder are empty. We cannot export.");

                // For example, ExportFolder "C:/out" with the name "chair" gives the log
                // C:/out/chair.log, the version file C:/out/chair.ver and the XML path
                // C:/out/param/chair.xml.
                generateExportTools.Filename = System.IO.Path.Combine(lExportFolder, lExportFileName + GenerateExportTools.LOG_FILE);
                lRvtCategoryName = inRevitObject.RvtCategory == null ? Utils.GetNullCategoryName(inRevitObject) : inRevitObject.RvtCategory.Name;

                Document lTemporaryDocument = inApplication.Application.NewProjectDocument(UnitSystem.Imperial);

                // inRevitObject must be an RFAFamilyRevitObject. For any other type the cast gives
                // null, and the exception from the next line ends in the catch as ERROR_OTHER.
                RFAFamilyRevitObject lRvtObject = inRevitObject as RFAFamilyRevitObject;
                FamilyInstance instance = null;
                Family lFamily = lRvtObject.RvtDocument.LoadFamily(lTemporaryDocument);
                instance = GetInstance(lTemporaryDocument, lFamily);
                GlobalApplication.sDocManager.DocumentOpened(lTemporaryDocument, false);

                string lFileExtension = ".xml";
                string tmpFullpathFolder = System.IO.Path.Combine(lExportFolder, GenerateExportTools.EXPORT_PARAM);
                try
                {
                    // Recreates the folder empty, deleting any earlier contents. Errors here are
                    // ignored, so a failure to delete or create the folder does not stop the run.
                    if (System.IO.Directory.Exists(tmpFullpathFolder))
                        System.IO.Directory.Delete(tmpFullpathFolder, true);
                    System.IO.Directory.CreateDirectory(tmpFullpathFolder);
                }
                catch (System.Exception)
                {
                }

                inOutFilePath = System.IO.Path.Combine(tmpFullpathFolder, lExportFileName + lFileExtension);
                inOutDocumentId = RevitDocumentManager.GetDocumentId(lTemporaryDocument);
                // When no instance was placed, the object id keeps the value passed in.
                if (instance != null)
                    inOutObjectId = instance.Id.ToString();

                generateExportTools.Status = GenerateExportTools.SUCCESS;
                generateExportTools.AddLogMessage(GenerateExportTools.SUCCESS_MSG + lExportFileName + lFileExtension);
            }
            catch (Exception e)
            {
                generateExportTools.AddLogMessage(e.ToString());
                generateExportTools.Status = GenerateExportTools.ERROR_OTHER;
            }
            finally
            {
                lTimer.Stop();
                TimeSpan ts = lTimer.Elapsed;
                // Formats the time as hours:minutes:seconds.hundredths. For example, 1 min 3.456 s
                // gives "00:01:03.45", because 456 / 10 truncates to 45.
                string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
                generateExportTools.AddLogMessage("Elapsed time for this operation : " + elapsedTime);
                generateExportTools.WriteLogFile();
                generateExportTools.WriteVersion(inApplication.Application.VersionNumber, lRvtCategoryName);
            }
        }

        /// <summary>
        /// Inside a committed transaction, places one instance of every type of the loaded family,
        /// activating inactive types first. All instances go at the origin, since x and y stay 0.
        /// Returns the instance placed last, or null when the family has no types.
        /// </summary>
        private FamilyInstance GetInstance(Document rvtDocument, Family family)
        {
            try
            {
                FamilyInstance instance = null;
                using (BACTransaction lTransaction = new BACTransaction(rvtDocument, "Generate param", true))
                {
                    lTransaction.Start();
                    ISet<ElementId> familySymbolIds = family.GetFamilySymbolIds();
                    double x = 0;
                    double y = 0;
                    foreach (ElementId familySymbolId in familySymbolIds)
                    {
                        FamilySymbol symbol = family.Document.GetElement(familySymbolId) as FamilySymbol;
                        XYZ insertPoint = new XYZ(x, y, 0);
                        if (!symbol.IsActive)
                            symbol.Activate();
                        instance = rvtDocument.Create.NewFamilyInstance(insertPoint, symbol, StructuralType.NonStructural);
                    }
                    lTransaction.Commit();
                    return instance;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
