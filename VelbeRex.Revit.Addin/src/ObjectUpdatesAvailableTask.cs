/*
 * Task that shows an InfoCenter balloon announcing available updates and then completes its
 * signal. Clicking the balloon asks the engine to update whichever document is current at click
 * time. Execute calls Done("") and clears the signal, so a later OnFailure finds null and does
 * nothing. If OnFailure runs first, it passes its message to Done.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;

namespace VelbeRex.Revit.Addin
{
  public class ObjectUpdatesAvailableTask : Task
  {
    private string mId;
    private BACCallback.BACObjectUpdateAvailablesSignal mSignal;

    public ObjectUpdatesAvailableTask(BACCallback.BACObjectUpdateAvailablesSignal inSignal)
    {
      mSignal = inSignal;
      // The id comes from the signal's hash code, so two tasks built from the same signal object
      // share an id.
      mId = "ObjectUpdatesAvailableTask_" + inSignal.GetHashCode().ToString();
    }
    public override string Name()
    {
      return "";
    }
    public override void Execute(UIApplication uiApp)
    {
      Autodesk.Internal.InfoCenter.ResultItem balloon =
        new Autodesk.Internal.InfoCenter.ResultItem();
      balloon.Category = RennoTor.Resources.UpdatesAvailable;
      balloon.Title = RennoTor.Resources.UpdatesAvailable;
      balloon.TooltipText = RennoTor.Resources.UpdatesAvailable;
      balloon.IsFavorite = true;
      balloon.IsNew = true;
      balloon.ResultClicked += ri_ResultClicked;
      
      ComponentManager.InfoCenterPaletteManager.ShowBalloon(balloon);

      mSignal.Done("");
      mSignal = null;
    }
    void ri_ResultClicked(object sender, Autodesk.Internal.InfoCenter.ResultClickEventArgs e)
    {
      // The current document is read when the balloon is clicked, not when it was shown; without
      // one, the click does nothing.
      if (GlobalApplication.sCurrentDoc != null)
      {
        GlobalApplication.sBacEngineMgr.Update(RevitDocumentManager.GetDocumentId(GlobalApplication.sCurrentDoc), null);
      }
    }

    public override string Id()
    {
      return mId;
    }


    public override void OnFailure(string msg)
    {
      if (mSignal != null)
      {
        mSignal.Done(msg);
      }
      mSignal = null;
    }

  }
}
