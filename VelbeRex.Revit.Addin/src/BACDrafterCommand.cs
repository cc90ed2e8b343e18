/*
 * Calls ExternalApplication.ShowHideDrafter and always reports success. The class implements
 * IExternalCommand directly rather than BACCommandeBase, so it skips the listener stop and
 * restart, the object snapshot and the availability flags. Its Availability likewise ignores
 * sThreadWorksFinished and sApplicationAvailable; it checks only plugin initialisation, a
 * connected user, the drafter state and an active document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace VelbeRex.Revit.Addin
{
  [Transaction(TransactionMode.Manual)]
  public class BACDrafterCommand : IExternalCommand
  {
    #region Revit
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
      ExternalApplication.ShowHideDrafter(commandData.Application);
      return Result.Succeeded;
    }

    public class Availability : IExternalCommandAvailability
    {
      // helpers
      //
      public bool IsCommandAvailable(UIApplication a, CategorySet b)
      {
        if (ExternalApplication.sPluginInitialised == false)
          return false;

        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sIsUserConnected) == false)
          return false;

        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sCmdDrafter) == false)
          return false;

        if (a.ActiveUIDocument != null)
          return true;

        return false;
      }
    }
    #endregion
  } // end class

} // end namespace
