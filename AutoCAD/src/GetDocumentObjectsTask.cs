/*
 * Answers the engine's request for the drawing's contents. Execute adds a "Blocks" node under the
 * signal document's root node. Each block table record, opened for read, becomes an entry with its
 * block name, its ObjectId string and a base64 preview image. Errors show a message box, and the
 * signal is then marked done either way.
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
    public class GetDocumentObjectsTask : Task
    {
        private BACGetDocumentObjectsSignal mSignal;
        private string mId;

        public GetDocumentObjectsTask(BACGetDocumentObjectsSignal inSignal)
        {
            mSignal = inSignal;
            // The Id uses the document Id, so a second request for the same document is dropped
            // while the first is still queued.
            mId = "GetDocumentObjectsTask-" + mSignal.Document.Id;
        }

        public override void Execute(Document document)
        {
            try
            {
                // The node is added before any records are read, so if none are returned the
                // engine still gets an empty "Blocks" list.
                BACObjectListNode objectlistnode = mSignal.Document.RootNode.Childs.Add();
                objectlistnode.NodeId = "name";
                objectlistnode.NodeValue = "Blocks";

                List<BlockTableRecord> objects = AutoCADTools.GetBlockTableRecords(OpenMode.ForRead);

                if (objects != null)
                {
                    foreach (BlockTableRecord block in objects)
                    {
                        AddObjectToNode(objectlistnode, block);
                    }
                    // Reset only when a record list came back, after every preview has been made.
                    AutoCADTools.ArePreviewsCreated = false;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Resources.ErrorDuringTaskExecution, "Extracting the objects of the DWGs") + ex.Message.ToString());
            }

            mSignal.Done();
        }

        private void AddObjectToNode(BACObjectListNode objectListNode, BlockTableRecord block)
        {
            if (block != null)
            {
                BACObjectInfo objectInfo = objectListNode.Objects.Add();

                objectInfo.Name = AutoCADTools.GetAutoCADBlockName(block);

                // This ObjectId string is the key that later requests send back as CAOId, to be
                // matched by string comparison.
                objectInfo.CAOId = block.ObjectId.ToString();

                objectInfo.Preview.SetImageBase64Data(AutoCADTools.CreatePreview(block));
            }
        }

        public override string Id()
        {
            return mId;
        }
    }
}
