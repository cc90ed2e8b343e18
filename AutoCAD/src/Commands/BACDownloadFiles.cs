/*
 * Defines the BACDownloadFiles AutoCAD command. When the engine is present and ready, it starts a
 * global Download command and sends a download_sync request for the active document, with a filter
 * holding only "files". It then clears the ready flag.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AutoCAD;
using AutoCAD.Utils;
using System.Collections.Generic;

namespace AutoCAD.Commands
{
    public class BACDownloadFiles
    {
        [CommandMethod("BACDownloadFiles")]
        public void BACDownloadFilesCmd()
        {
            BACEngine BACEngine = AutoCAD.Instance?.mBACEngine;

            // The engine and both of its members must exist; if any one is null, the command ends
            // silently with no message.
            if (BACEngine == null || BACEngine.mCB == null || BACEngine.mMgr == null)
            {
                return;
            }

            // Only run once the engine is ready
            if (!BACEngine.mCB.IsBacEngineReady())
            {
                return;
            }

            Document doc = Application.DocumentManager.MdiActiveDocument;

            // Restrict the download to files
            List<string> filter = new List<string>();
            filter.Add("files");

            BACEngine.mMgr.DeveloperTools.StartGlobalCommand("Download");
            // The string form of the active document's hash code tells the manager which drawing
            // the request belongs to.
            BACEngine.mMgr.SendCommand("download_sync", doc.GetHashCode().ToString(), filter.ToArray(), false);

            // Reset ready flag
            BACEngine.mCB.SetBacEngineReady(false);
        }
    }
}
