/*
 * Script-runner command that calls mMgr.Display only once the callback reports the engine ready;
 * otherwise it does nothing and still returns Success.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace BririTo
{
    [CommandStyle(Style.ScriptRunner)]
    public class BACShowDrasanix : Command
    {
        public BACShowDrasanix()
        {
            Instance = this;
        }

        public static BACShowDrasanix Instance
        {
            get; private set;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // if the engine is ready, display it
            if (BririTo.Instance.mCB.IsBacEngineReady())
            {
                BririTo.Instance.mMgr.Display();
                
            }
           
            return Result.Success;
        }

        public override string EnglishName { get { return "BACShowDrasanix"; } }
    }
}
