using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AutoCAD;
using AutoCAD.Utils;
using System.Collections.Generic;

namespace AutoCAD.Commands
{
    public class BACUpload
    {
        /// <summary>
        /// Session flag runs the command in application context rather than locked to one document.
        /// UsePickSet keeps the user's pickfirst selection for SelectImplied.
        /// </summary>
        [CommandMethod("BACUpload", CommandFlags.Redraw | CommandFlags.Session | CommandFlags.UsePickSet)]
        public void BACUploadCmd()
        {
            BACEngine BACEngine = AutoCAD.Instance?.mBACEngine;

            if (BACEngine == null || BACEngine.mCB == null || BACEngine.mMgr == null)
            {
                return;
            }

            // Only run once the engine is ready
            if (!BACEngine.mCB.IsBacEngineReady())
            {
                return;
            }

            // The document hash code below identifies this drawing to the engine.
            Document doc = Application.DocumentManager.MdiActiveDocument;

            // Filter out valid blocks in current selection
            List<string> selectedIds = AutoCADTools.GetSelectedBlockIds(doc);

            // Send filtered selection for upload
            BACEngine.mMgr.Upload(doc.GetHashCode().ToString(), selectedIds.ToArray());

            // Reset ready flag
            BACEngine.mCB.SetBacEngineReady(false);
        }
    }
}
