/*
 * Marks the settings dialog as displayed, starts a global "DisplaySettings" command and asks the
 * engine to show its settings. NeedSynchrone is false for execution, so no snapshot is taken.
 * Availability's NeedSynchrone returns true, though, so the button is disabled whenever
 * sApplicationAvailable is false.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace VelbeRex.Revit.Addin
{
  [Transaction(TransactionMode.Manual)]
  public class BACSettingsCommand : BACCommandeBase
  {
    public override bool NeedSynchrone()
    {
      return false;
    }

    // execute
    public override Result BACExecute(UIApplication uiApp)
    {
      // While this flag is true, BACShowBacEngineCommand's Availability returns false.
      GlobalApplication.sSettingsDialogDisplayed = true;
      GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("DisplaySettings");
      GlobalApplication.sBacEngineMgr.DisplaySettings();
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

        if (GlobalApplication.IsInternetAvailable() == false)
          return false;

        return true;
      }
    } // end class

  } // end class

} // end namespace
