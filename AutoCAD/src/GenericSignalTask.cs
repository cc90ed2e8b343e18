/*
 * Wraps a generic engine signal as a queued task whose only work is to mark that signal done.
 */
using Autodesk.AutoCAD.ApplicationServices;
using static VelbeRex.BACCallback;

namespace AutoCAD
{
    class GenericSignalTask : Task
    {
        private BACGenericSignal mSignal;
        private string mId;
        public GenericSignalTask(BACGenericSignal inSignal)
        {
            mSignal = inSignal;
            // Because the Id comes from the signal's hash code, queuing the same signal twice
            // keeps only the first task.
            mId = "GenericSignal-" + mSignal.GetHashCode();
        }

        public override void Execute(Document inDoc)
        {
            mSignal.Done();
        }

        public override string Id()
        {
            return mId;
        }   
    }
}
