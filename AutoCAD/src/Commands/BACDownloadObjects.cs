/*
 * Defines the BACDownloadObjects AutoCAD command. It follows the same steps as the file download,
 * but sends a one-entry "objects" filter with download_sync, so only objects are requested for the
 * active document.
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
    public class BACDownloadObjects
    {
        [CommandMethod("BACDownloadObjects")]
        public void BACDownloadObjectsCmd()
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

            Document doc = Application.DocumentManager.MdiActiveDocument;

            // Restrict the download to objects
            List<string> filter = new List<string>();
            filter.Add("objects");

            BACEngine.mMgr.DeveloperTools.StartGlobalCommand("Download");
            BACEngine.mMgr.SendCommand("download_sync", doc.GetHashCode().ToString(), filter.ToArray(), false);

            // After the request is sent, the ready flag is set to false, so this and the other BAC
            // commands return early until something sets it true again.
            BACEngine.mCB.SetBacEngineReady(false);
        }
    }
}
