/*
 * Shows the developer mode dialog modally and always reports success. NeedSynchrone is false both
 * here and in Availability, so the base Execute takes no object snapshot and sApplicationAvailable
 * does not gate the button. BACIsCommandAvailable adds no condition beyond the base
 * thread-finished check.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using VelbeRex.Revit.Addin.Dialogs;
using Autodesk.Revit.UI;

namespace VelbeRex.Revit.Addin
{
  [Transaction(TransactionMode.Manual)]
  public class BACDevModeCommand : BACCommandeBase
  {
    public override bool NeedSynchrone()
    {
      return false;
    }

    // execute
    public override Result BACExecute(UIApplication uiApp)
    {
      DevModeDlg dlg = new DevModeDlg();
      dlg.ShowDialog();

      return Result.Succeeded;
    }

    public class Availability : BACAvailabilityBase
    {
      public override bool NeedSynchrone()
      {
        return false;
      }

      //
      public override bool BACIsCommandAvailable(UIApplication a, CategorySet b)
      {
        return true;
      }
    } // end class

  } // end class

} // end namespace
