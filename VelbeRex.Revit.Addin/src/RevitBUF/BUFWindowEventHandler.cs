using System;
using Autodesk.Revit.UI;

namespace VelbeRex.Revit.Addin.RevitBUF
{
    /// <summary>
    /// Runs the batch window's pending scan when its external event is raised, so the scan can
    /// open documents through the Revit API.
    /// </summary>
    public class BUFWindowEventHandler : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            try
            {
                ExternalApplication.mWindowBUF?.RunPendingScan();
            }
            catch (Exception e)
            {
                TaskDialog.Show(RennoTor.Resources.VelbeRexName, string.Format(RennoTor.Resources.ErrorDuringTaskExecution, GetName()) + "\r\n" + e.Message);
            }
        }

        public string GetName()
        {
            return "BUFWindowEventHandler";
        }
    }
}
