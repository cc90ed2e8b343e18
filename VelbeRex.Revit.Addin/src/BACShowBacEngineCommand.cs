/*
 * Asks the engine manager to display itself; execution needs no object snapshot. Availability's
 * NeedSynchrone returns true, which ties the button to sApplicationAvailable. It also requires a
 * connected user, a settings dialog that is not displayed and a non-null sBacEngineMgr. Unlike the
 * other commands, it does not check sPluginInitialised itself; the base check still uses that flag
 * together with the thread-finished flag.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System.Reflection;

namespace VelbeRex.Revit.Addin
{
  [Transaction(TransactionMode.Manual)]
  class BACShowBacEngineCommand : BACCommandeBase
  {
    public override bool NeedSynchrone()
    {
      return false;
    }

    public override Result BACExecute(UIApplication uiApp)
    {
      Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();

      GlobalApplication.sBacEngineMgr.Display();
      return Result.Succeeded;
    }
    public class Availability : BACAvailabilityBase
    {
      public override bool NeedSynchrone()
      {
        return true;
      }

      //
      public override bool BACIsCommandAvailable(UIApplication a, Autodesk.Revit.DB.CategorySet b)
      {
        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sIsUserConnected) == false)
          return false;

        if (GlobalApplication.sSettingsDialogDisplayed == true)
          return false;

        if (GlobalApplication.sBacEngineMgr == null)
          return false;

        return true;
      }

    } // end class
  } // end class
} // end namespace
