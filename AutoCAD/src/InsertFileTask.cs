/*
 * Handles a finished download from the engine while the document is locked. For smart and quick
 * downloads, each object's DWG file is imported as a block table record and then inserted through
 * a drag-and-drop placement. For an id update, the block whose ObjectId string equals the object's
 * CaoID has its engine ids written to all of its references. Any other download type leaves the
 * objects untouched. An exception stops work on the remaining objects and shows a message, and the
 * signal is then marked done.
 */
using Autodesk.AutoCAD.DatabaseServices;

using VelbeRex;
using static VelbeRex.BACCallback;

using AutoCAD.Properties;
using AutoCAD.Utils;
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Windows;


/*
 * The whole point of this class is to insert the file when we drop them on GED.
 * 
 */

namespace AutoCAD
{
    public class InsertFileTask : Task
    {
        private BACDownloadIsReadySignal mSignal;
        private string mId;

        public InsertFileTask(BACDownloadIsReadySignal inSignal)
        {
            mSignal = inSignal;
            mId = "InsertFileTask-" + mSignal.GetHashCode();
        }

        public override string Id()
        {
            return mId;
        }

        public override void Execute(Document document)
        {
            try
            {
                using (document.LockDocument())
                {
                    foreach (BACObjectCreation objCreation in mSignal.Objects)
                    {
                        // The type belongs to the signal, so every object in one signal takes the
                        // same branch.
                        if (mSignal.Type == DownloadType.kSmartDownload || mSignal.Type == DownloadType.kQuickDownload)
                        {
                            string modelFilePath = objCreation.ModelPath;

                            // Only DWG are allowed ! (let's not allow dxf as it completely screws up VelbeRex 3D engine
                            if (!modelFilePath.EndsWith(".dwg"))
                            {
                                throw new Exception("Only DWG Files are allowed");
                            }

                            BlockTableRecord blockTableRecord = AutoCADTools.ImportFromFile(modelFilePath, objCreation);

                            // A failed import is treated like a bad extension: the exception skips
                            // every object after this one.
                            if (blockTableRecord == null)
                            {
                                throw new Exception("We couldn't import : " + modelFilePath);
                            }

                            AutoCADTools.InsertBlockReferenceWithDragAndDrop(blockTableRecord, objCreation);

                        }
                        else if (mSignal.Type == DownloadType.kObjectIdsUpdate)
                        {
                            // Records are opened for write, and the search stops at the first
                            // record whose ObjectId string equals CaoID.
                            foreach (BlockTableRecord bkRecord in AutoCADTools.GetBlockTableRecords(OpenMode.ForWrite))
                            {
                                //Whichever block matching with the CaoID must be updated
                                if (bkRecord.ObjectId.ToString() == objCreation.CaoID)
                                {
                                    // A BACId of "0" or "" carries no engine id, so the matched
                                    // block keeps its ids and the loop still ends.
                                    if(objCreation.BACId != "0" && objCreation.BACId != "")
                                    {
                                        AutoCADTools.SetVelbeRexIdsForAllReferences(bkRecord, objCreation);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Resources.ErrorDuringTaskExecution, Resources.TaskGetInsertFileName) + ": " + ex.Message.ToString());
            }

            mSignal.Done();
        }
    }
}
