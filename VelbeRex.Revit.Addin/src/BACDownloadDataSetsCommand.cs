using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeRex.Revit.Addin
{
  /// <summary>
  /// Same flow as the data download, but with data sets requested.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  public class BACDownloadDataSetsCommand : BACCommandeBase
  {
    public override bool NeedSynchrone()
    {
      return true;
    }

    // execute
    public override Result BACExecute(UIApplication uiApp)
    {
      UIDocument uiDoc = uiApp.ActiveUIDocument;
      bool downloadDataSets = true;

      // if family document - no active view ...
      if (uiDoc.Document.IsFamilyDocument)
      {
        // A family document is sent by its definition id and writes no active view file.
        BaseRevitObject obj = RevitObjectFactory.MakeRevitObject(uiDoc.Document);
        // When no object can be made from the family, nothing is sent.
        if (obj != null)
        {
          List<string> ids = new List<string>();
          ids.Add(obj.RvtDefinitionId.ToString());
          GlobalApplication.sBacEngineMgr.DataDownload(RevitDocumentManager.GetDocumentId(uiDoc.Document), ids.ToArray(), downloadDataSets);
        }
      }
      else
      {
        // crée un fichier avec les ids des objets de la vue active -
        VelbeRex.Revit.Addin.Tools.Auxiliary.Utils.CreateActiveViewIdsFile(uiDoc);

        // first get descriptions for these objs
        List<BaseRevitObject> objs = GetCurrentSelection(uiDoc, false);
        if (objs.Count == 0)
        {
          // no selection - send command with no objs
          List<string> ids = new List<string>();
          // An empty selection still sends a request with no ids.
          GlobalApplication.sBacEngineMgr.DataDownload(RevitDocumentManager.GetDocumentId(uiDoc.Document), ids.ToArray(), downloadDataSets);
        }
        else
        {
          // get ids of objs
          List<string> ids = new List<string>();
          foreach (BaseRevitObject obj in objs)
          {
            // Ids are definition ids, so several instances of one type give a single entry.
            if (ids.Contains(obj.RvtDefinitionId) == false)
              ids.Add(obj.RvtDefinitionId);
          }

          // The global command is relative to a document - so document change might stop it.
          GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("DataDownload");
          GlobalApplication.sBacEngineMgr.DataDownload(RevitDocumentManager.GetDocumentId(uiDoc.Document), ids.ToArray(), downloadDataSets);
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
        // Needs the plug-in initialised, a connected user, an active document and the command
        // enabled; internet access is not checked.
        if (ExternalApplication.sPluginInitialised == false)
          return false;

        if (ExternalApplication.GetCommandEnableState(ExternalApplication.sIsUserConnected) == false)
          return false;

        // deal with the case we have no view - for exemple family
        if (a.ActiveUIDocument != null)
        {
          if (ExternalApplication.GetCommandEnableState(ExternalApplication.sCmdDownloadDataSets) == false)
            return false;
          return true;
        }
        return false;
      }

    } // end class

  } // end class

} // end namespace
