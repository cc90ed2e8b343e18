/*
 * Fills in properties for objects the engine asks about. Each requested object is matched to the
 * block table records, opened for read, by comparing its CAOId with the record's ObjectId string.
 * Each match adds a variant named after the block, which BlockToBacObject then fills. Errors show
 * a message box, and the signal is marked done afterwards.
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

namespace AutoCAD
{
    class GetObjectPropertiesandVariantsTask : Task
    {
        private BACGetPropertiesAndVariantSignal mSignal;
        private string mId;

        public GetObjectPropertiesandVariantsTask(BACGetPropertiesAndVariantSignal inSignal)
        {
            mSignal = inSignal;
            mId = "GetObjectPropertiesandVariantsTask-" + mSignal.GetHashCode();
        }

        public override void Execute(Document document)
        {
            try
            {
                List<BlockTableRecord> blockTableRecords = AutoCADTools.GetBlockTableRecords(OpenMode.ForRead);

                if (blockTableRecords != null)
                {
                    // This pairs every requested object with every record. An object with no match
                    // gets no variant, and a repeated match adds one variant each time.
                    foreach (BACObjectInfo objectInfo in mSignal.Objects)
                    {
                        foreach (BlockTableRecord bkTableRecord in blockTableRecords)
                        {
                            if (bkTableRecord?.ObjectId.ToString() == objectInfo?.CAOId)
                            {
                                BACObjectVariant variant = objectInfo.Variants.Add();
                                variant.Name = bkTableRecord.Name;

                                // The variant is passed by ref to be populated from the block
                                // record.
                                AutoCADTools.BlockToBacObject(bkTableRecord, ref variant);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Resources.ErrorDuringTaskExecution, Resources.TaskGetObjectPropertiesAndVariantName) + ex.Message.ToString());
            }
         
            mSignal.Done();
        }

        public override string Id()
        {
            return mId;
        }
    }
}
