/*
 * Starts a global "Download" command on the engine and asks the engine to download, passing no
 * document or selection. NeedSynchrone is true, so the base Execute still snapshots the active
 * document's objects first when there is one. Availability requires an initialised plugin, a
 * connected user, internet access and an enabled download state. Unlike the classify command, it
 * does not require an active document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace VelbeRex.Revit.Addin
{
  [Transaction(TransactionMode.Manual)]
  public class BACDownloadCommand : BACCommandeBase
  {

    public override bool NeedSynchrone()
    {
      return true;
    }

    // execute
    public override Result BACExecute(UIApplication uiApp)
    {
      // The global command is relative to a document - so document change might stop it.
      GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("Download");

      GlobalApplication.sBacEngineMgr.Download();
      return Result.Succeeded;
    }
    public class Availability : BACAvailabilityBase
    {
      public override bool NeedSynchrone()
      {
        return true;
      }

      public override bool BACIsCommandAvailable(UIApplication a, CategorySet b)
      {
        if (ExternalApplication.sPluginInitialised == false)
          return false;

        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sIsUserConnected) == false)
          return false;

        if (GlobalApplication.IsInternetAvailable() == false)
          return false;

        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sCmdDownload) == false)
          return false;

        return true;
      }

    } // end class

  } // end class

} // end namespace
