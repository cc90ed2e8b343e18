/*
 * Defines the Update command. Its Availability class enables it only for a project document with
 * the plugin initialised, the user connected, the update command enabled and internet reachable,
 * and only when nothing is selected or the selection holds at least one VelbeRex object.
 * BACExecute gathers definition ids from the active document or the selection, drops repeats and
 * passes them with the document id to the engine's Update call.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace VelbeRex.Revit.Addin
{
	/// <summary>
	/// Manual mode means Revit opens no transaction around this command, so any model change must
	/// start its own.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class BACUpdateCommand : BACCommandeBase
	{
		//--------------------------------------------------------------------------------
		public override bool NeedSynchrone()
		{ 
			return true;
		}

		//--------------------------------------------------------------------------------
		public class Availability : BACAvailabilityBase
		{
			//--------------------------------------------------------------------------------
			public override bool NeedSynchrone()
			{
				return true;
			}

			//--------------------------------------------------------------------------------
			public override bool BACIsCommandAvailable(UIApplication a, CategorySet b)
			{
				//No update in family context
				if (a.ActiveUIDocument == null || a.ActiveUIDocument.Document.IsFamilyDocument)
					return false;
	
				if (ExternalApplication.sPluginInitialised == false)
					return false;
				if (ExternalApplication.GetCommandEnableState(ExternalApplication.sIsUserConnected) == false)
					return false;
				if (ExternalApplication.GetCommandEnableState(ExternalApplication.sCmdUpdateObject) == false)
					return false;

				if (GlobalApplication.IsInternetAvailable())
				{
					if (a.ActiveUIDocument != null)
					{
						// Example: three selected walls, none a VelbeRex object, leave lIds empty
						// while eids.Count is 3, so the check below returns false; an empty
						// selection returns true.
						ICollection<ElementId> eids = a.ActiveUIDocument.Selection.GetElementIds();
						List<string> lIds = new List<string>();
                        
						foreach (ElementId eid in eids)
						{
							Element el = a.ActiveUIDocument.Document.GetElement(eid);

							BaseRevitObject rvtO = RevitObjectFactory.MakeRevitObject(el);
							if (rvtO != null)
							{
								if (rvtO.IsVelbeRexObject)
								{
									lIds.Add(rvtO.RvtDefinitionId);
								}
							}
						}

						return lIds.Count > 0 || eids.Count == 0;
                    }
				}
				return false;
			}
		}

		//--------------------------------------------------------------------------------
		public override Result BACExecute(Autodesk.Revit.UI.UIApplication uiApp)
		{
			Autodesk.Revit.UI.UIDocument uidoc = uiApp.ActiveUIDocument;
			if (uidoc == null)
				return Result.Succeeded;
	
			List<string> idsToUpload = new List<string>();
			// For a family document, the document itself supplies the one definition id instead of
			// the selection.
			if (uidoc.Document.IsFamilyDocument)
			{
				BaseRevitObject rvtO = RevitObjectFactory.MakeRevitObject(uidoc.Document);
				if (rvtO != null)
					idsToUpload.Add(rvtO.RvtDefinitionId);
			}
			else
			{			
				List<BaseRevitObject> rvtObjs = GetCurrentSelection(uidoc);
				foreach (BaseRevitObject ro in rvtObjs)
				{
					// Two selected objects that report the same RvtDefinitionId produce one entry,
					// and an empty selection sends an empty array.
					if (idsToUpload.Contains(ro.RvtDefinitionId) == false)
						idsToUpload.Add(ro.RvtDefinitionId);
				}
			}

			// StartGlobalCommand receives the command name just before the engine call, the same
			// sequence the upload and upstream commands follow.
			GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("Update");
			GlobalApplication.sBacEngineMgr.Update(RevitDocumentManager.GetDocumentId(uidoc.Document), idsToUpload.ToArray());
	
			return Result.Succeeded;
		}
	}
}
