/*
 * Holds the collection data the drafter panel shows and builds its display lists from it. The
 * XML-serialized types Drasanix, DrasanixCollection, Object and Model describe the collections
 * file, and CurrentDrasanix describes the current-collection file. DrafterData loads both at
 * construction: it resolves a local folder from registry settings, reads the stored folder path,
 * then the collections file, and puts in a single placeholder collection when that read fails.
 * CreateCategoriesList and then CreateModelsList filter the collection whose Id matches the shared
 * preferences' current project id into two observable lists. Exceptions are gathered and logged
 * only when the object is finalized.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using RennoTor;
using System.ComponentModel;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Media.Imaging;

namespace VelbeRex.Revit.Addin.Drafter
{
	/// <summary>
	/// One model file of an object; ToString shows FileName rather than Name.
	/// </summary>
	public class Model
	{	
		public string Name;
		public string Id;
		public string FileName;
		public string CaoName;
		public string WasSynchronized;
		
		public override string ToString()
		{
			return this.FileName;
		}
	}
	
	/// <summary>
	/// Inside this namespace the name Object resolves to this class, not System.Object. PhotoData
	/// holds base64 image bytes decoded by Base64StringToBitmap.
	/// </summary>
	public class Object
	{
		public string Name;
		public string Id;
		public string Photo;
		public string LastRevision;
		public string LocalRevision;
		public string PhotoData;
		public string Category;
		public string SynchronizationError;
		
		public ObservableCollection<Model> Models;
		
		public override string ToString()
		{
			return this.Name;
		}
	}
	
	/// <summary>
	/// Its Id is compared with the preferences' current project id; an empty Id marks the
	/// placeholder collection.
	/// </summary>
	public class DrasanixCollection
	{
		public string Name;
		public string Id;
		
		public ObservableCollection<Object> Objects;
		
		public override string ToString()
		{
			return this.Name;
		}
	}
	
	/// <summary>
	/// Root element of the file named by kDrasanixProjectsFileName.
	/// </summary>
	public class Drasanix
	{
		public ObservableCollection<DrasanixCollection> DrasanixCollections;
	}
	
	/// <summary>
	/// Root element of the file named by kCurrentDrasanixFileName; the shown code uses only
	/// FolderPath.
	/// </summary>
	public class CurrentDrasanix
	{
		public string Name;
		public string Id;
		public string FolderPath;
	}
	
	internal class DrafterData
	{
		public static string kDrasanixFolderName = "Drasanix Collections";
		public static string kCurrentDrasanixFileName = "CurrentDrasanix.xml";
		public static string kDrasanixProjectsFileName = "DrasanixCollections.xml";	
		public static string kProgressionFileName = "Progression.dat";
        public static string kStopUpdateFileName = "StopUpdate.dat";
	
		/// <summary>
		/// First entry of the category list; when it is the current category, the category filter
		/// lets every object through.
		/// </summary>
		public static string kAllCategories = Resources.DrafterAllCategoriesName;
	
		public Drasanix mDrasanixData;
		/// <summary>
		/// ReadProjectData sets this true even for the placeholder, so IsDrafterDataValid is what
		/// tells real data from the placeholder.
		/// </summary>
		public bool mIsDrasanixDataValid;
		
		/// <summary>
		/// Both lists are cleared and refilled in place, so anything bound to them sees the changes
		/// through collection notifications.
		/// </summary>
		public ObservableCollection<BimModel> mCurrentModelsList = new ObservableCollection<BimModel>();
		public ObservableCollection<string> mCategoriesList = new ObservableCollection<string>(); // no need to notify of new value here
		
		/// <summary>
		/// RequestUpdate sets this to true; nothing in this class sets it back to false.
		/// </summary>
		public bool mDrafterIsBusy;
        public bool mDrafterUpdateStopRequestPending;

        BACExceptionMgr mExceptionManager = new BACExceptionMgr();
		
		/// <summary>
		/// The constructor does the whole load, and the placeholder path writes to
		/// ExternalApplication.mPreferences, so that object must exist first.
		/// </summary>
		public DrafterData ()
		{
			this.mIsDrasanixDataValid = false;
					
			LoadLocalData(); // initial local load at startup
		}
		
		/// <summary>
		/// Runs on the finalizer thread at a time the garbage collector chooses, and logs every
		/// recorded exception in one entry.
		/// </summary>
		~DrafterData()
		{
			if( mExceptionManager.HasExceptions ) {
				
				string theMsg = string.Format( Resources.ErrorDuringTaskExecution, "DrafterData" );
				
				theMsg += "\r\n";
				theMsg +=  mExceptionManager.ToString( "" );
				
				GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry( BACDeveloperTools.eLogEntry.kError, "GetModelInfoTask : " + theMsg );
			}
		}
		
		/// <summary>
		/// Local data reading.
		/// </summary>
		public string GetCollectionsLocalFolder() {
		
			string theResult = "";
			
			// Get user documents and append the drafter specific folder
			DrafterPreferences mPreference = new DrafterPreferences();
			// Two-step lookup: the environment id is read first and then names the
			// saved-configuration subkey that holds the drafter path.
			string theId = mPreference.GetStringValueFromRegistry( "Software\\Velberex\\BACEngine\\v4\\other", "environnementID"  );
			 
			theResult = mPreference.GetStringValueFromRegistry( "Software\\Velberex\\BACEngine\\v4\\other\\savedConfigurations\\" + theId , "SavedConfiguration.DrafterPath" );
			 
			 // Falls back to the user's Documents folder when the configured path is missing or
			 // empty.
			 if( string.IsNullOrEmpty( theResult ) ) {
				 theResult = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments );
			 }
			
			string theVersion = "revit";
			theVersion += ExternalApplication.sControlledApp.ControlledApplication.VersionNumber;
			
			// Example: Documents plus Revit version 2024 gives "...\Drasanix Collections\revit2024".
			string theLocalFolder = Path.Combine( theResult, DrafterData.kDrasanixFolderName, theVersion );
			
			return theLocalFolder;
		}
		
		/// <summary>
		/// Called at initialization only. To fill list in repository panel.
		/// </summary>
		public void LoadLocalData()
		{			
			string theLocalFolder = GetCollectionsLocalFolder();

			// ReadCurrentDrasanix returns the stored folder path, not an id, and "" on any failure;
			// ReadProjectData then looks for the collections file relative to the working
			// directory and falls back to the placeholder.
			string currentCollectionId = ReadCurrentDrasanix( theLocalFolder );
			
			ReadProjectData( currentCollectionId );
		}

		/// <summary>
		/// Any failure, such as a missing file or invalid XML, is recorded and gives "".
		/// </summary>
		public string ReadCurrentDrasanix( string inFolder )
		{
			string theFilePath = Path.Combine( inFolder, DrafterData.kCurrentDrasanixFileName );

			try {

				XmlSerializer s = new XmlSerializer(typeof(CurrentDrasanix));

				using( FileStream theFs = new FileStream ( theFilePath, FileMode.Open ) ) {

					CurrentDrasanix result = (CurrentDrasanix)s.Deserialize(theFs);
				
					return result.FolderPath;
				}
			
			}catch(Exception ex)
			{
				mExceptionManager.AddException( ex, "Drafter ReadCurrentDrasanix" );
			}
			
			return "";
		}
		
		public void ReadProjectData( string inFolder )
		{		
			// Cleared first, so that any failure below leads to the placeholder data.
			mIsDrasanixDataValid = false;
			
			// Read file "DrasanixCollections.xml"
			try{
			
				string theFilePath = Path.Combine( inFolder, DrafterData.kDrasanixProjectsFileName );
			
				XmlSerializer s = new XmlSerializer(typeof(Drasanix));

				using( FileStream theFs = new FileStream ( theFilePath, FileMode.Open ) ) {

					// The data is replaced only when deserialization succeeds; on failure the
					// placeholder replaces it anyway.
					mDrasanixData = (Drasanix)s.Deserialize(theFs);
				}
				mIsDrasanixDataValid = true;
			
			}catch(Exception ex)
			{
				mExceptionManager.AddException( ex, "Drafter ReadProjectData" );
			}
			
			// create dummy data if no data
			if( !mIsDrasanixDataValid ) {
			
				// The placeholder is one collection with Id "" and no objects. Because the current
				// project id is also set to "", the list builders match it and produce empty
				// lists.
				mDrasanixData = new Drasanix();
				mDrasanixData.DrasanixCollections = new ObservableCollection<DrasanixCollection>();
				
				DrasanixCollection theNoCollections = new DrasanixCollection();
				theNoCollections.Name	= Resources.DrafterNoCollections;
				theNoCollections.Id		= "";
				theNoCollections.Objects = new ObservableCollection<Object>();
				mDrasanixData.DrasanixCollections.Add( theNoCollections );
				
				DrafterPreferences theDrafterPref = ExternalApplication.mPreferences;
				theDrafterPref.mCurrentProjectId = "";
				
				mIsDrasanixDataValid = true;
			}
		}

		/// <summary>
		/// False for the placeholder or for no collections at all. mDrasanixData is never null
		/// here, since the constructor always assigns it.
		/// </summary>
		public bool IsDrafterDataValid()
		{
			if( mDrasanixData.DrasanixCollections.Count == 1 && mDrasanixData.DrasanixCollections.ElementAt( 0 ).Id == "" ) {
				return false;
			}
			
			if( mDrasanixData.DrasanixCollections.Count == 0 ) {
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// The filter is cleared, and categories are rebuilt before models because
		/// CreateCategoriesList resets the current category that CreateModelsList filters on.
		/// </summary>
		public void UserChangedCurrentDrasanixProject( string inProjectId )
		{
			DrafterPreferences thePref = ExternalApplication.mPreferences;
			thePref.mCurrentProjectId = inProjectId;
			
			thePref.mCurrentFilterText = "";
			
			this.CreateCategoriesList();
			this.CreateModelsList();
		}
		
		/// <summary>
		/// Only the first collection whose Id matches the current project id is used. Each model of
		/// each object becomes one BimModel row, and rows that fail the filters are dropped; with
		/// no matching collection the list stays empty.
		/// </summary>
		public void CreateModelsList()
		{
			this.mCurrentModelsList.Clear(); // notification handles automatically the UI update

			foreach( DrasanixCollection theCurrentDrasanixCollection in this.mDrasanixData.DrasanixCollections ) {
				
				if( theCurrentDrasanixCollection.Id == ExternalApplication.mPreferences.mCurrentProjectId ) {

					foreach( Object theObject in theCurrentDrasanixCollection.Objects ) {
						
						foreach( Model theModel in theObject.Models ) {
							
							BimModel theBimModel = new BimModel();
							
							theBimModel.ObjectName = theObject.Name;
							theBimModel.ObjectId = theObject.Id;
							theBimModel.ModelName = theModel.Name;
							theBimModel.FileName = theModel.FileName;
							
							string theOtherDataInfo = "";
							if( theObject.Category != "" ) {
								theOtherDataInfo += theObject.Category;
							}
							
							theBimModel.OtherData 	= theOtherDataInfo;
							
							// Error starts empty; when the object reports a synchronization error,
							// that text replaces the category in OtherData.
							theBimModel.Error 		= "";
							if( theObject.SynchronizationError != "" ) {
								theBimModel.OtherData = "";
								theBimModel.Error = theObject.SynchronizationError;
							}
							
							// A row is added only when both the name filter and the category
							// filter pass.
							bool theMatchFilter = false;
							bool theMatchCategory = false;
							
							// filter by name
							if( ExternalApplication.mPreferences.mCurrentFilterText != null && ExternalApplication.mPreferences.mCurrentFilterText != "" ) {
							
								// Case-insensitive substring match on the object or model name;
								// for example, the filter "door" matches the object "Door-A".
								string theFilterLower 		= ExternalApplication.mPreferences.mCurrentFilterText.ToLower();
								string theObjectNameLower 	= theBimModel.ObjectName.ToLower();
								string theModelNameLower 	= theBimModel.ModelName.ToLower();
								
								if( theObjectNameLower.Contains( theFilterLower ) || theModelNameLower.Contains( theFilterLower ) ) {
									theMatchFilter = true;
								}
							}else{
								theMatchFilter = true;
							}
							
							// filter by category combobox
							if( theObject.Category != null && ExternalApplication.mPreferences.mCurrentCategory != null ) {
							
								string theCategoryLower = theObject.Category.ToLower();
								if( ExternalApplication.mPreferences.mCurrentCategory.ToLower() == theCategoryLower || ExternalApplication.mPreferences.mCurrentCategory == DrafterData.kAllCategories ) {
									
									theMatchCategory = true;
								}
							} else {
								theMatchCategory = true;						
							}
							
							// Stays true unless the object has no photo, in which case a resource
							// image is shown and dragging is turned off.
							theBimModel.CanDragDrop = true;
							
							if( theMatchFilter == true ) {
								if( theMatchCategory == true ) {
								
									if( theObject.PhotoData != null && theObject.PhotoData != "" ) {
										
										theBimModel.ImageData = Base64StringToBitmap( theObject.PhotoData );
									
									} else {
										theBimModel.ImageData	= new BitmapImage( new Uri( ExternalApplication.GetResourceImagePath( "drafterNoObject" ), UriKind.Absolute ) );
										theBimModel.CanDragDrop = false;
									}
									
									this.mCurrentModelsList.Add( theBimModel );
								}
							}
						}
					}
					
					// Stops after the first matching collection; any later collection with the
					// same Id is ignored.
					break;
				}
			}
		}

		/// <summary>
		/// The all-categories entry always comes first, followed by the distinct non-empty
		/// categories of the current collection in sorted order.
		/// </summary>
		public void CreateCategoriesList()
		{
			this.mCategoriesList.Clear();
			this.mCategoriesList.Add( DrafterData.kAllCategories );
			
			List<string> theSortedCategories = new List<string>();
			
			foreach( DrasanixCollection theCurrentDrasanixCollection in this.mDrasanixData.DrasanixCollections ) {
				
				if( theCurrentDrasanixCollection.Id == ExternalApplication.mPreferences.mCurrentProjectId ) {

					foreach( Object theObject in theCurrentDrasanixCollection.Objects ) {
						
						string theCategory = theObject.Category;
						if( theCategory != "" && !theSortedCategories.Contains( theCategory ) )
						{
							theSortedCategories.Add( theCategory );
						}
					}
					
					break;
				}
			}
			
			// OrderBy on strings uses the default comparer, which depends on the current culture.
			theSortedCategories = new List<string>( theSortedCategories.OrderBy( i => i ) );
			
			foreach( string theCategoryToAdd in theSortedCategories ) {
				this.mCategoriesList.Add( theCategoryToAdd );
			}
			
			// Index 0 is always the all-categories entry, so every rebuild resets the category
			// selection.
			ExternalApplication.mPreferences.mCurrentCategory = this.mCategoriesList.ElementAt( 0 );
		}

		/// <summary>
		/// Marks the drafter busy and the application unavailable before sending the
		/// "loadonflyprojects" command with the synchronisation flag and projects as arguments;
		/// onlyMainData is passed as a separate parameter.
		/// </summary>
		public void RequestUpdate( string doSynchronisation, string projects, string onlyMainData )
		{
			mDrafterIsBusy = true;
			
			GlobalApplication.sApplicationAvailable = false;
			
			List<string> theArguments = new List<string>();
			theArguments.Add(doSynchronisation);
			theArguments.Add(projects);
			
			GlobalApplication.sBacEngineMgr.SendCommand( "loadonflyprojects" , onlyMainData, theArguments.ToArray(), false );
		}
		
		public static BitmapImage Base64StringToBitmap( string base64String )
		{
			// Convert.FromBase64String throws FormatException for input that is not valid base64.
			byte[] theBytes = Convert.FromBase64String( base64String );
						
			BitmapImage result = new BitmapImage();
			result.BeginInit();
			result.StreamSource = new MemoryStream(theBytes);
			result.EndInit();
			
			return result;
		}
	}
	
	/// <summary>
	/// One row of the models list. The auto-properties can be used by WPF bindings; FileName and
	/// CanDragDrop are fields, which bindings ignore.
	/// </summary>
	public class BimModel
	{	
		public string ObjectName { get; set; }
		public string ObjectId { get; set; }
		public string ModelName { get; set; }
		
		public string OtherData { get; set; }
		public string Error { get; set; }
		
		public string FileName;
		
		public BitmapImage ImageData { get; set; }
		
		/// <summary>
		/// Matches ToString; for example, object "Chair" and model "LOD300" give "Chair/LOD300".
		/// </summary>
		public string Name {
			get { return ObjectName + "/" + ModelName; }
		}
		
		public bool CanDragDrop;
		
	
		public override string ToString()
		{
	                 return ObjectName + "/" + ModelName;
	    }
	}

}
