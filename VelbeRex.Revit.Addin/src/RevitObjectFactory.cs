/*
 * Wraps Revit elements, whole family documents and model files as BaseRevitObject subclasses,
 * choosing the wrapper by the kind of element. MakeRevitObjects scans a project document in fixed
 * passes that all append to one list. The instance pass fills the static mMaterialToInstances map,
 * and the materials pass reads it, so the passes must run in that order. The overloads that take a
 * file path open the file through the Revit application and turn open failures into version
 * errors. The system-family overload works out a category and a family name from several sources,
 * later ones overwriting earlier ones, before it searches. The UIDocument overload sends each
 * request to one of these builders, based on download type, identifier, object kind or file
 * extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;
using RennoTor;
using VelbeRex.Revit.Addin.Dialogs;
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using VelbeRex.Revit.Addin;

namespace VelbeRex.Revit.Addin
{
	public class RevitObjectFactory
	{
		/// <summary>
		/// When this is not null, the CaoId overload of MakeRevitObject searches this list instead
		/// of scanning the document again. This code only reads it.
		/// </summary>
		static public List<BaseRevitObject> sCurrentDocumentObjects = null;
		/// <summary>
		/// Set by the CaoId overload from GetCurrentDocumentViewImage. It becomes an empty string
		/// when the export writes no file.
		/// </summary>
		static public string sCurrentDocumentViewImage = "";	// base64 encoded
		/// <summary>
		/// Assigned only after an image export has produced a file, so a failed export leaves the
		/// id from an earlier call.
		/// </summary>
		static public string sCurrentDocumentId = "";
		// enlist all types for which we want to build BaseRevitObject
		private static List<Type> mTypeList = new List<Type>()
		{
			typeof(Autodesk.Revit.DB.ViewSchedule),
			typeof(Autodesk.Revit.DB.ViewDrafting),
			typeof(ViewSheet)
		};

		// Associate Materials with their Instances
		private static Dictionary<ElementId, List<ElementId>> mMaterialToInstances = new Dictionary<ElementId, List<ElementId>>();

		#region Methods



		#region Main make object functions

		/// <summary>
		/// The type checks run in order, so Materials, family instances, the three view classes,
		/// graphics styles and fill patterns get their own wrappers. Any other element falls back
		/// to a DefaultSystemFamilyRevitObject built from inRvtElementType or from the element's
		/// own type, or null if neither is an ElementType. A null element is accepted when
		/// inRvtElementType is given: every is-check is false for null and the ?? skips the lookup,
		/// so the result wraps the type alone.
		/// </summary>
		public static BaseRevitObject MakeRevitObject(Element inRvtElement, ElementType inRvtElementType = null)	// used for instanciating instances
		{
			if (inRvtElement is Material)
			{
				return new MaterialRevitObject(inRvtElement as Material);
			}

			if (inRvtElement is FamilyInstance)
			{
				// A family instance is always paired with its own Symbol, and any inRvtElementType
				// passed in is ignored.
				return new FamilyInstanceRevitObject(inRvtElement as FamilyInstance, (inRvtElement as FamilyInstance).Symbol);
			}

			if (inRvtElement is ViewSchedule
				|| inRvtElement is ViewDrafting
				|| inRvtElement is ViewSheet)
			{
				return new ViewFamiliesRevitObjects(inRvtElement);
			}

			if (inRvtElement is GraphicsStyle)
			{
				return new LineStyleRevitObject(inRvtElement);
			}

			if (inRvtElement is FillPatternElement)
			{
				return new FillPatternRevitObject(inRvtElement);
			}

			// The document lookup runs only when no type was passed, and GetTypeId is read only
			// then.
			ElementType rvtElementType = inRvtElementType ?? inRvtElement.Document.GetElement(inRvtElement.GetTypeId()) as ElementType;
			if (rvtElementType != null)
			{
				return new DefaultSystemFamilyRevitObject(inRvtElement, rvtElementType);
			}

			return null;
		}
		/// <summary>
		/// Exports an image through a temporary .jpg path, reads the file back, deletes it and
		/// returns its bytes as base64 text. It returns an empty string if no file appears at that
		/// path.
		/// </summary>
		static public string GetCurrentDocumentViewImage( Document inRvtDocument )
		{
			String path = System.IO.Path.GetTempFileName();
			path = Path.ChangeExtension(path, ".jpg");	// better compatibility with merge
			ImageExportOptions imImageExportOptions = new ImageExportOptions();	// available options:  http://www.revitapidocs.com/2016.1/dd5130bc-2f63-c294-4487-7a684eb5df84.htm	
			imImageExportOptions.ZoomType = ZoomFitType.FitToPage;
			imImageExportOptions.PixelSize = 128;				// other valid const is 512
			// With FitDirection set to Horizontal, PixelSize is the image width, so the thumbnail
			// is 128 pixels wide.
			imImageExportOptions.FitDirection = FitDirectionType.Horizontal;	
			imImageExportOptions.HLRandWFViewsFileType = ImageFileType.JPEGLossless;
			imImageExportOptions.ImageResolution = ImageResolution.DPI_300;
			imImageExportOptions.FilePath = path;
			inRvtDocument.ExportImage(imImageExportOptions);

			// get filepath
			if( File.Exists(path) )
			{
				// the file with image is created 
				byte[] myByteArray = File.ReadAllBytes(path);
				// The file is deleted only after its bytes are in memory, so the temporary image
				// does not remain on disk.
				File.Delete(path);
				sCurrentDocumentId = RevitDocumentManager.GetDocumentId(inRvtDocument);
				return System.Convert.ToBase64String(myByteArray);
			}
			// Reached when ExportImage returned without writing the expected file;
			// sCurrentDocumentId is left unchanged.
			return "";
		}
		/// <summary>
		/// Refreshes the cached preview image first, then looks for the object whose definition id
		/// or one of whose instance ids equals inCaoId. Any exception from the image export is
		/// swallowed so that the lookup still runs. A family document can only match as a whole
		/// document. A project document is searched in sCurrentDocumentObjects when that list is
		/// set, and otherwise by a full element scan.
		/// </summary>
		public static BaseRevitObject MakeRevitObject(Document inDocument, string inCaoId ) // used for knowing if a check object is already linked
		{
			try
			{
				sCurrentDocumentViewImage = GetCurrentDocumentViewImage(inDocument);
			}
			catch (Exception)
			{
			}
			// if revit family document, just get rvt object from it
			if( inDocument.IsFamilyDocument )
			{
				// The IsFamilyDocument check above guarantees that this overload returns an
				// RFAFamilyRevitObject, not null.
				BaseRevitObject revitObject = MakeRevitObject( inDocument );
				if( revitObject.RvtDefinitionId == inCaoId )
				{
					return revitObject;
				}
				return null;
			}
			else// else try to find object in objectList
			{
				// if what we want is already a list, don't make it again,
				// also, since we already computed 'equals' for instances, our previous list has got everything we need to communicate with BACAPI
				// else compute the list
				if( sCurrentDocumentObjects != null )
				{
					// Find returns the first entry in list order that matches either the
					// definition id or any instance id.
					BaseRevitObject founObject = sCurrentDocumentObjects.Find( x => x.RvtDefinitionId == inCaoId || x.RvtInstancesIds.Contains( inCaoId ));
					if( founObject != null )
					{
						// When the match came through an instance id, the object is synchronised
						// with that exact instance. When it came through the definition id, it is
						// synchronised with the first instance if there is one. An object with no
						// instances is returned unsynchronised.
						if (founObject.RvtInstancesIds.Contains( inCaoId ))
						{
							founObject.SynchroniseWithInstanceId( inCaoId );
						}
						else if( founObject.RvtInstancesIds.Count > 0 )
						{
							// in the library the object doesn't have instances attached, we pick the current instance in doc.
							founObject.SynchroniseWithInstanceId( founObject.RvtInstancesIds[0] );
						}
						return founObject;
					}
				}
				else
				{
					// loadable family instances
					foreach( Element rvtElement in new FilteredElementCollector(inDocument).WhereElementIsNotElementType().ToElements())
					{
						// Each non-type element is wrapped and tested first. For example, with
						// inCaoId "4567", an element whose wrapper has "4567" in RvtInstancesIds
						// is returned at once.
						BaseRevitObject RObject = MakeRevitObject(rvtElement);
						if( RObject != null)
						{
							if( RObject.RvtDefinitionId == inCaoId || RObject.RvtInstancesIds.Contains( inCaoId))
							{
								return RObject;
							}
						}
						// GetValidTypes lists the types the element could switch to, so inCaoId
						// can also match a type the element does not use at the moment.
						foreach( ElementId iElTypeId in rvtElement.GetValidTypes() )
						{
							DefaultSystemFamilyRevitObject RDefObject = new DefaultSystemFamilyRevitObject(rvtElement, rvtElement.Document.GetElement( iElTypeId) as ElementType);
							{
								if( RDefObject.RvtDefinitionId == inCaoId || RDefObject.RvtInstancesIds.Contains( inCaoId))
								{
									return RDefObject;
								}
							}
						}
					}
				}
			}
			// With a cache set but no match in it, the method ends here without scanning the
			// document.
			return null;
		}
		/// <summary>
		/// Wraps a whole family document. It returns null for a project document, so callers
		/// passing a project file get null.
		/// </summary>
		public static BaseRevitObject MakeRevitObject(Document inFamilyDocument ) // used for creating rvt hierarchy for rfas
		{
			if( !inFamilyDocument.IsFamilyDocument)
			{
				return null;
			}

			return new RFAFamilyRevitObject(inFamilyDocument);
		}
		/// <summary>
		/// Opens the file and wraps it as a family document. An InvalidOperationException from
		/// OpenDocumentFile becomes a BACFileToRecentException carrying the file's Revit version
		/// and the running version. Any other exception is rethrown unchanged.
		/// </summary>
		public static BaseRevitObject MakeRevitObject( string inFamilyFile, Autodesk.Revit.ApplicationServices.Application inRvtApplication )
		{
			try 
			{
				return MakeRevitObject( inRvtApplication.OpenDocumentFile( inFamilyFile) );
			}
			catch( Autodesk.Revit.Exceptions.InvalidOperationException invOpException)
			{
				string vFile = RevitFileInfo.GetRevitFileVersion(inFamilyFile);
				string vRunningVersion = ExternalApplication.sControlledApp.ControlledApplication.VersionNumber;
				throw new BACFileToRecentException( inFamilyFile, vRunningVersion, vFile, invOpException);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Returns null when the category is INVALID, the name is blank, or nothing in the category
		/// matches. The loop keeps going after a match, so the last matching type and the last
		/// matching instance win. The break only ends the scan of one element's valid types.
		/// </summary>
		private static BaseRevitObject FindSystemFamily( Document inRvtDocument , BuiltInCategory inRvtBuiltinCategory, String familyName )
		{
			if( inRvtBuiltinCategory != BuiltInCategory.INVALID && !string.IsNullOrWhiteSpace(familyName))
			{
				FilteredElementCollector famSymbFEC = new FilteredElementCollector(inRvtDocument).OfCategory(inRvtBuiltinCategory);
				Element rvtInstanceElement = null;
				ElementType rvtTypeElement = null;

				IList<Element> famSymbIL = famSymbFEC.ToElements();
				if( famSymbIL.Count > 0)
				{

					foreach( Element iElem in famSymbIL)
					{
						
						if( iElem is ElementType)
						{
							ElementType iElemType = iElem as ElementType;
							if (iElemType != null && iElemType.FamilyName == familyName)
							{
								rvtTypeElement = iElemType;
							}
						}
						else
						{
							// A non-type element counts as a match when any of its valid types
							// belongs to familyName, even if its current type belongs to another
							// family.
							ICollection<ElementId> validTypes = iElem.GetValidTypes();
							if (validTypes.Count > 0)
							{

								foreach (ElementId iElTypeId in validTypes)
								{
									ElementType iElemType = inRvtDocument.GetElement( iElTypeId) as ElementType;
									if (iElemType != null && iElemType.FamilyName == familyName)
									{
										rvtInstanceElement = iElem;
										break;
									}
								}
							}
						}
					}
					if((rvtInstanceElement != null || rvtTypeElement != null))
					{
						// The pair goes through MakeRevitObject. If only a type matched, the type
						// alone is wrapped. If only an instance matched, the instance's current
						// type is used. A family instance always uses its own Symbol.
						return MakeRevitObject(rvtInstanceElement, rvtTypeElement);
					}
				}
			}
			return null;
		}
			
		/// <summary>
		/// Opens the model file and finds the system family described by inBacObjectCreation. The
		/// category and family name come from the creation data, then the project's VelbeRexSchema
		/// entity, then Category and custom data, then variant names. The lookup then tries a
		/// material by name, FindSystemFamily, a category scan by variant or object name, and
		/// finally a chosen or first family name. It returns null when all of these fail.
		/// </summary>
		public static BaseRevitObject MakeRevitObject( string inRvtFilePath, Autodesk.Revit.ApplicationServices.Application inRvtApplication, BACObjectCreation inBacObjectCreation, bool allowUserInteractions ) // used when creating new object or synchronizing an object already linked by user
		{
			try
			{
				Autodesk.Revit.DB.Document rvtDocument = null;
				BuiltInCategory rvtBuiltinCategory = BuiltInCategory.INVALID;	// pour l'instant les familles systèmes sont tous dans des catégories spécifiques.
				String rvtFamilyName = "";
				try 
				{
					rvtDocument = inRvtApplication.OpenDocumentFile(inRvtFilePath);
				}
				catch( Autodesk.Revit.Exceptions.InvalidOperationException invOpException)
				{
					string vFile = RevitFileInfo.GetRevitFileVersion(inRvtFilePath);
					string vRunningVersion = ExternalApplication.sControlledApp.ControlledApplication.VersionNumber;
					throw new BACFileToRecentException( inRvtFilePath, vRunningVersion, vFile, invOpException);
				}
				// Returns null when OpenDocumentFile yields no document.
				if (rvtDocument == null)
				{
					return null;
				}

				string rvtCategory = "";
				string rvtFamName = "";
				if (DefaultSystemFamilyRevitObject.GetCategoryAndFamilyNameFromUbo(inBacObjectCreation, out rvtCategory, out rvtFamName))
			{ 
					// TryParse leaves the category at its default on failure, so it is set back
					// to INVALID then; the check below relies on that.
					if (!Enum.TryParse(rvtCategory, out rvtBuiltinCategory))
					{
						rvtBuiltinCategory = BuiltInCategory.INVALID;
					}
					rvtFamilyName = rvtFamName;
				}
				// All the fallback sources below run only when the first source left either the
				// category or the family name unusable.
				if(rvtBuiltinCategory == BuiltInCategory.INVALID || String.IsNullOrWhiteSpace(rvtFamilyName))
				{
					// find if item is in bac_project
					foreach (Schema iSch in Schema.ListSchemas())
					{
						// Only the schema with this exact name is read. Its FamilyName field
						// replaces rvtFamilyName whenever the project information carries a valid
						// entity.
						if (iSch.SchemaName == "VelbeRexSchema")
						{
							Entity iEnt = rvtDocument.ProjectInformation.GetEntity(iSch);
							if (iEnt != null && iEnt.IsValid())
							{
								rvtFamilyName = iEnt.Get<String>("FamilyName");
								try
								{
									// FamilyCategory holds the category as integer text and is
									// cast straight to BuiltInCategory. Text that does not parse
									// leaves the category as it was.
									String rvtFamilyBuildInCategory = iEnt.Get<String>("FamilyCategory");
									if( !String.IsNullOrEmpty(rvtFamilyBuildInCategory))
									{
										int rvtFBI = -1;
										if( Int32.TryParse(rvtFamilyBuildInCategory, out rvtFBI) )
										{
											rvtBuiltinCategory = (BuiltInCategory) rvtFBI;
										}
									}
								}
								catch
								{
								}
							}
						}
					}
					// Category holds an enum member name here, whereas the custom data Category
					// below holds an integer. An unknown name makes Enum.Parse throw, and the
					// outer catch passes that exception to the caller.
					if( !string.IsNullOrEmpty( inBacObjectCreation.Category) )
					{
						rvtBuiltinCategory = (BuiltInCategory) Enum.Parse( typeof (BuiltInCategory ), inBacObjectCreation.Category );
					}
					if( inBacObjectCreation.CustomData.FindCustomData( "Category" ) != null)
					{
						int rFBI = -1;
						if( Int32.TryParse( inBacObjectCreation.CustomData.FindCustomData( "Category" ), out rFBI ))
						{
							rvtBuiltinCategory = (BuiltInCategory) rFBI;
						}
					}
					if( inBacObjectCreation.CustomData.FindCustomData( "FamilyName" ) != null )
					{
						rvtFamilyName = inBacObjectCreation.CustomData.FindCustomData( "FamilyName" );
					}
					// As a last source, the first element type whose Name equals a variant name
					// supplies both the category and the family name.
					if(rvtBuiltinCategory == BuiltInCategory.INVALID || String.IsNullOrWhiteSpace(rvtFamilyName))
					{
						FilteredElementCollector elementTypes = new FilteredElementCollector(rvtDocument).WhereElementIsElementType();

						foreach (Element rvtElement in elementTypes)
						{
							if( rvtElement is ElementType)
							{
								// find if family name is in list of variants
								if( inBacObjectCreation.Variants.Find( x => x.Name == rvtElement.Name) != null)
								{
									rvtBuiltinCategory = (BuiltInCategory) rvtElement.Category.Id.IntegerValue;
									rvtFamilyName = (rvtElement as ElementType).FamilyName;
									break;
								}
							}
						}
					}
				}
				
				// Material files are matched by name: an object named "Concrete.rvt" looks for a
				// material called "Concrete".
				if( rvtBuiltinCategory == BuiltInCategory.OST_Materials )
				{
					// check material first (name of rfa family and name of material file are the same)
					var matName = Path.GetFileNameWithoutExtension(inBacObjectCreation.Name);
					Element matEle = (new FilteredElementCollector(rvtDocument).OfCategory(rvtBuiltinCategory)).Where( x => x.Name == matName).FirstOrDefault();
					if( matEle != null )
					{
						return  MakeRevitObject(matEle);
					}
				}
				
				BaseRevitObject ret = FindSystemFamily( rvtDocument, rvtBuiltinCategory, rvtFamilyName);

				// variants may have same familyname but different Name, we need it
				// ALGO: test all rvtElements with GetValidTypes and only fails if -> no instances of ValidTypes, if type already exists ok we just switch type, else ?
				List<String> alltemporary = new List<string>(); 
				// Returns as soon as both an instance and a type matching a variant or the object
				// name have been seen. They can come from different elements. The type is the
				// latest match so far, and a family instance still uses its own Symbol.
				if (ret == null && rvtBuiltinCategory != BuiltInCategory.INVALID)
				{
					FilteredElementCollector categoryCollector = new FilteredElementCollector(rvtDocument).OfCategory(rvtBuiltinCategory);
					Element rvtElement = null;
					ElementType rvtElementType = null;
					foreach (Element iElem in categoryCollector)
					{
						if( iElem is ElementType)
						{
							if( !alltemporary.Contains( ( iElem as ElementType).FamilyName))
							{
								alltemporary.Add( ( iElem as ElementType).FamilyName );
							}
							if( inBacObjectCreation.Variants.Find( x => x.Name == iElem.Name) != null || inBacObjectCreation.Name == iElem.Name)
							{
								rvtElementType = iElem as ElementType;
							}
						}
						else
						{
							ICollection<ElementId> validTypes = iElem.GetValidTypes();
							if (validTypes.Count > 0)
							{

								foreach (ElementId iElTypeId in validTypes)
								{
									ElementType currentElType = rvtDocument.GetElement( iElTypeId) as ElementType;
									if (currentElType != null)
									{
										// find variant with same name as Element
										// else try to find same name as object
										if( inBacObjectCreation.Variants.Find( x => x.Name == currentElType.Name) != null || inBacObjectCreation.Name == currentElType.Name )
										{
											rvtElement = iElem;
											break;
										}
									}
								}
							}
						}
						// it can happen (testing) that lots of famillies are loaded, so it is a god idea to break as soon as a good instance/type is found
						if( rvtElement != null && rvtElementType != null)
						{
							return MakeRevitObject(rvtElement, rvtElementType);
						}
					}
				}

				// With the category INVALID, alltemporary is empty, so the dialog has no choices
				// and the non-interactive branch returns nothing.
				if (ret == null)
				{
					// doesn't exist, query a dialog to choose from alltemporary
					if( allowUserInteractions )		// if we are instanciating fronm Python restricted modde, then popup windows are not allowed.
					{
						// Builds one radio button per collected family name, each on its own line
						// because of the flow break. If the dialog is confirmed with a button
						// checked, FindSystemFamily runs again with that name. Cancelling or
						// checking nothing falls through to return null.
						ChooseFamilyNameDlg myDlg = new ChooseFamilyNameDlg();
						List<RadioButton> radioButtons = new List<RadioButton>();
						
						foreach(String named in alltemporary)
						{
							RadioButton newB = new RadioButton();
							newB.AutoSize = true;
							newB.Text = named;
							myDlg.flowLayoutPanel1.Controls.Add( newB );
							myDlg.flowLayoutPanel1.SetFlowBreak( newB, true);
							radioButtons.Add( newB );
						}
						if( myDlg.ShowDialog() == DialogResult.OK)
						{
							RadioButton chosen = radioButtons.Find(x => x.Checked );
							if( chosen != null && rvtBuiltinCategory != BuiltInCategory.INVALID )
							{
								return FindSystemFamily( rvtDocument, rvtBuiltinCategory, chosen.Text );
							}
						}

					}
					else
					{
						// we choose a family and set the right instance
						if( alltemporary != null && alltemporary.Count > 0)	// we didn't find a correct variant, should be under dialog option, set to false for now
						{
							// Without user interaction, the first family name the collector met is
							// used.
							string firstElement = alltemporary.ElementAt(0);
							return FindSystemFamily( rvtDocument, rvtBuiltinCategory, firstElement );
						}
					}
				}
				return ret;
			}
			catch
			{
				// A bare throw keeps the original stack trace for both the version errors and the
				// Enum.Parse errors.
				throw;
			}

		}

		/// <summary>
		/// InsertInstancesToObjectList attaches instances only to definitions already in ret, so it
		/// must follow GetObjectsElementTypes. Views, lines and patterns are added after it and get
		/// no instances from that pass.
		/// </summary>
		public static List<BaseRevitObject > MakeRevitObjects( Document inRvtProjectDocument)
		{
			List<BaseRevitObject> ret = new List<BaseRevitObject>();
			GetObjectsElementTypes( ret, inRvtProjectDocument );
			InsertInstancesToObjectList( ret, inRvtProjectDocument);
			GetObjectsViews( ret, inRvtProjectDocument );
			GetObjectsMaterials( ret, inRvtProjectDocument ); // Materials must be computed after InsertInstancesToObjectList
			GetObjectsLines(ret, inRvtProjectDocument);
			GetObjectsPatterns( ret, inRvtProjectDocument );
			return ret;
		}
		#endregion // main make object functions

		/// <summary>
		/// Adds one definition object, with no instance, per qualifying element type. The type
		/// needs a Model or Annotation category, or must be a group type; types without a category
		/// are skipped. Curtain wall mullion symbols are each added as system families. Loadable,
		/// non-in-place, user-created families add only their first symbol. Other family symbols
		/// are skipped, and every non-symbol type is added.
		/// </summary>
		public static void GetObjectsElementTypes( List<BaseRevitObject> ret, Document inRvtProjectDocument)
		{
			if (ret == null)
			{
				ret = new List<BaseRevitObject>();
			}
			
			List<Family> usedFamilies = new List<Family>();

			// instance
			FilteredElementCollector elementTypes = new FilteredElementCollector( inRvtProjectDocument ).WhereElementIsElementType();

			foreach( Element rvtElement in elementTypes.ToElements())
			{
				ElementType rvtElementType = rvtElement as ElementType;
				if (rvtElementType != null)
				{
					if (rvtElementType.Category != null)
					{
						if( rvtElementType.Category.CategoryType == CategoryType.Model
							|| rvtElementType.Category.CategoryType == CategoryType.Annotation 
							|| rvtElementType is GroupType )
						{
							if (rvtElementType is FamilySymbol)
							{
								FamilySymbol rvtFamilySymbol = rvtElementType as FamilySymbol;
								// The comparison uses the enum member name. A category id with no
								// named member turns into digits and never matches.
								if( ((BuiltInCategory)rvtFamilySymbol.Family.FamilyCategoryId.IntegerValue).ToString() == "OST_CurtainWallMullions")
								{
									BaseRevitObject newObject = new DefaultSystemFamilyRevitObject( null, rvtElementType );
									ret.Add( newObject );
								}
								else if (!rvtFamilySymbol.Family.IsInPlace
									 && rvtFamilySymbol.Family.IsUserCreated // we keep only rfa  else system family: walls, floors.., others families must*have* a FamilySymbol
									 && !usedFamilies.Exists(x=>x.Id == rvtFamilySymbol.Family.Id))		// we keep only ONE symbol per family
								{
									BaseRevitObject newObject = new FamilyInstanceRevitObject( null, rvtFamilySymbol );
									ret.Add( newObject );
									usedFamilies.Add( rvtFamilySymbol.Family );
								}
							}
							else
							{
								BaseRevitObject newObject = new DefaultSystemFamilyRevitObject( null, rvtElementType );
								ret.Add( newObject );
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// For each categorised non-type element that is a model element or a group, finds its
		/// definition in ret and appends its instance id and type name. Definitions are matched by
		/// the decimal text of the type id, or of the family id for non-mullion family symbols. For
		/// example, a type with id 312345 is looked up as "312345". Material usage is recorded even
		/// when no definition is found.
		/// </summary>
		public static void InsertInstancesToObjectList(List<BaseRevitObject> ret, Document inRvtProjectDocument)
		{
			if (ret == null)
			{
				// A null list returns before the map is cleared, so the map keeps the previous
				// document's entries.
				return;
			}

			mMaterialToInstances.Clear();

			foreach (Element rvtElement in new FilteredElementCollector(inRvtProjectDocument).WhereElementIsNotElementType().ToElements())
			{
				if (rvtElement.Category != null)
				{
					ElementType rvtElementType = rvtElement.Document.GetElement(rvtElement.GetTypeId()) as ElementType;
					if (rvtElement.Category.CategoryType == CategoryType.Model || rvtElementType is GroupType)
					{
						if (rvtElementType != null)
						{
							BaseRevitObject cDef = ret.Find(x => x.RvtDefinitionId == rvtElementType.Id.IntegerValue.ToString());
							if (rvtElementType is FamilySymbol)
							{
								FamilySymbol rvtFamilySymbol = rvtElementType as FamilySymbol;
								if (((BuiltInCategory)rvtFamilySymbol.Family.FamilyCategoryId.IntegerValue).ToString() != "OST_CurtainWallMullions")
								{
									cDef = ret.Find(x => x.RvtDefinitionId == rvtFamilySymbol.Family.Id.IntegerValue.ToString());
								}
							}
							if (cDef != null)
							{
								// The id and the type name are appended together, so position i in
								// both lists describes the same instance.
								cDef.RvtInstancesIds.Add(rvtElement.Id.IntegerValue.ToString());
								cDef.RvtInstanceCurrentTypes.Add(rvtElementType.Name);
							}

							// Passing false leaves out paint materials, so only materials that are
							// part of the element's geometry are recorded.
							foreach (ElementId materialId in rvtElement.GetMaterialIds(false))
							{
								// mMaterialToInstances is static and is cleared at the start of
								// each pass, so it only holds instances of the current document.
								if (!mMaterialToInstances.ContainsKey(materialId))
								{
									mMaterialToInstances[materialId] = new List<ElementId>() { rvtElement.Id };
								}
								else
								{
									mMaterialToInstances[materialId].Add(rvtElement.Id);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds a wrapper for each sheet, schedule and drafting view that the multiclass filter
		/// returns. ImageView derives from ViewDrafting, so the filter lets it through and it is
		/// dropped here together with view-specific elements. A drafting view whose current type is
		/// not valid for it is skipped too.
		/// </summary>
		public static void GetObjectsViews( List<BaseRevitObject> ret, Document inRvtProjectDocument)
		{
			if (ret == null)
			{
				ret = new List<BaseRevitObject>();
			}

			ElementMulticlassFilter views = new ElementMulticlassFilter( mTypeList );
			foreach( Element rvtElement in new FilteredElementCollector(inRvtProjectDocument).WherePasses(views).ToElements())
			{
				if( rvtElement is ImageView || rvtElement.ViewSpecific)
				{
					continue;
				}
				if( rvtElement is ViewDrafting && !rvtElement.IsValidType( rvtElement.GetTypeId() ))
				{
					continue;
				}
				BaseRevitObject newObject = MakeRevitObject( rvtElement, null);
				if (newObject != null)
				{
					ret.Add( newObject );
				}
			}
		}
		/// <summary>
		/// Wraps every element in the Materials category, then replaces its instance lists with the
		/// elements that InsertInstancesToObjectList recorded for that material. A material no
		/// element uses ends up with empty lists.
		/// </summary>
		static public void GetObjectsMaterials( List<BaseRevitObject> ret, Document inRvtProjectDocument)
		{
			if (ret == null)
			{
				ret = new List<BaseRevitObject>();
			}
			// materials
			foreach( Element rvtElement in new FilteredElementCollector( inRvtProjectDocument ).OfCategory( BuiltInCategory.OST_Materials ).ToElements() )
			{
				BaseRevitObject newObject = MakeRevitObject(rvtElement, null);
				newObject.RvtInstancesIds.Clear();
				newObject.RvtInstanceCurrentTypes.Clear();

				if (mMaterialToInstances.ContainsKey(rvtElement.Id))
				{
					foreach (ElementId materialInstanceId in mMaterialToInstances[rvtElement.Id])
					{
						newObject.RvtInstancesIds.Add(materialInstanceId.ToString());
						// An empty name is stored whenever the id does not resolve to an
						// ElementType, which keeps both lists the same length.
						ElementType systemElType = inRvtProjectDocument.GetElement(materialInstanceId) as ElementType;
						newObject.RvtInstanceCurrentTypes.Add(systemElType?.Name ?? string.Empty);
					}
				}

				if (newObject != null)
				{
					ret.Add(newObject);
				}
			}
		}

		/// <summary>
		/// Adds graphics styles whose category is one of the document's line categories, as
		/// returned by Utils.GetLineCategories. Names containing "&lt;" are excluded. Instance
		/// lists are cleared because line styles carry no instances here.
		/// </summary>
		public static void GetObjectsLines( List<BaseRevitObject> ret, Document inRvtProjectDocument)
		{
			if (ret == null)
			{
				ret = new List<BaseRevitObject>();
			}
			List<ElementId> listLineCategories = Utils.GetLineCategories( inRvtProjectDocument );
			// Line Styles
			foreach (Element rvtElement in new FilteredElementCollector( inRvtProjectDocument ).OfClass( typeof( GraphicsStyle ) ).ToElements() )
			{
				GraphicsStyle rvtGraphicStyle = rvtElement as GraphicsStyle;
				if ( listLineCategories.Contains(rvtGraphicStyle.GraphicsStyleCategory.Id ))
				{
					BaseRevitObject newObject = MakeRevitObject(rvtGraphicStyle, null);
					if( !rvtGraphicStyle.Name.Contains("<") && newObject != null)
					{
						newObject.RvtInstancesIds.Clear();
						newObject.RvtInstanceCurrentTypes.Clear();
						ret.Add( newObject );
					}
				}
			}
		}
		/// <summary>
		/// Adds every fill pattern whose name has no "&lt;", with empty instance lists. Fetching
		/// the element again by its own id returns the same pattern as an Element.
		/// </summary>
		public static void GetObjectsPatterns( List<BaseRevitObject> ret,Document inRvtProjectDocument)
		{
			if (ret == null)
			{
				ret = new List<BaseRevitObject>();
			}
			// Line Patterns
			foreach( FillPatternElement fillPattern in new FilteredElementCollector( inRvtProjectDocument ).OfClass( typeof( FillPatternElement ) ).OfType<FillPatternElement>().ToList() )
			{
				Element rvtFillPattern = inRvtProjectDocument.GetElement( fillPattern.Id );
				BaseRevitObject newObject = MakeRevitObject(rvtFillPattern, null);
				if (!rvtFillPattern.Name.Contains("<")  && newObject != null)
				{
					newObject.RvtInstancesIds.Clear();
					newObject.RvtInstanceCurrentTypes.Clear();
					ret.Add( newObject );
				}
			}
		}
		// special make ro function when we don't have anything else than an instance of a doc (should be deleted if possible) (ex : selection)
		public static BaseRevitObject MakeRevitObject(Autodesk.Revit.UI.UIDocument inRvtUIDocument, BACObjectCreation inVelbeRexObjectCreation, BACCallback.DownloadType inVelbeRexDownloadType, bool allowUserInteractions )
		{
			// Branches are tried in order and the first that applies decides the result. For
			// example, a creation with a CaoID is looked up in the open document even when its
			// UboKind is "SystemFamily". Custom data Category and FamilyName are read once here,
			// and their presence also affects the first branch and the last one.
			string rvtModelPath = inVelbeRexObjectCreation.ModelPath;
			string ext = System.IO.Path.GetExtension( rvtModelPath );
			string rvtCategory = inVelbeRexObjectCreation.CustomData.FindCustomData( "Category" );
			string rvtFamilyName = inVelbeRexObjectCreation.CustomData.FindCustomData( "FamilyName" );
			
			Autodesk.Revit.ApplicationServices.Application rvtApplication = null;
			if( inRvtUIDocument != null )
			{
				// Uses the application behind the UI document, or the global UI application when
				// no UI document is given.
				rvtApplication = inRvtUIDocument.Application.Application;
			}
			else
			{
				rvtApplication = GlobalApplication.sUIApp.Application;
			}
			// case: we are using bactool to zip a file onto a rfa
			if( inVelbeRexDownloadType == BACCallback.DownloadType.kImportProperties
				&& rvtCategory == null && rvtFamilyName == null)	// custom data should not be present.
			{
				if( inRvtUIDocument.Document != null && inRvtUIDocument.Document.IsFamilyDocument)
				{
					return MakeRevitObject( inRvtUIDocument.Document );
				}
				else
				{
					return PickElement( inRvtUIDocument );
				}
			}
			else if( !String.IsNullOrWhiteSpace( inVelbeRexObjectCreation.CaoID))
			{
				return MakeRevitObject( inRvtUIDocument.Document, inVelbeRexObjectCreation.CaoID);
			}
			else if (inVelbeRexObjectCreation.UboKind == "RFAFamily")
			{
				return MakeRevitObject( rvtModelPath, rvtApplication);		// need only here
			}
			else if (inVelbeRexObjectCreation.UboKind == "SystemFamily")
			{
				return MakeRevitObject(rvtModelPath, rvtApplication, inVelbeRexObjectCreation, allowUserInteractions);
			}
			else if( OSTEnum.UBO_ViewsElements.Contains(inVelbeRexObjectCreation.UboKind))
			{
				// Returns the first sheet, schedule or drafting view the collector yields from the
				// opened file. It returns null if there is none.
				Autodesk.Revit.DB.Document docViews = rvtApplication.OpenDocumentFile( rvtModelPath );
				if (docViews != null)
				{
					ElementMulticlassFilter views = new ElementMulticlassFilter( mTypeList );
					foreach( Element rvtElement in new FilteredElementCollector(docViews).WherePasses(views))
					{
						if( rvtElement is ViewSheet)
						{
							return MakeRevitObject(rvtElement, null);
						}
						if( rvtElement is ViewSchedule)
						{
							return MakeRevitObject(rvtElement, null);
						}
						if( rvtElement is ViewDrafting)
						{
							return MakeRevitObject(rvtElement, null);
						}
					}
				}
				return null;
			}
			else if (inVelbeRexObjectCreation.UboKind == "Material")
			{
				Document docMat = rvtApplication.OpenDocumentFile( rvtModelPath );
				if (docMat != null)
				{
					foreach( Element rvtMat in new FilteredElementCollector( docMat ).OfCategory(BuiltInCategory.OST_Materials))
					{
						// Unlike the system-family overload, the material name must equal the
						// object name exactly, extension included.
						if( rvtMat.Name == inVelbeRexObjectCreation.Name)
						{
							return MakeRevitObject( rvtMat, null );
						}
					}
				}
				return null;
			}
			else if( inVelbeRexObjectCreation.UboKind == "LineStyle")
			{
				Document docMat = rvtApplication.OpenDocumentFile( rvtModelPath );
				if (docMat != null)
				{
					List<ElementId> listLineCategories = Utils.GetLineCategories( docMat );
					foreach (Element rvtElement in new FilteredElementCollector( docMat ).OfClass( typeof( GraphicsStyle) ).ToElements() )
					{
						GraphicsStyle rvtGraphicStyle = rvtElement as GraphicsStyle;
						// A graphics style must both belong to a line category and carry the
						// object's exact name.
						if ( listLineCategories.Contains(rvtGraphicStyle.GraphicsStyleCategory.Id ) && rvtElement.Name == inVelbeRexObjectCreation.Name)
						{
							return MakeRevitObject(rvtGraphicStyle, null);
						}
					}
				}
				return null;
			}
			else if( inVelbeRexObjectCreation.UboKind == "FillPattern")
			{
				Document docFillPat = rvtApplication.OpenDocumentFile( rvtModelPath );
				if (docFillPat != null)
				{
					foreach( FillPatternElement fillPattern in new FilteredElementCollector( docFillPat ).OfClass( typeof( FillPatternElement ) ).OfType<FillPatternElement>().ToList() )
					{
						Element rvtFillPattern = docFillPat.GetElement( fillPattern.Id );
						// The first fill pattern whose name equals the object name is wrapped.
						if( rvtFillPattern.Name == inVelbeRexObjectCreation.Name)
						{
							return  MakeRevitObject(rvtFillPattern, null);
						}
					}
				}
				return null;
			}
			else if( string.Compare(ext, ".rfa", StringComparison.OrdinalIgnoreCase ) == 0)
			{
				return MakeRevitObject( rvtModelPath, rvtApplication );
			}
			else if( string.Compare(ext, ".rvt", StringComparison.OrdinalIgnoreCase ) == 0 || string.Compare( ext, ".rte", StringComparison.OrdinalIgnoreCase ) == 0)
			{
				return MakeRevitObject( rvtModelPath, rvtApplication, inVelbeRexObjectCreation, allowUserInteractions );
			}
			else if ( !string.IsNullOrEmpty(rvtCategory) && !string.IsNullOrEmpty(rvtFamilyName))
			{
				try
				{
					// Category here is an enum member name. A name that fails to parse, or any
					// other exception, is swallowed and the method returns null.
					BuiltInCategory rvtBuiltinCategory = (BuiltInCategory) Enum.Parse(typeof(BuiltInCategory),rvtCategory);
					if( rvtBuiltinCategory != BuiltInCategory.INVALID && !String.IsNullOrWhiteSpace(rvtFamilyName))
					{
						IList<Element> listelems = new FilteredElementCollector(inRvtUIDocument.Document).OfCategory(rvtBuiltinCategory).ToElements();
						if( listelems.Count > 0)
						{
							foreach( Element iElem in listelems)
							{
								if( !(iElem is ElementType))
								{
									ICollection<ElementId> validTypes = iElem.GetValidTypes();
									if (validTypes.Count > 0)
									{
										foreach (ElementId iElTypeId in validTypes)
										{
											ElementType currentElType = inRvtUIDocument.Document.GetElement( iElTypeId) as ElementType;
											if (currentElType != null)
											{
												if (currentElType.FamilyName == rvtFamilyName)
												{
													// Returns the first placed element that has a valid
													// type in the requested family. A family instance is
													// wrapped with its own Symbol rather than
													// currentElType.
													return MakeRevitObject( iElem, currentElType );
												}
											}
										}
									}
								}
							}

						}
					}
				}
				catch
				{
				}
			}
			return null;
		}

		// called when method fails in returning element
		private static BaseRevitObject PickElement( Autodesk.Revit.UI.UIDocument inDocument)
		{
			// Asks the user to pick one element. Cancelling the pick throws the Revit
			// OperationCanceledException, which this method does not catch.
			Reference pickedRef = inDocument.Selection.PickObject(ObjectType.Element, Resources.PickingSelectAnyObject);
			if( pickedRef != null)
			{
				Element pickedElement = inDocument.Document.GetElement(pickedRef.ElementId );
				if( pickedElement != null)
				{
					// An element picked inside a family document stands for the whole family, so
					// the document is wrapped instead of the element.
					if( pickedElement.Document.IsFamilyDocument)
					{
						return MakeRevitObject( inDocument.Document );
					}
					return MakeRevitObject(pickedElement, null);
				}
			}
			return null;
		}

		#endregion
	}
}
