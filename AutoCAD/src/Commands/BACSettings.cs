/*
 * Defines the BACSettings AutoCAD command. Once the engine and its members exist and the ready
 * flag is set, it calls the manager's DisplaySettings. Unlike the download commands, it leaves the
 * ready flag unchanged.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AutoCAD;
using AutoCAD.Utils;

namespace AutoCAD.Commands
{
    public class BACSettings
    {
        [CommandMethod("BACSettings")]
        public void BACSettingsCmd()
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

            BACEngine.mMgr.DisplaySettings();
        }
    }
}
