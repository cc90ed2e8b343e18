/*
 * Task that selects elements in the Revit document whose id matches the signal's document, using
 * the integer element ids the signal lists, and then completes the signal. Execute calls Done("")
 * even when no document is found or the selection throws. Caught errors are only shown in a
 * message box. Name fills a resource format with the document's name, or returns "" when no
 * document matches.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI.Selection;
using VelbeRex.Revit.Addin;



namespace VelbeRex.Revit.Addin
{
  internal class SelectObjectInstancesTask : Task
  {
    private BACCallback.BACSelectObjectInstancesSignal mSignal;
    private string mId;

    public SelectObjectInstancesTask(BACCallback.BACSelectObjectInstancesSignal inSignal)
    {
      mSignal = inSignal;

      // The id is built from the document id, so two tasks for the same document share an id.
      mId = "SelectObjectInstancesTask-" + mSignal.Document.Id;

    }
    public override void Execute(UIApplication uiApp)
    {
      BACDocument doc = mSignal.Document;
      Autodesk.Revit.DB.Document db = GlobalApplication.sDocManager.FindDocument(doc.Id);
      if (db != null)
      {
        try
        {
          Autodesk.Revit.UI.Selection.Selection selection = new UIDocument(db).Selection;
          List<ElementId> ids = new List<ElementId>();
          foreach(string id in mSignal.ObjectIs)
          {
            // Each id must be a decimal string within Int32 range. "12a" throws FormatException
            // and "3000000000" throws OverflowException; both are caught below, and SetElementIds
            // is never reached, so the selection is left unchanged.
            ids.Add(new ElementId(Int32.Parse(id)));
          }
          // The selection is set on the UI document of the document looked up above.
          selection.SetElementIds(ids);
        }
        catch (BACFileToRecentException e)
        {
          MessageBox.Show(e.Message, RennoTor.Resources.VelbeRexName);
        }
        catch (Exception e)
        {
          MessageBox.Show(e.Message, RennoTor.Resources.VelbeRexName);
        }
      }
      mSignal.Done("");
    }

    public override string Id()
    {
      return mId;
    }

    public override string Name()
    {
      Autodesk.Revit.DB.Document db = GlobalApplication.sDocManager.FindDocument(mSignal.Document.Id);
      if (db != null)
      {
        string name = RevitDocumentManager.GetDocumentName(db);
        return string.Format(RennoTor.Resources.TaskGetDocumentObjectsName, name);
      }
      return "";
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
