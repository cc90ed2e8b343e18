/*
 * Sends a classify request to the engine for the active document. BACExecute first writes the
 * active-view ids file. It then sends "classify_sync" with one of three id lists: the family's
 * definition id in a family document, an empty list when nothing is selected, or the distinct ids
 * of the selected elements that make objects. NeedSynchrone returns true, so the base Execute
 * snapshots the document's objects and clears sApplicationAvailable before BACExecute runs.
 * Availability enables the button only when the plugin is initialised, the user-connected and
 * classify states are enabled, and a document is active.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeRex.Revit.Addin
{
  [Transaction(TransactionMode.Manual)]
  public class BACClassifyCommand : BACCommandeBase
  {
    public override bool NeedSynchrone()
    {
      return true;
    }
    // execute
    public override Result BACExecute(UIApplication uiApp)
    {
      UIDocument uiDoc = uiApp.ActiveUIDocument;

      // crée un fichier avec les ids des objets de la vue active
      VelbeRex.Revit.Addin.Tools.Auxiliary.Utils.CreateActiveViewIdsFile(uiDoc);

      // first get descriptions for these objs
      if (uiDoc.Document.IsFamilyDocument)
      {
        // In a family document the only id sent is the family's definition id, taken from
        // RvtDefinitionId rather than RvtId. If MakeRevitObject returns null, no request is sent
        // at all.
        BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(uiDoc.Document);
        if (obj != null)
        {
          List<string> ids = new List<string>();
          ids.Add(obj.RvtDefinitionId.ToString());
          GlobalApplication.sBacEngineMgr.SendCommand("classify_sync", RevitDocumentManager.GetDocumentId(uiDoc.Document), ids.ToArray(), false);
        }
      }
      else
      {
        List<BaseRevitObject> objs = GetCurrentSelection(uiDoc, false);
        if (objs.Count == 0)
        {
          // no selection - send command with no objs
          List<string> ids = new List<string>();
          GlobalApplication.sBacEngineMgr.SendCommand("classify_sync", RevitDocumentManager.GetDocumentId(uiDoc.Document), ids.ToArray(), false); ;
        }
        else
        {
          // get ids of objs
          List<string> ids = new List<string>();
          // Duplicates are dropped with List.Contains, a linear scan per object, so n selected
          // objects cost up to n²/2 comparisons. Ids keep the order in which they were first seen.
          foreach (BaseRevitObject obj in objs)
          {
            if (ids.Contains(obj.RvtId) == false)
              ids.Add(obj.RvtId);
          }

          // The global command is relative to a document - so document change might stop it.
          GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("classify");
          GlobalApplication.sBacEngineMgr.SendCommand("classify_sync", RevitDocumentManager.GetDocumentId(uiDoc.Document), ids.ToArray(), false);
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

      //
      public override bool BACIsCommandAvailable(UIApplication a, CategorySet b)
      {
        if (ExternalApplication.sPluginInitialised == false)
          return false;

        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sIsUserConnected) == false)
          return false;

        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sCmdClassify) == false)
          return false;

        if (a.ActiveUIDocument != null)
          return true;

        return false;
      }
    }

  } // end class

} // end namespace
