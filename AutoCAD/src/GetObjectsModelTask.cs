/*
 * Exports each requested block to its own DWG file in the signal's output folder and reports the
 * paths back. While the document is locked, the block records are opened for write. Each requested
 * object is matched to a record by comparing its CAOId with the record's ObjectId string, and the
 * matching record is written out with ExportToFile. An exception stops the remaining exports and
 * shows a message, and the signal is still marked done.
 */
using Autodesk.AutoCAD.DatabaseServices;

using VelbeRex;
using static VelbeRex.BACCallback;

using AutoCAD.Properties;
using AutoCAD.Utils;
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;

namespace AutoCAD
{
    

    public class GetObjectsModelTask : Task
    {
        private BACGetModelSignal mSignal;
        private string mId;

        public GetObjectsModelTask(BACGetModelSignal inSignal)
        {
            mSignal = inSignal;
            mId = "GetObjectsModelTask-" + mSignal.GetHashCode();
        }

        public override void Execute(Document document)
        {
            try
            {
                // The lock covers opening records for write and exporting them, and it is released
                // before Done is called.
                using (document.LockDocument())
                {
                    List <BlockTableRecord> blockTableRecords = AutoCADTools.GetBlockTableRecords(OpenMode.ForWrite);

                    //dwg files : no variants, one file only designated by objetId
                    if (blockTableRecords != null)
                    {
                        foreach (BACObjectInfo objectInfo in mSignal.Objects)
                        {
                            foreach (BlockTableRecord bkTableRecord in blockTableRecords)
                            {
                                if (objectInfo.CAOId == bkTableRecord.ObjectId.ToString())
                                {
                                    // The sanitized name is used on disk. For example, a block
                                    // named "Door", if sanitizing leaves it unchanged, with output
                                    // folder "out" gives "out\Door.dwg".
                                    string dwgFileName = AutoCADTools.GetAutoCADBlockName(bkTableRecord, sanitizeFileName: true);
                                    dwgFileName += ".dwg";

                                    string dwgFilePath = Path.Combine(mSignal.OutputFolderPath, dwgFileName);

                                    AutoCADTools.ExportToFile(document, bkTableRecord, dwgFilePath);

                                    // ModelPath receives the sanitized path on disk, while
                                    // UserModelFileName keeps the unsanitized block name plus
                                    // ".dwg".
                                    objectInfo.ModelPath = dwgFilePath;
                                    objectInfo.UserModelFileName = AutoCADTools.GetAutoCADBlockName(bkTableRecord, sanitizeFileName: false) + ".dwg";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Resources.ErrorDuringTaskExecution, Resources.TaskGetObjectModelName) + ex.Message.ToString());
            }

            mSignal.Done();
        }

        public override string Id()
        {
            return mId;
        }
    }
}
