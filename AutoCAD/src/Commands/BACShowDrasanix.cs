/*
 * Defines the BACShowDrasanix AutoCAD command. After the same null and readiness checks, it calls
 * the manager's Display. The ready flag stays set, so other commands can still run afterwards.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AutoCAD;
using AutoCAD.Utils;

namespace AutoCAD.Commands
{
    public class BACShowDrasanix
    {
        [CommandMethod("BACShowDrasanix")]
        public void BACShowDrasanixCmd()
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

            BACEngine.mMgr.Display();
        }
    }
}
