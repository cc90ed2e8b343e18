using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace VelbeRex.Revit.Addin
{
  /// <summary>
  /// Shows online the family itself or the first VelbeRex object in the selection.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  class BACShowObjectOnPlatformCommand : BACCommandeBase
  {
    public override bool NeedSynchrone()
    {
      return true;
    }

    public override Result BACExecute(UIApplication uiApp)
    {
      UIDocument uiDoc = uiApp.ActiveUIDocument;
      if (uiDoc != null)
      {
        // Type and variant ids stay empty for a family document; only its own id is sent.
        string id = "";
        string typeId = "";
        string variantIds = "";

        // if family document - no active view ...
        if (uiDoc.Document.IsFamilyDocument)
        {
          BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(uiDoc.Document);
          if (obj != null)
          {
            id = obj.VelbeRexId;
          }
        }
        else
        {
          // The selection is filtered to VelbeRex objects, so the first one in it is used.
          List<BaseRevitObject> objs = GetCurrentSelection(uiDoc, true);
          foreach (BaseRevitObject obj in objs)
          {
            if (obj.IsVelbeRexObject)
            {
              id = obj.VelbeRexId;
              typeId = obj.CurrentType.VelbeRexId;
              variantIds = obj.CurrentType.VelbeRexLinkedVariantIds;
              break;
            }
          }
        }
        // Nothing is shown when no VelbeRex id was found.
        if (string.IsNullOrEmpty(id) == false)
        {
          GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("ShowObject");
          GlobalApplication.sBacEngineMgr.ShowObject(id, typeId, variantIds);
        }
      }
      return Result.Succeeded;
    }

    public class Availability : BACAvailabilityBase
    {
      public override bool NeedSynchrone()
      {
        return true;
      }

      // On lance le browser avec l'objet sur lequel on a selectionné la commande
      public override bool BACIsCommandAvailable(UIApplication a, Autodesk.Revit.DB.CategorySet b)
      {
        if (ExternalApplication.sPluginInitialised == false)
          return false;

        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sIsUserConnected) == false)
          return false;

        if (GlobalApplication.IsInternetAvailable() == false)
          return false;

        if (a.ActiveUIDocument == null)
          return false;

        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sCmdShowObject) == false)
          return false;

        // if family document - no active view ...
        if (a.ActiveUIDocument.Document.IsFamilyDocument)
        {
          BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(a.ActiveUIDocument.Document);
          if (obj != null)
          {
            if (obj.IsVelbeRexObject)
              return true;
          }
          return false;
        }
        else
        {
          Autodesk.Revit.UI.Selection.Selection selection = a.ActiveUIDocument.Selection;
          ICollection<ElementId> ids = selection.GetElementIds();
          // Makes an object from each element until a VelbeRex one is found, so the cost grows
          // with the selection size.
          foreach (ElementId rvtEltId in ids)
          {
            BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(a.ActiveUIDocument.Document.GetElement(rvtEltId));
            if (obj != null)
            {
              if (obj.IsVelbeRexObject)
                return true;
            }
          }
        }
        return false;
      }

    } // end class

  } // end class

} // end namespace
