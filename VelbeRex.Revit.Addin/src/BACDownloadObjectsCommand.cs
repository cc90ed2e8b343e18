/*
 * Sends a "download_sync" request whose argument array holds the single entry "objects". The
 * request runs under a global "Download" command and carries the active document's id when a
 * document is active. It differs from the files download command only in that argument and in the
 * command-state flag its Availability checks, here sCmdDownloadObjects.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using System.Collections.Generic;
using System.Linq;

namespace VelbeRex.Revit.Addin
{
  [Transaction(TransactionMode.Manual)]
  public class BACDownloadObjectsCommand : BACCommandeBase
  {

    public override bool NeedSynchrone()
    {
      return true;
    }

    // execute
    public override Result BACExecute(UIApplication uiApp)
    {
      List<string> command = new List<string>();
      command.Add("objects");
      GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("Download");
      // doc stays the empty string when no document is active, and the request is still sent with
      // that empty id. Availability does not require an active document, so this case can occur.
      string doc = "";
      if (uiApp.ActiveUIDocument != null)
        doc = RevitDocumentManager.GetDocumentId(uiApp.ActiveUIDocument.Document);
      GlobalApplication.sBacEngineMgr.SendCommand("download_sync", doc, command.ToArray(), false);

      return Result.Succeeded;
    }
    public class Availability : BACAvailabilityBase
    {
      public override bool NeedSynchrone()
      {
        return true;
      }

      //
      public override bool BACIsCommandAvailable(UIApplication a, CategorySet b)
      {
        if (ExternalApplication.sPluginInitialised == false)
          return false;

        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sIsUserConnected) == false)
          return false;

        if (GlobalApplication.IsInternetAvailable() == false)
          return false;

        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sCmdDownloadObjects) == false)
          return false;

        return true;
      }

    } // end class

  } // end class

} // end namespace
