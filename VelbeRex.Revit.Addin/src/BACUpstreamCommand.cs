/*
 * Defines the Upstream command, which passes definition ids with the document id to the engine's
 * Upstream call. In a family document, both availability and execution use the object built from
 * the document itself; in a project they use the selection. After the plugin, connection,
 * internet, document and enable-state checks, availability needs either a VelbeRex family document
 * or a selection that is empty or holds a VelbeRex object whose current type has no linked variant
 * ids.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using VelbeRex.Revit.Addin.Tools.Auxiliary;

namespace VelbeRex.Revit.Addin
{
	[Transaction(TransactionMode.Manual)]
	public class BACUpstreamCommand : BACCommandeBase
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
                if (ExternalApplication.sPluginInitialised == false)
                    return false;
                if (ExternalApplication.GetCommandEnableState(ExternalApplication.sIsUserConnected) == false)
                    return false;

                if (!GlobalApplication.IsInternetAvailable())
                    return false;
                if (a.ActiveUIDocument == null)
                    return false;
                if (ExternalApplication.GetCommandEnableState(ExternalApplication.sCmdUpstream) == false)
                    return false;

				// eids is set only in the project branch. The family branch returns on both of its
				// paths, so eids is always assigned by the final return.
				ICollection<ElementId> eids;
				if (a.ActiveUIDocument.Document.IsFamilyDocument)
				{
					BaseRevitObject rvtO = RevitObjectFactory.MakeRevitObject(a.ActiveUIDocument.Document);
					if (rvtO != null && rvtO.IsVelbeRexObject)
						return true;
					else
						return false;
				}
				else
				{
					eids = a.ActiveUIDocument.Selection.GetElementIds();
					foreach (ElementId eid in eids)
					{
						Element el = a.ActiveUIDocument.Document.GetElement(eid);

						BaseRevitObject rvtO = RevitObjectFactory.MakeRevitObject(el);
						// Example: two selected VelbeRex elements whose types each have one linked
						// variant id never return here, and with eids.Count at 2 the method
						// returns false.
						if (rvtO != null && rvtO.IsVelbeRexObject && rvtO.CurrentType.VelbeRexLinkedVariantIds.Count() < 1)
						{
							return true;
						}
					}
				}

                return eids.Count == 0;
            }
        }

		//--------------------------------------------------------------------------------
		public override Result BACExecute(Autodesk.Revit.UI.UIApplication uiApp)
		{
			UIDocument uidoc = uiApp.ActiveUIDocument;
            if (uidoc == null)
				uidoc = PromptDocument(uiApp);

            if (uidoc == null)
				return Result.Succeeded;
			
			Autodesk.Revit.DB.Document doc = uidoc.Document;

			if (doc.IsFamilyDocument)
			{
				BaseRevitObject rvtO = RevitObjectFactory.MakeRevitObject(doc);
				if (rvtO != null)
				{
					List<string> idsToUpload = new List<string> {rvtO.RvtDefinitionId.ToString()};

					GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("Upstream");
					GlobalApplication.sBacEngineMgr.Upstream(RevitDocumentManager.GetDocumentId(doc), idsToUpload.ToArray());
				}
			}
			else
			{
				// Unlike Upload, an empty selection here calls Upstream with an empty array and
				// writes no active view ids file.
				List<BaseRevitObject> rvtObjs = GetCurrentSelection(uidoc, true);
				if (rvtObjs.Count == 0)
				{
					GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("Upstream");
					GlobalApplication.sBacEngineMgr.Upstream(RevitDocumentManager.GetDocumentId(doc), new string[0]);
				}
				else
				{
					List<string> definitionIds = new List<string>();
					// rvtObjs is non-empty here, so its first object always adds an id and
					// definitionIds is never empty; later objects with a repeated id are skipped.
					foreach (BaseRevitObject rvtO in rvtObjs)
					{
						if (definitionIds.Contains(rvtO.RvtDefinitionId) == false)
							definitionIds.Add(rvtO.RvtDefinitionId);
					}

					GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("Upstream");
					GlobalApplication.sBacEngineMgr.Upstream(RevitDocumentManager.GetDocumentId(doc), definitionIds.ToArray());
				}
			}

			return Result.Succeeded;
		}
	}
}
