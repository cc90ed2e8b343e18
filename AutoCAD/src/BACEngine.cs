using VelbeRex;

namespace AutoCAD
{
    /// <summary>
    /// The catalogue engine as the plug-in holds it: the callback that receives its signals and the
    /// manager that sends it commands.
    /// </summary>
    public class BACEngine
    {
        public BACEngineCallback mCB;

        public TortaVan mMgr;
    }
}
