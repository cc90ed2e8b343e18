/*
 * Defines the Upload command, which sends definition ids of Revit objects, with the document's id,
 * to the engine's Upload call. Availability needs the plugin initialised, the user connected,
 * internet reachable and the upload command enabled. It then needs an active document whose
 * selection is empty or holds at least one uploadable object. A system-family object counts as
 * uploadable when configuration allows its built-in category, or, when it has no category, when
 * its category name is one of the three fill-pattern or line-style names. BACExecute applies the
 * same filter before uploading.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using VelbeRex.Revit.Addin.Tools.Auxiliary;

namespace VelbeRex.Revit.Addin
{
	[Transaction(TransactionMode.Manual)]
	internal class BACUploadObjectCommand : BACCommandeBase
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
                if (ExternalApplication.GetCommandEnableState(ExternalApplication.sCmdUpload) == false)
                    return false;

                if (a.ActiveUIDocument != null)
                {
					// The loop returns on the first object that qualifies. Example: a selection of
					// one system-family object whose category upload is disabled in config falls
					// through the loop and ends at return false.
					List<BaseRevitObject> rvtObjs = GetCurrentSelection(a.ActiveUIDocument);
					{
						if (rvtObjs.Count == 0)
                            return true;

						foreach (BaseRevitObject rvtO in rvtObjs)
						{
							if (rvtO is DefaultSystemFamilyRevitObject == false)
								return true;
							if (rvtO is FamilyInstanceRevitObject == true)
								return true;
							
							// When RvtCategory is null, as it is in the else branch below, catName
							// comes from GetNullCategoryName(), so the three names are compared
							// against that value.
							string catName = rvtO.RvtCategory == null ? rvtO.GetNullCategoryName() : rvtO.RvtCategory.Name;
							if (rvtO.IsSystemFamily && rvtO.RvtCategory != null)
							{
								// For built-in categories, the integer value of the category's Id
								// matches a BuiltInCategory enum value, and that value is passed
								// to the config check.
								BuiltInCategory bic = (BuiltInCategory)rvtO.RvtCategory.Id.IntegerValue;
								if (GlobalApplication.sConfig.IsSystemFamilyUploadEnabled(bic))
									return true;
							}
							else if (rvtO.IsSystemFamily)
							{
								if (catName == "Fill Pattern Model" || catName == "Fill Pattern Drafting" || catName == "Line Style")
                                    return true;
							}
						}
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
				uidoc = PromptDocument(uiApp);

            if (uidoc == null)
				return Result.Succeeded;
			
			if (uidoc.Document.IsFamilyDocument)
			{
				BaseRevitObject rvtO = RevitObjectFactory.MakeRevitObject(uidoc.Document);
				if (rvtO != null)
				{
					string catName = rvtO.RvtCategory == null ? rvtO.GetNullCategoryName() : rvtO.RvtCategory.Name;
					// The family branch tests the DefaultSystemFamilyRevitObject type, while the
					// project branch below tests IsSystemFamily. A disallowed system family
					// returns before any upload.
					if (rvtO is DefaultSystemFamilyRevitObject && rvtO.RvtCategory != null)
					{
						BuiltInCategory bic = (BuiltInCategory)rvtO.RvtCategory.Id.IntegerValue;
						if (GlobalApplication.sConfig.IsSystemFamilyUploadEnabled(bic) == false)
							return Result.Succeeded;
					}
					else if (rvtO is DefaultSystemFamilyRevitObject && catName != "Fill Pattern Model" && catName != "Fill Pattern Drafting" && catName != "Line Style")
						return Result.Succeeded;

					List<string> idsToUpload = new List<string> {rvtO.RvtDefinitionId.ToString()};
					
					GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("Upload");
					GlobalApplication.sBacEngineMgr.Upload(RevitDocumentManager.GetDocumentId(uidoc.Document), idsToUpload.ToArray());
				}
			}
			else
			{
				List<BaseRevitObject> rvtObjs = GetCurrentSelection(uidoc);
				// An empty selection writes the active view ids file and uploads an empty id
				// array. A non-empty selection whose objects are all filtered out uploads nothing.
				if (rvtObjs.Count == 0)
				{
					uidoc.CreateActiveViewIdsFile();
					GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("Upload");
					GlobalApplication.sBacEngineMgr.Upload(RevitDocumentManager.GetDocumentId(uidoc.Document), new string[0]);
				}
				else
				{
					List<string> idsToUpload = new List<string>();
					foreach (BaseRevitObject rvtO in rvtObjs)
					{
						string catName = rvtO.RvtCategory == null ? rvtO.GetNullCategoryName() : rvtO.RvtCategory.Name;
						if (rvtO.IsSystemFamily && rvtO.RvtCategory != null)
						{
							BuiltInCategory bic = (BuiltInCategory)rvtO.RvtCategory.Id.IntegerValue;
							if (GlobalApplication.sConfig.IsSystemFamilyUploadEnabled(bic) == false)
								continue;
						}
						else if (rvtO.IsSystemFamily && catName != "Fill Pattern Model" && catName != "Fill Pattern Drafting" && catName != "Line Style")
							continue;

						// Two kept objects that share a definition id produce one entry.
						if (idsToUpload.Contains(rvtO.RvtDefinitionId) == false)
							idsToUpload.Add(rvtO.RvtDefinitionId);
					}

					if (idsToUpload.Count > 0)
					{
						GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("Upload");
						GlobalApplication.sBacEngineMgr.Upload(RevitDocumentManager.GetDocumentId(uidoc.Document), idsToUpload.ToArray());
					}
				}
			}

			return Result.Succeeded;
		}
	}
}
