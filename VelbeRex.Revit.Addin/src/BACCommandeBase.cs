using Autodesk.Revit.Attributes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace VelbeRex.Revit.Addin
{
  /// <summary>
  /// Base for the add-in commands: pauses the document listener while a command runs and manages
  /// the application-available flag for commands that need synchrone.
  /// </summary>
  [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
  public abstract class BACCommandeBase : IExternalCommand
  {
    #region Revit
    /// <summary>
    /// Revit entry point; message and elements are ignored.
    /// </summary>
    public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
    {
      return Execute(revit.Application);
    }
    public Result Execute(UIApplication uiApp)
    {
      try
      {
        bool pluginInit = ExternalApplication.sPluginInitialised;
        if (pluginInit)
        {
          // The listener is only stopped and restarted when the plug-in was initialised at the
          // start of the call.
          GlobalApplication.sDocManager.StopListen(uiApp.Application);  // to execute command, we do not need the listener, and this should avoids sync problemes
        }

        if (NeedSynchrone())
        {
          if (uiApp.ActiveUIDocument != null)
          {
            // Blanked so that making objects skips computing the document hash and view image.
            RevitObjectFactory.sCurrentDocumentId = ""; // to avoids lengthy calculation of document hashcode
            RevitObjectFactory.sCurrentDocumentViewImage = "";    // to avoids lengthy calculation of view image
            // Snapshot of all objects of the active document, kept for extraction in a thread.
            RevitObjectFactory.sCurrentDocumentObjects = RevitObjectFactory.MakeRevitObjects(uiApp.ActiveUIDocument.Document);  // store revit objs for further extraction in thread
          }
          // Stays false after a successful command; only failure or an exception below sets it
          // back to true.
          GlobalApplication.sApplicationAvailable = false;    // might be useless ... but who knows ...
        }

        Result res = BACExecute(uiApp);

        if (pluginInit)
        {
          // Skipped when BACExecute throws, so the listener then stays stopped.
          GlobalApplication.sDocManager.StartListen(uiApp.Application);
        }

        if (res != Result.Succeeded)
        { // if failed, the app is still available
          GlobalApplication.sApplicationAvailable = true;    // might be useless ... but who knows ...
        }

        return res;

      }
      catch (Exception)
      {
        if (NeedSynchrone())
        {
          GlobalApplication.sApplicationAvailable = true;    // might be useless ... but who knows ...
        }
        // The exception is rethrown to Revit after restoring the flag.
        throw;
      }

    }
    #endregion

    public abstract Result BACExecute(UIApplication uiApp);

    public abstract bool NeedSynchrone();

    /// <summary>
    /// Base availability check: every command is greyed out while thread work is unfinished after
    /// initialisation, and synchrone commands also while the application is not available.
    /// </summary>
    public abstract class BACAvailabilityBase : IExternalCommandAvailability
    {
      // helpers
      public abstract bool NeedSynchrone();
      public abstract bool BACIsCommandAvailable(UIApplication a, CategorySet b);
      public bool IsCommandAvailable(UIApplication a, CategorySet b)
      {
        if ((GlobalApplication.sThreadWorksFinished == false) && (ExternalApplication.sPluginInitialised))
          return false;
        if ((GlobalApplication.sApplicationAvailable == false) && (NeedSynchrone() == true))
          return false;
        return BACIsCommandAvailable(a, b);
      }
    }

    #region helper

    // filter to get only objects created and managed by VelbeRex
    private class BACSelectionFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
    {

      /// <summary>
      /// Lets only elements that make an object and are VelbeRex objects be picked.
      /// </summary>
      public bool AllowElement(Element elem)
      {
        BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(elem);

        if (obj != null)
        {
          if (obj.IsVelbeRexObject)
          {
            return true;
          }
        }

        return false;
      }

      public bool AllowReference(Reference reference, XYZ position)
      {
        return true;
      }
    }

    /// <summary>
    /// Turns the current selection into objects; elements that make no object are always skipped,
    /// and non-VelbeRex ones only when filtering.
    /// </summary>
    public static List<BaseRevitObject> GetCurrentSelection(UIDocument uiDoc, bool filterOnlyBacObjects = false)
    {
      List<BaseRevitObject> objs = new List<BaseRevitObject>();
      ICollection<ElementId> elems = uiDoc.Selection.GetElementIds();

      foreach (ElementId elem in elems)
      {
        BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(uiDoc.Document.GetElement(elem));
        if (obj != null)
        {
          if ((filterOnlyBacObjects == false) || (obj.IsVelbeRexObject))
            objs.Add(obj);
        }
      }
      return objs;

    }

    public BaseRevitObject PickOneObject(UIDocument uiDoc, bool filterOnlyBacObjects)
    {
      Reference r;
      try
      {
        if (filterOnlyBacObjects == false)
          r = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, RennoTor.Resources.PickingSelectAnyObject);
        else
          r = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, new BACSelectionFilter(), RennoTor.Resources.PickingSelectBACObject);
      }
      catch (Autodesk.Revit.Exceptions.OperationCanceledException)
      {
        // Cancelling the pick returns null instead of throwing.
        return null;
      }
      if (r != null)
      {
        return RevitObjectFactory.MakeRevitObject(uiDoc.Document.GetElement(r.ElementId));
      }
      return null;
    }

    // helper to open a document 
    public UIDocument PromptDocument(UIApplication uiApp)
    {

      System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

      openFileDialog1.Filter = RennoTor.Resources.RevitFamilyFileName + " (*.rfa)|*.rfa|" + "All files (*.*)|*.*";
      openFileDialog1.FilterIndex = 1;
      openFileDialog1.RestoreDirectory = true;

      if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        string sourcePath = openFileDialog1.FileName;
        if (string.Compare(Path.GetExtension(sourcePath), ".rfa", StringComparison.OrdinalIgnoreCase) == 0)
        {
          Autodesk.Revit.DB.Document rvtDocument = uiApp.Application.OpenDocumentFile(sourcePath);

          if (rvtDocument.IsFamilyDocument == false)
          {
            // A file that is not a family is closed again and gives null.
            rvtDocument.Close();
            rvtDocument = null;
          }
          else
          {
            // The file is opened a second time here, through the UI, so it becomes active.
            UIDocument uidoc = uiApp.OpenAndActivateDocument(sourcePath);
            if (uidoc != null)
            {
              // The manager is told of the newly opened document before it is returned.
              GlobalApplication.sDocManager.DocumentOpened(uidoc.Document, true);
              return uidoc;
            }

          }
        }
      }
      return null;
    }

    #endregion
  } // end class
}
