/*
 * Hooks the add-in into Revit: on startup it reads Drafter preferences, initialises
 * GlobalApplication, builds a custom ribbon tab plus a hidden panel inserted into the built-in
 * Modify tab, registers the Drafter dockable pane and prepares a hidden BUF window. Most state
 * lives in static fields, so command classes, tasks and event handlers share one set of buttons,
 * images and flags. Revit's Idling event drives the deferred work: Drafter palette setup,
 * TaskProcessor processing, capturing the UIApplication on the first call, and running commands
 * clicked on the Modify panel. A click on a Modify button only records a command name in
 * OnUiElementActivated, and the next Idling call executes it with the UIApplication passed as the
 * event sender. Command enable flags live in GlobalApplication.sConfig.mCommandsEnableState;
 * InitUITask fills them from the engine's readiness signal, and OnCollectionChanged reads them
 * when the Modify panel appears.
 */
using System;
using System.IO;
using System.Reflection;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace VelbeRex.Revit.Addin
{
	/// <summary>
	/// Implements IExternalApplication, so Revit calls OnStartup when the add-in loads and
	/// OnShutdown when Revit closes.
	/// </summary>
	class ExternalApplication : Autodesk.Revit.UI.IExternalApplication
	{
		/// <summary>
		/// Stored in OnStartup so static code can reach the controlled application after startup.
		/// </summary>
		public static Autodesk.Revit.UI.UIControlledApplication sControlledApp;
		public bool mDrafterIsShownIcon;
		/// <summary>
		/// Keys into the command enable-state dictionary. The sCmd* values are also the internal
		/// ribbon button names and the suffix of the Modify-button Ids, so changing a value changes
		/// how OnUiElementActivated and OnIdling match a click.
		/// </summary>
		public static string sIsBoost = "isBoost";
		public static string sIsUserConnected = "isUserConnected";
		public static string sCmdDownload = "cmdDownloadObject";
		public static string sCmdDownloadObjects = "cmdDownloadObjects";
		public static string sCmdDownloadFiles = "cmdDownloadFiles";
		public static string sCmdClassify = "cmdClassify";
		public static string sCmdDownloadData = "cmdDownloadData";
		public static string sCmdDownloadDataSets = "cmdDownloadDataSets";
		public static string sCmdUpload = "cmdUploadObject";
		public static string sCmdUploadFolder = "cmdUploadFolder";
		public static string sCmdBUFUploadFolder = "cmdBUFUploadFolder";
		public static string sCmdUpstream = "cmdUpstreamObject";
		public static string sCmdOrganize = "cmdOrganize";
		public static string sCmdSettings = "cmdSettings";
		public static string sCmdShowObject = "cmdShowobject";
		public static string sCmdUpdateObject = "cmdUpdateObject";
		public static string sCmdShowBacEngine = "cmdShowBacEngine";
		public static string sCmdDevMode = "cmdDevMode";
		public static string sCmdManufacturerDravanor = "cmdManufacturerDravanor";
		public static string sCmdDrafter = "cmdDrafter";
		//
		public static GlobalApplication sGlobalApplication = new GlobalApplication();
		//
		public static string sTabName = RennoTor.Resources.VelbeRexName;
		public static string sPanelDownloadName = RennoTor.Resources.PanelDownloadName;
		public static string sPanelUploadName = RennoTor.Resources.PanelUploadName;
		public static string sPanelSettingsName = RennoTor.Resources.PanelSettingsName;
		public static string sPanelDataManagmentName = RennoTor.Resources.PanelDataManagmentName;
		public static string sPanelModifyName = sTabName;

		// Ribbon definition
		public static Autodesk.Revit.UI.RibbonPanel mDownloadRibbon;
		/// <summary>
		/// Panels of the custom tab, created in CreateRibbon with the Revit UI API.
		/// </summary>
		public static Autodesk.Revit.UI.RibbonPanel mUploadRibbon;
		public static Autodesk.Revit.UI.RibbonPanel mSettingsRibbon;
		public static Autodesk.Revit.UI.RibbonPanel mDataManagmentRibbon;
		/// <summary>
		/// An Autodesk.Windows panel, built by hand in CreateModifyRibbon and added to the built-in
		/// Modify tab's panel list; it stays null if that tab is not found.
		/// </summary>
		public static Autodesk.Windows.RibbonPanel mModifyRibbon;

		//
		public static string sDownloadImageFileName = "DL-Obj";
		/// <summary>
		/// Base names of PNG files in the resources folder beside the add-in assembly; callers
		/// append ".png".
		/// </summary>
		public static string sDownloadFilesFileName = "DL-Files";
		public static string sDownloadDataImageFileName = "DM-Pro";
		public static string sDownloadDataSetsImageFileName = "DM-ProSets";
		public static string sClassifyImageFileName = "Classify";
		public static string sUploadImageFileName = "SH-Obj";
		public static string sUploadFolderImageFileName = "UploadFolder";
		public static string sUploadSmallImageFileName = "SH-Obj_small";
		public static string sUpstreamImageFileName = "SH-Upd";
		public static string sUpstreamSmallImageFileName = "SH-Upd_small";
		public static string sSettingsImageFileName = "GE-Set";
		public static string sShowObjectImageFileName = "DM-Inf";
		public static string sShowObjectSmallImageFileName = "DM-Inf_small";
		public static string sDisplayBacEngineImageFileName = "GE-Dis";
		public static string sDevModeImageFileName = "dev_mode";
		public static string sUpdateImageFileName = "DL-Upd";
		public static string sDravanorImageFileName = "dravanor";
		/// <summary>
		/// Cross-paired in OnStartup: sDrafter2ImageFileName feeds mDrafterImage1, the shown-pane
		/// icon, and sDrafter1ImageFileName feeds mDrafterImage2, the hidden-pane icon, which is
		/// also the Drafter button's first image.
		/// </summary>
		public static string sDrafter1ImageFileName = "drafter_2";
		public static string sDrafter2ImageFileName = "drafter_1";

		//
		private Autodesk.Windows.RibbonButton mButtonModifyUpload;
		/// <summary>
		/// Buttons of the Modify-tab panel, each with an Id of "BAC_MODIFYBUTTON_" plus its command
		/// name, which OnUiElementActivated matches.
		/// </summary>
		private Autodesk.Windows.RibbonButton mButtonModifyUpstream;
		private Autodesk.Windows.RibbonButton mButtonModifyShowObject;
		private Autodesk.Windows.RibbonButton mButtonModifyAddProperties;
		/// <summary>
		/// Name of a clicked Modify command waiting to run; OnIdling copies and clears it, so each
		/// recorded click runs at most once. Null or empty means nothing is pending.
		/// </summary>
		private string mCurrentModifyCmd;

		// UI boundaries
		private static bool mBACObjectSelected = false;
		/// <summary>
		/// Handles to the custom-tab buttons, kept so InitUITask, SetCommandVisibleState and
		/// SetDrafterIcon can change their text, visibility, images or the split button's current
		/// item after creation.
		/// </summary>
		public static Autodesk.Revit.UI.SplitButton mDownloadSplitButton;
		public static Autodesk.Revit.UI.PushButton mDownloadButton;
		public static Autodesk.Revit.UI.PushButton mDownloadObjectButton;
		public static Autodesk.Revit.UI.PushButton mDownloadFilesButton;
		public static Autodesk.Revit.UI.PushButton mDownloadDataButton;
		public static Autodesk.Revit.UI.PushButton mDownloadDataSetsButton;
		public static Autodesk.Revit.UI.PushButton mUpdateButton;
		//
		public static Autodesk.Revit.UI.SplitButton mUploadSplitButton;
		public static Autodesk.Revit.UI.PushButton mUploadButton;
		public static Autodesk.Revit.UI.PushButton mUploadFolderButton;
		public static Autodesk.Revit.UI.PushButton mBUFUploadFolderButton;
		public static Autodesk.Revit.UI.PushButton mUpstreamButton;
		//
		public static Autodesk.Revit.UI.PushButton mShowObjectButton;
		//
		public static Autodesk.Revit.UI.PushButton mSettingsButton;
		//
		public static Autodesk.Revit.UI.PushButton mDisplayBacEngineButton;
		//
		public static Autodesk.Revit.UI.PushButton mClassifyButton;
		//
		public static Autodesk.Revit.UI.PushButton mDevModeButton;
		//
		public static Autodesk.Revit.UI.PushButton mDravanorButton;
		//
		public static bool mDrafterUsageAllowed = true;
		/// <summary>
		/// Stays null when the Drafter preference is off at startup, because CreateRibbon only
		/// creates it in that case.
		/// </summary>
		public static Autodesk.Revit.UI.PushButton mDrafterButton;
		/// <summary>
		/// Makes OnIdling refresh the Drafter icon until SetDrafterIcon has run once and cleared
		/// it.
		/// </summary>
		public static bool mDoStartupToolbarSettings = true;


		//
		public static bool sPluginInitialised = false;

		/// <summary>
		/// Drafter pane content, created and registered in OnStartup; CreateDrafterPalette later
		/// hands it a UIApplication.
		/// </summary>
		public static VelbeRex.Revit.Addin.Drafter.MainPanel mDockablePanelDrafter = null;
		/// <summary>
		/// mDrafterPanelCreation marks a CreateDrafterPalette call in progress and
		/// mDrafterPanelAlreadyCreated marks it finished; OnIdling only calls CreateDrafterPalette
		/// while both are false.
		/// </summary>
		public static bool mDrafterPanelCreation = false;
		public static bool mDrafterPanelAlreadyCreated = false;
		/// <summary>
		/// Fixed id used both to register the pane and for every later GetDockablePane lookup.
		/// </summary>
		public static Autodesk.Revit.UI.DockablePaneId mDrafterPaneId = null;
		/// <summary>
		/// Icons for the shown and hidden pane states, loaded once in OnStartup. SetDrafterIcon
		/// compares the button's image against these references before assigning, so it does not
		/// reassign the image it already has.
		/// </summary>
		private static System.Windows.Media.Imaging.BitmapImage mDrafterImage1 = null;
		private static System.Windows.Media.Imaging.BitmapImage mDrafterImage2 = null;
		//
		public static VelbeRex.Revit.Addin.RevitBUF.MainPanel mWindowBUF = null;
		public static bool mBUFPanelAlreadyCreated = false;
		/// <summary>
		/// When non-empty, OnIdling passes this file name to the Drafter panel's AddSystemFamily on
		/// each idle call while the Drafter is enabled and allowed.
		/// </summary>
		public static string mLaunchAddSystemFamilyFileName = "";
		public static string mLaunchAddSystemFamilyObjectName = "";

		/// <summary>
		/// Read in OnStartup before CreateRibbon or OnIdling consults mEnableDrafter, and written
		/// back in OnShutdown.
		/// </summary>
		public static VelbeRex.Revit.Addin.Drafter.DrafterPreferences mPreferences = null;

		/// <summary>
		/// OnIdling uses this field directly and calls Process with the current UIApplication on
		/// every idle event.
		/// </summary>
		private static TaskProcessor taskProcessor = new TaskProcessor();
		/// <summary>
		/// Returns the shared processor, creating a new one first if the field is null, so callers
		/// never receive null.
		/// </summary>
		public static TaskProcessor TaskProcessor
		{
			get
			{
				if (taskProcessor == null)
				{
					taskProcessor = new TaskProcessor();
				}
				return taskProcessor;
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
		{
			// Preferences come first because CreateRibbon decides from mEnableDrafter whether to
			// create the Drafter button.
			mPreferences = new VelbeRex.Revit.Addin.Drafter.DrafterPreferences();
			mPreferences.ReadPreferences();
			sControlledApp = application;
			// Must precede the BUF window below, which reads sConfig.
			GlobalApplication.Init(application); // bac classes initialisation
			// The tab must exist before CreateRibbon adds its panels under sTabName.
			application.CreateRibbonTab(sTabName); // create the tab
			this.CreateRibbon(application); // fill ribbon buttons
			// Runs after the tab is created, so the custom tab exists before the Modify tab is
			// searched for.
			CreateModifyRibbon(application);

			// Create the Drafter window
			Autodesk.Revit.UI.DockablePaneProviderData data = new Autodesk.Revit.UI.DockablePaneProviderData();
			data.InitialState = new Autodesk.Revit.UI.DockablePaneState();
			data.InitialState.DockPosition = Autodesk.Revit.UI.DockPosition.Tabbed; // Tabbed behind the project browser
			data.InitialState.TabBehind = Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.ProjectBrowser;
			mDockablePanelDrafter = new VelbeRex.Revit.Addin.Drafter.MainPanel();
			// The same id is used later by ShowHideDrafter, HideDrafter and SetDrafterIcon to find
			// the pane.
			mDrafterPaneId = new Autodesk.Revit.UI.DockablePaneId(new Guid("{aea42de8-3ebd-42b3-9ccb-3e5e204c49cb}"));
			// Only a UIControlledApplication is available here, so the pane content receives its
			// UIApplication later, in CreateDrafterPalette on an idle call.
			application.RegisterDockablePane(mDrafterPaneId, RennoTor.Resources.DrafterPanelName, mDockablePanelDrafter);

			// Drafter button icons
			string imgFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\resources\\";
			// Both images are built from absolute paths in the resources folder beside the
			// assembly.
			mDrafterImage1 = NewBitmapImage(imgFolder + sDrafter2ImageFileName + ".png");
			mDrafterImage2 = NewBitmapImage(imgFolder + sDrafter1ImageFileName + ".png");

			// Every deferred step depends on this subscription; OnShutdown removes it.
			application.Idling += OnIdling;

			// Autostart and stuff
			if (Properties.Settings.Default.StartPluginWithRevit)
			{
				// Auto-start happens only if the previous session ended with the plugin
				// initialised, because OnShutdown writes sPluginInitialised into this setting.
				GlobalApplication.Start(application);
			}

			// Prepare BUF window
			Autodesk.Revit.UI.ExternalEvent ThisSharedBUFExtEvtJobProcessExec = Autodesk.Revit.UI.ExternalEvent.Create(new VelbeRex.Revit.Addin.RevitBUF.BUFWindowEventHandler());
			// sBacEngineMgr may still be null here, in which case the window receives null for the
			// developer tools. The language code comes from sConfig, which GlobalApplication.Init
			// has set up.
			mWindowBUF = new VelbeRex.Revit.Addin.RevitBUF.MainPanel(GlobalApplication.sBacEngineMgr?.DeveloperTools, GlobalApplication.sConfig.GetCurrentLanguage().mCode, ThisSharedBUFExtEvtJobProcessExec);
			// Created at startup but kept hidden.
			mWindowBUF.Hide();

			// Return status ok
			return Autodesk.Revit.UI.Result.Succeeded;
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		private void OnIdling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
		{
			// Idling's sender is the UIApplication, which OnStartup could not obtain; every step
			// below uses it.
			Autodesk.Revit.UI.UIApplication uiApp = sender as Autodesk.Revit.UI.UIApplication;

			// BAC Library
			if(mPreferences.mEnableDrafter && mDrafterUsageAllowed)
			{
				// Palette setup runs once, on the first idle call where the Drafter is both
				// enabled and allowed.
				if (mDrafterPanelAlreadyCreated == false && mDrafterPanelCreation == false)
				{
					CreateDrafterPalette(uiApp);
				}

				// Idle function
				if (mDockablePanelDrafter != null)
				{ 
					// Runs on every idle call while the Drafter is enabled and allowed.
					mDockablePanelDrafter.DrafterIdle();
				}
				// Is there some add commands to launch ?
				if(mLaunchAddSystemFamilyFileName != "")
				{
					mDockablePanelDrafter.AddSystemFamily(mLaunchAddSystemFamilyFileName);
				}
			}
			
			// The field is checked directly here rather than through the TaskProcessor property,
			// so no processor is created on this path.
			if (taskProcessor != null)
			{
				taskProcessor.Process(uiApp);
			}

			// The first idle call publishes the UIApplication globally and starts document
			// listening; later calls skip this because sUIApp is no longer null.
			if (GlobalApplication.sUIApp == null)
			{
				GlobalApplication.sUIApp = uiApp;
				GlobalApplication.sDocManager.StartListen(uiApp.Application);
			}

			// Startup icon refresh: it repeats on each idle call until SetDrafterIcon clears
			// mDoStartupToolbarSettings. It waits until the user-connected flag has been recorded
			// as true, since missing keys read as false.
			if (mPreferences.mEnableDrafter && GetCommandEnableState(sIsUserConnected) && mDoStartupToolbarSettings && GlobalApplication.sUIApp != null)
			{
				SetDrafterIcon(GlobalApplication.sUIApp);
			}

			if (!String.IsNullOrEmpty(mCurrentModifyCmd))
			{
				// Copied and cleared before anything runs, so a throwing or slow command cannot
				// make the same click run again on the next idle call.
				String cmd = mCurrentModifyCmd;
				mCurrentModifyCmd = "";
				try
				{
					System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> ids = uiApp.ActiveUIDocument.Selection.GetElementIds();
					System.Collections.Generic.List<string> list1 = new System.Collections.Generic.List<string>();
					System.Collections.Generic.List<string> list2 = new System.Collections.Generic.List<string>();
					// list1 gathers definition ids of every recognised element and list2 those
					// flagged IsVelbeRexObject. Only list2's count is used, to require at least
					// one such element for upstream and show-object.
					foreach (Autodesk.Revit.DB.ElementId elemID in ids)
					{
						// MakeRevitObject may return null for an element it does not handle; such
						// elements are skipped.
						BaseRevitObject bro = RevitObjectFactory.MakeRevitObject(uiApp.ActiveUIDocument.Document.GetElement(elemID));
						if(bro != null)
						{
							list1.Add(bro.RvtDefinitionId);
							if (bro.IsVelbeRexObject)
							{
								list2.Add(bro.VelbeRexId);
							}
						}
					}
					// Upload, download data, data sets, classify and the sCmdManufacturerDravanor
					// command run whatever the selection holds. Any exception, including one from
					// a null ActiveUIDocument, is swallowed by the catch below.
					if (cmd == sCmdUpload)
					{
						BACUploadObjectCommand a = new BACUploadObjectCommand();
						a.Execute(uiApp);
					}
					else if (cmd == sCmdUpstream && list2.Count > 0)
					{
						BACUpstreamCommand a = new BACUpstreamCommand();
						a.Execute(uiApp);
					}
					else if (cmd == sCmdShowObject && list2.Count > 0)
					{
						BACShowObjectOnPlatformCommand a = new BACShowObjectOnPlatformCommand();
						a.Execute(uiApp);
					}
					else if (cmd == sCmdDownloadData)
					{
						BACDownloadDataCommand a = new BACDownloadDataCommand();
						a.Execute(uiApp);
					}
					else if (cmd == sCmdDownloadDataSets)
					{
						BACDownloadDataSetsCommand a = new BACDownloadDataSetsCommand();
						a.Execute(uiApp);
					}
					else if (cmd == sCmdClassify)
					{
						BACClassifyCommand a = new BACClassifyCommand();
						a.Execute(uiApp);
					}
					else if (cmd == sCmdManufacturerDravanor)
					{
						BACDravanorCommand a = new BACDravanorCommand();
						a.Execute(uiApp);
					}
				}
				catch
				{
					// Do nothing
				}
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
		{
			// Runs outside the try, so an exception here escapes OnShutdown before the steps
			// below.
			mPreferences.WritePreferences();
			try
			{
				// Lets the next OnStartup auto-start the plugin if it was initialised in this
				// session.
				Properties.Settings.Default.StartPluginWithRevit = sPluginInitialised;
				//
				application.Idling -= OnIdling;
				//
				GlobalApplication.Stop();
			}
			catch(Exception)
			{
			}
			// Cleanup errors are swallowed, so shutdown always reports success.
			return Autodesk.Revit.UI.Result.Succeeded;
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		private string GetToolTip(string inDefault)
		{
			// Every tooltip passes through here and is returned unchanged.
			return inDefault;
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public static void SetCommandEnableState(string inCommandName, bool inCommandState)
		{
			if(inCommandName == "cmdDownloadObject")
			{
			}
			// Adds the flag or overwrites it, so repeated calls for one name keep only the latest
			// state.
			if(GlobalApplication.sConfig.mCommandsEnableState.ContainsKey(inCommandName))
			{
				GlobalApplication.sConfig.mCommandsEnableState[inCommandName] = inCommandState;
			}
			else
			{
				GlobalApplication.sConfig.mCommandsEnableState.Add(inCommandName, inCommandState);
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public static bool GetCommandEnableState(string inCommandName)
		{
			// Unknown names read as false, so every command counts as disabled until InitUITask
			// records its state.
			if(GlobalApplication.sConfig.mCommandsEnableState.ContainsKey(inCommandName))
			{
				return GlobalApplication.sConfig.mCommandsEnableState[inCommandName];
			}
			return false;
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public static void SetCommandVisibleState(string inCommandName, bool inCommandState)
		{
			// Only the sCmdManufacturerDravanor name has any effect; other names are ignored.
			// mDravanorButton must already exist, so CreateRibbon must have run first.
			if(inCommandName == sCmdManufacturerDravanor)
			{
				mDravanorButton.Visible = inCommandState;
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public void CreateRibbon(Autodesk.Revit.UI.UIControlledApplication application)
		{
			// create the ribbon panel
			mDownloadRibbon = application.CreateRibbonPanel(sTabName, sPanelDownloadName);
			// Panels appear on the tab in creation order: download, upload, data management,
			// settings.
			mUploadRibbon = application.CreateRibbonPanel(sTabName, sPanelUploadName);
			mDataManagmentRibbon = application.CreateRibbonPanel(sTabName, sPanelDataManagmentName);
			mSettingsRibbon = application.CreateRibbonPanel(sTabName, sPanelSettingsName);
			// Create the first ribbon with download command
			// create the first command
			string assemblylocation = Assembly.GetExecutingAssembly().Location;
			// Images come from a resources folder beside the add-in assembly.
			string imgFolder = Path.GetDirectoryName(assemblylocation) + "\\resources\\";
			{
				// The split button's name and text come from resources, and its large image is set
				// both on the data and on the created button.
				Autodesk.Revit.UI.SplitButtonData buttondata = new Autodesk.Revit.UI.SplitButtonData(RennoTor.Resources.DownloadObjectCommandName, RennoTor.Resources.DownloadFilesCommandName);
				buttondata.LargeImage = NewBitmapImage(imgFolder + sDownloadImageFileName + ".png");
				mDownloadSplitButton = mDownloadRibbon.AddItem(buttondata) as Autodesk.Revit.UI.SplitButton;
				mDownloadSplitButton.LargeImage = NewBitmapImage(imgFolder + sDownloadImageFileName + ".png");
				{
					// The first argument, sCmdDownloadObjects, is the internal button name; the
					// visible label is the resource string.
					Autodesk.Revit.UI.PushButtonData buttondata2 = new Autodesk.Revit.UI.PushButtonData(sCmdDownloadObjects, RennoTor.Resources.DownloadObjectCommandName, assemblylocation, typeof(BACDownloadObjectsCommand).FullName);
					buttondata2.AvailabilityClassName = typeof(BACDownloadObjectsCommand.Availability).FullName;
					buttondata2.ToolTip = GetToolTip(RennoTor.Resources.DownloadObjectCommandTooltip);
					mDownloadObjectButton = mDownloadSplitButton.AddPushButton(buttondata2);
					// Every button on this tab gets the same language-dependent help page from
					// GetHelpLink.
					Autodesk.Revit.UI.ContextualHelp contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
					mDownloadObjectButton.SetContextualHelp(contextHelp);
					mDownloadObjectButton.LargeImage = NewBitmapImage(imgFolder + sDownloadImageFileName + ".png");
					//
					Autodesk.Revit.UI.PushButtonData buttondata3 = new Autodesk.Revit.UI.PushButtonData(sCmdDownloadFiles, RennoTor.Resources.DownloadFilesCommandName, assemblylocation, typeof(BACDownloadFilesCommand).FullName);
					buttondata3.AvailabilityClassName = typeof(BACDownloadFilesCommand.Availability).FullName;
					buttondata3.ToolTip = GetToolTip(RennoTor.Resources.DownloadFilesCommandTooltip);
					mDownloadFilesButton = mDownloadSplitButton.AddPushButton(buttondata3);
					Autodesk.Revit.UI.ContextualHelp contextHelp2 = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
					mDownloadFilesButton.SetContextualHelp(contextHelp2);
					mDownloadFilesButton.LargeImage = NewBitmapImage(imgFolder + sDownloadFilesFileName + ".png");
				}
			}
			{
				// create the update command (dedicated to boost users)
				Autodesk.Revit.UI.PushButtonData buttondata = new Autodesk.Revit.UI.PushButtonData(sCmdUpdateObject, RennoTor.Resources.UpdateObjectCommandName, assemblylocation, typeof(BACUpdateCommand).FullName);
				buttondata.AvailabilityClassName = typeof(BACUpdateCommand.Availability).FullName;
				buttondata.ToolTip = GetToolTip(RennoTor.Resources.UpdateObjectCommandTooltip);
				buttondata.LargeImage = NewBitmapImage(imgFolder + sUpdateImageFileName + ".png");
				mUpdateButton = mDownloadRibbon.AddItem(buttondata) as Autodesk.Revit.UI.PushButton;
				Autodesk.Revit.UI.ContextualHelp contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
				mUpdateButton.SetContextualHelp(contextHelp);
			}

			// Create the second ribbon with upload commands
			{
				// create the firt command
				Autodesk.Revit.UI.SplitButtonData buttondata = new Autodesk.Revit.UI.SplitButtonData(RennoTor.Resources.UploadObjectCommandName, RennoTor.Resources.UploadFolderCommandName);
				buttondata.LargeImage = NewBitmapImage(imgFolder + sUploadImageFileName + ".png");
				mUploadSplitButton = mUploadRibbon.AddItem(buttondata) as Autodesk.Revit.UI.SplitButton;
				mUploadSplitButton.LargeImage = NewBitmapImage(imgFolder + sUploadImageFileName + ".png");
				{
					// Same pattern as the download split button: object upload first, then folder
					// upload.
					Autodesk.Revit.UI.PushButtonData buttondata2 = new Autodesk.Revit.UI.PushButtonData(sCmdUpload, RennoTor.Resources.UploadObjectCommandName, assemblylocation, typeof(BACUploadObjectCommand).FullName);
					buttondata2.AvailabilityClassName = typeof(BACUploadObjectCommand.Availability).FullName;
					buttondata2.ToolTip = GetToolTip(RennoTor.Resources.UploadObjectCommandTooltip);
					mUploadButton = mUploadSplitButton.AddPushButton(buttondata2);
					Autodesk.Revit.UI.ContextualHelp contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
					mUploadButton.SetContextualHelp(contextHelp);
					mUploadButton.LargeImage = NewBitmapImage(imgFolder + sUploadImageFileName + ".png");

					// Prepare second command
					Autodesk.Revit.UI.PushButtonData buttondata3 = new Autodesk.Revit.UI.PushButtonData(sCmdUploadFolder, RennoTor.Resources.UploadFolderCommandName, assemblylocation, typeof(BACUploadFolderCommand).FullName);
					buttondata3.AvailabilityClassName = typeof(BACUploadFolderCommand.Availability).FullName;
					buttondata3.ToolTip = GetToolTip(RennoTor.Resources.UploadFolderCommandTooltip);
					mUploadFolderButton = mUploadSplitButton.AddPushButton(buttondata3);
					Autodesk.Revit.UI.ContextualHelp contextHelp2 = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
					mUploadFolderButton.SetContextualHelp(contextHelp2);
					mUploadFolderButton.LargeImage = NewBitmapImage(imgFolder + sUploadFolderImageFileName + ".png");

					// Prepare BUF command
					if (Properties.Settings.Default.ActivateBUF == true)
					{
						// The batch upload button only exists when the ActivateBUF setting is on
						// at startup; otherwise mBUFUploadFolderButton stays null. It reuses the
						// folder-upload image.
						Autodesk.Revit.UI.PushButtonData buttondata4 = new Autodesk.Revit.UI.PushButtonData(sCmdBUFUploadFolder, RennoTor.Resources.UploadBatchObjectsCommand, assemblylocation, typeof(BACBUFUploadFolderCommand).FullName);
						buttondata4.AvailabilityClassName = typeof(BACBUFUploadFolderCommand.Availability).FullName;
						buttondata4.ToolTip = GetToolTip(RennoTor.Resources.UploadBatchObjectsCommand);
						mBUFUploadFolderButton = mUploadSplitButton.AddPushButton(buttondata4);
						Autodesk.Revit.UI.ContextualHelp contextHelp3 = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
						mBUFUploadFolderButton.SetContextualHelp(contextHelp3);
						mBUFUploadFolderButton.LargeImage = NewBitmapImage(imgFolder + sUploadFolderImageFileName + ".png");
					}
				}

				// Create the update ribbon
				{
					// create the update command
					Autodesk.Revit.UI.PushButtonData buttondata2 = new Autodesk.Revit.UI.PushButtonData(sCmdUpstream, RennoTor.Resources.UpstreamCommandName, assemblylocation, typeof(BACUpstreamCommand).FullName);
					// Placed directly on the upload panel next to the split button.
					buttondata2.AvailabilityClassName = typeof(BACUpstreamCommand.Availability).FullName;
					buttondata2.LargeImage = NewBitmapImage(imgFolder + sUpstreamImageFileName + ".png");
					buttondata2.ToolTip = GetToolTip(RennoTor.Resources.UpstreamCommandTooltip);
					mUpstreamButton = mUploadRibbon.AddItem(buttondata2) as Autodesk.Revit.UI.PushButton;
					Autodesk.Revit.UI.ContextualHelp contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
					mUpstreamButton.SetContextualHelp(contextHelp);
				}
			}

			{
				//
				{
					// The pulldown takes the download-data text as both name and label. It holds
					// the download-data and data-sets buttons, and its handle is kept only in a
					// local variable.
					Autodesk.Revit.UI.PulldownButtonData menudata = new Autodesk.Revit.UI.PulldownButtonData(RennoTor.Resources.DownloadDataCommandName, RennoTor.Resources.DownloadDataCommandName);
					menudata.LargeImage = NewBitmapImage(imgFolder + sDownloadDataImageFileName + ".png");
					Autodesk.Revit.UI.PulldownButton mBACAddPropertiesPullDownButton = mDataManagmentRibbon.AddItem(menudata) as Autodesk.Revit.UI.PulldownButton;
					Autodesk.Revit.UI.PushButtonData buttondata2 = new Autodesk.Revit.UI.PushButtonData(sCmdDownloadData, RennoTor.Resources.DownloadDataCommandName, assemblylocation, typeof(BACDownloadDataCommand).FullName);
					buttondata2.AvailabilityClassName = typeof(BACDownloadDataCommand.Availability).FullName;
					buttondata2.ToolTip = GetToolTip(RennoTor.Resources.DownloadDataCommandTooltip);
					mDownloadDataButton = mBACAddPropertiesPullDownButton.AddPushButton(buttondata2);
					Autodesk.Revit.UI.ContextualHelp contextHelp2 = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
					mDownloadDataButton.SetContextualHelp(contextHelp2);
					//
					Autodesk.Revit.UI.PushButtonData buttondata3 = new Autodesk.Revit.UI.PushButtonData(sCmdDownloadDataSets, RennoTor.Resources.DownloadDataSetsCommandName, assemblylocation, typeof(BACDownloadDataSetsCommand).FullName);
					buttondata3.AvailabilityClassName = typeof(BACDownloadDataSetsCommand.Availability).FullName;
					buttondata3.ToolTip = GetToolTip(RennoTor.Resources.DownloadDataSetsCommandTooltip);
					mDownloadDataSetsButton = mBACAddPropertiesPullDownButton.AddPushButton(buttondata3);
					Autodesk.Revit.UI.ContextualHelp contextHelp3 = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
					mDownloadDataSetsButton.SetContextualHelp(contextHelp3);
				}
				// create the show info command
				{
					Autodesk.Revit.UI.PushButtonData buttondata = new Autodesk.Revit.UI.PushButtonData(sCmdShowObject, RennoTor.Resources.ShowObjectCommandName, assemblylocation, typeof(BACShowObjectOnPlatformCommand).FullName);
					buttondata.AvailabilityClassName = typeof(BACShowObjectOnPlatformCommand.Availability).FullName;
					buttondata.LargeImage = NewBitmapImage(imgFolder + sShowObjectImageFileName + ".png");
					buttondata.ToolTip = GetToolTip(RennoTor.Resources.ShowObjectCommandTooltip);
					mShowObjectButton = mDataManagmentRibbon.AddItem(buttondata) as Autodesk.Revit.UI.PushButton;
					Autodesk.Revit.UI.ContextualHelp contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
					mShowObjectButton.SetContextualHelp(contextHelp);
				}
			}

			{
				// Goes on the settings panel, ahead of the settings button.
				Autodesk.Revit.UI.PushButtonData buttondata = new Autodesk.Revit.UI.PushButtonData(sCmdShowBacEngine, RennoTor.Resources.ShowBacEngineCommandName, assemblylocation, typeof(BACShowBacEngineCommand).FullName);
				buttondata.AvailabilityClassName = typeof(BACShowBacEngineCommand.Availability).FullName;
				buttondata.LargeImage = NewBitmapImage(imgFolder + sDisplayBacEngineImageFileName + ".png");
				buttondata.ToolTip = GetToolTip(RennoTor.Resources.ShowBacEngineCommandTooltip);
				mDisplayBacEngineButton = mSettingsRibbon.AddItem(buttondata) as Autodesk.Revit.UI.PushButton;
				Autodesk.Revit.UI.ContextualHelp contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
				mDisplayBacEngineButton.SetContextualHelp(contextHelp);
			}

			{
				// create the settings command
				Autodesk.Revit.UI.PushButtonData buttondata = new Autodesk.Revit.UI.PushButtonData(sCmdSettings, RennoTor.Resources.SettingsCommandName, assemblylocation, typeof(BACSettingsCommand).FullName);
				buttondata.AvailabilityClassName = typeof(BACSettingsCommand.Availability).FullName;
				buttondata.LargeImage = NewBitmapImage(imgFolder + sSettingsImageFileName + ".png");
				buttondata.ToolTip = GetToolTip(RennoTor.Resources.SettingsCommandTooltip);
				mSettingsButton = mSettingsRibbon.AddItem(buttondata) as Autodesk.Revit.UI.PushButton;
				Autodesk.Revit.UI.ContextualHelp contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
				mSettingsButton.SetContextualHelp(contextHelp);
			}

			// create the classify command
			{
				Autodesk.Revit.UI.PushButtonData buttondata = new Autodesk.Revit.UI.PushButtonData(sCmdClassify, RennoTor.Resources.ClassifyCommandName, assemblylocation, typeof(BACClassifyCommand).FullName);
				buttondata.AvailabilityClassName = typeof(BACClassifyCommand.Availability).FullName;
				buttondata.ToolTip = GetToolTip(RennoTor.Resources.ClassifyCommandTooltip);
				buttondata.LargeImage = NewBitmapImage(imgFolder + sClassifyImageFileName + ".png");
				mClassifyButton = mDataManagmentRibbon.AddItem(buttondata) as Autodesk.Revit.UI.PushButton;
				Autodesk.Revit.UI.ContextualHelp contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
				mClassifyButton.SetContextualHelp(contextHelp);

			}

			// create the dravanor button command
			{
				// Created visible; InitUITask later shows or hides it through
				// SetCommandVisibleState from the same right that enables it.
				Autodesk.Revit.UI.PushButtonData buttondata = new Autodesk.Revit.UI.PushButtonData(sCmdManufacturerDravanor, RennoTor.Resources.DravanorCommandName, assemblylocation, typeof(BACDravanorCommand).FullName);
				buttondata.AvailabilityClassName = typeof(BACDravanorCommand.Availability).FullName;
				buttondata.ToolTip = GetToolTip(RennoTor.Resources.DravanorCommandTooltip);
				buttondata.LargeImage = NewBitmapImage(imgFolder + sDravanorImageFileName + ".png");
				mDravanorButton = mDataManagmentRibbon.AddItem(buttondata) as Autodesk.Revit.UI.PushButton;
				Autodesk.Revit.UI.ContextualHelp contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
				mDravanorButton.SetContextualHelp(contextHelp);
			}

			// DRAFTER
			if(mPreferences.mEnableDrafter == true)
			{
				// Its first image is sDrafter1ImageFileName, the same file as mDrafterImage2, the
				// hidden-pane icon.
				Autodesk.Revit.UI.PushButtonData buttondata = new Autodesk.Revit.UI.PushButtonData(sCmdDrafter, RennoTor.Resources.DrafterCommandName, assemblylocation, typeof(BACDrafterCommand).FullName);
				buttondata.AvailabilityClassName = typeof(BACDrafterCommand.Availability).FullName;
				buttondata.ToolTip = GetToolTip(RennoTor.Resources.DrafterCommandTooltip);
				buttondata.LargeImage = NewBitmapImage(imgFolder + sDrafter1ImageFileName + ".png");
				mDrafterButton = mDataManagmentRibbon.AddItem(buttondata) as Autodesk.Revit.UI.PushButton;
				Autodesk.Revit.UI.ContextualHelp contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, GetHelpLink(application));
				mDrafterButton.SetContextualHelp(contextHelp);
			}

			// The developer button has fixed English text, no contextual help, and only appears
			// when the DevMode setting is on.
			if (Properties.Settings.Default.DevMode == true)
			{
				// create the dev mode command
				Autodesk.Revit.UI.PushButtonData buttondata = new Autodesk.Revit.UI.PushButtonData(sCmdDevMode, "Developper Options", assemblylocation, typeof(BACDevModeCommand).FullName);
				buttondata.AvailabilityClassName = typeof(BACDevModeCommand.Availability).FullName;
				buttondata.LargeImage = NewBitmapImage(imgFolder + sDevModeImageFileName + ".png");
				buttondata.ToolTip = "Developper Options";
				mDevModeButton = mSettingsRibbon.AddItem(buttondata) as Autodesk.Revit.UI.PushButton;
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public string GetHelpLink(Autodesk.Revit.UI.UIControlledApplication application)
		{
			// defaut - English version			
			string helpLink = "https://faq.vendor.example/en/article/what-does-the-button-do-dgrsa3/";

			// Verify actual language
			Autodesk.Revit.ApplicationServices.LanguageType currentLanuage = application.ControlledApplication.Language;
			// Picks a help page from Revit's UI language. English, German, Spanish, French,
			// Italian and Brazilian Portuguese have their own pages, and any other language keeps
			// the English default assigned above.
			switch (currentLanuage)
			{
				case Autodesk.Revit.ApplicationServices.LanguageType.English_USA:
				case Autodesk.Revit.ApplicationServices.LanguageType.English_GB:
					{
						helpLink = "https://faq.vendor.example/en/article/what-does-the-button-do-dgrsa3/";
						break;
					}
				case Autodesk.Revit.ApplicationServices.LanguageType.German:
					{
						helpLink = "https://faq.vendor.example/de/article/wozu-dient-die-schaltflache-r061ep/";
						break;
					}
				case Autodesk.Revit.ApplicationServices.LanguageType.Spanish:
					{
						helpLink = "https://faq.vendor.example/es/article/para-que-sirve-el-boton-193q12g/";
						break;
					}
				case Autodesk.Revit.ApplicationServices.LanguageType.French:
					{
						helpLink = "https://faq.vendor.example/fr/article/a-quoi-sert-le-bouton-2axgix/?1607610313400";
						break;
					}
				case Autodesk.Revit.ApplicationServices.LanguageType.Italian:
					{
						helpLink = "https://faq.vendor.example/it/article/a-cosa-serve-il-pulsante-ky9l6e/";
						break;
					}
				case Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese:
					{
						helpLink = "https://faq.vendor.example/pt/article/para-que-serve-o-botao-9ewr7i/";
						break;
					}
			}

			return helpLink;
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public static System.Windows.Media.Imaging.BitmapImage NewBitmapImage(string imageName)
		{
			// Callers pass an absolute file path built from the assembly folder, because the Uri
			// constructor rejects a relative path.
			return new System.Windows.Media.Imaging.BitmapImage(new Uri(imageName));
		}
		public static string GetResourceImagePath(string pngImageName)
		{
			string resFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\resources\\";
			// Uses the same resources folder as the other image loads and appends ".png" to the
			// base name.
			return Path.Combine(resFolder, pngImageName + ".png");
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public static void CreateDrafterPalette(Autodesk.Revit.UI.UIApplication uiApp)
		{
			// Flags the call as in progress so OnIdling does not start another one.
			mDrafterPanelCreation = true;
			if (mDrafterPanelAlreadyCreated)
			{
				return;
			}
			// Supplies the UIApplication the pane could not get when it was registered in
			// OnStartup.
			mDockablePanelDrafter.StoreUiApplication(uiApp);
			mDrafterPanelAlreadyCreated = true;
			// Brings the button icon in line with the pane's current state once the palette is set
			// up.
			SetDrafterIcon(uiApp);
			mDrafterPanelCreation = false;
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public static void ShowHideDrafter(Autodesk.Revit.UI.UIApplication uiApp)
		{
			// Toggles the pane only when the Drafter is enabled and allowed; failures from
			// GetDockablePane are ignored.
			if (mPreferences.mEnableDrafter == true && mDrafterUsageAllowed)
			{
				CreateDrafterPalette(uiApp);
				try
				{
					var paneDrafter = uiApp.GetDockablePane(mDrafterPaneId);
					if(paneDrafter.IsShown())
					{
						paneDrafter.Hide();
					}
					else
					{
						paneDrafter.Show();
					}
				}
				catch(Exception)
				{
				}
			}
			else
			{
				// When the Drafter is off or not allowed, the pane is hidden; if it is not
				// allowed, the engine manager's Display is called instead.
				HideDrafter(uiApp);
				if (mDrafterUsageAllowed == false)
				{
					GlobalApplication.sBacEngineMgr.Display();
				}
			}
			// Refreshes the icon after the toggle so it matches the pane's new state.
			SetDrafterIcon(uiApp);
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public static void HideDrafter(Autodesk.Revit.UI.UIApplication uiApp)
		{
			try
			{
				// Lookup failures and a pane that is already hidden are both ignored.
				var pane = uiApp.GetDockablePane(mDrafterPaneId);
				if (pane != null && pane.IsShown())
				{
					pane.Hide();
				}
			}
			catch(Exception)
			{
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public static void SetDrafterIcon(Autodesk.Revit.UI.UIApplication uiApp)
		{
			try
			{
				// mDrafterImage1 marks a shown pane and mDrafterImage2 a hidden one. A null
				// mDrafterButton or a failed pane lookup throws, and the catch swallows it.
				if (uiApp.GetDockablePane(mDrafterPaneId).IsShown())
				{
					if (mDrafterButton.LargeImage != mDrafterImage1)
					{
						mDrafterButton.LargeImage = mDrafterImage1;
					}
				}
				else
				{
					if (mDrafterButton.LargeImage != mDrafterImage2)
					{
						mDrafterButton.LargeImage = mDrafterImage2;
					}
				}
			}
			catch (Exception)
			{
			}
			// Cleared even when the update fails, so OnIdling stops its startup refresh after the
			// first attempt.
			mDoStartupToolbarSettings = false;
		}



		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		private static Autodesk.Windows.RibbonButton CreateButton(string cmd, string cmdTitle, string cmdTooltip, BitmapSource image)
		{
			string free = cmd;
			Autodesk.Windows.RibbonButton mBACButton = new Autodesk.Windows.RibbonButton();
			mBACButton.Name = cmd;
			// The fixed prefix plus the command name lets OnUiElementActivated map a click back to
			// its command.
			mBACButton.Id = "BAC_MODIFYBUTTON_" + free;
			mBACButton.AllowInStatusBar = true;
			mBACButton.AllowInToolBar = true;
			mBACButton.GroupLocation = 0;
			mBACButton.IsEnabled = true;
			mBACButton.IsToolTipEnabled = true;
			// Starts hidden; SetCustomPanelVisible makes each button visible.
			mBACButton.IsVisible = false;
			mBACButton.LargeImage = image;
			mBACButton.Image = image;
			mBACButton.ShowImage = true;
			mBACButton.ShowText = false;
			mBACButton.ShowToolTipOnDisabled = true;
			mBACButton.Text = cmdTitle;
			mBACButton.ToolTip = cmdTooltip;
			mBACButton.MinHeight = 0.0;
			mBACButton.MinWidth = 0.0;
			mBACButton.Size = Autodesk.Windows.RibbonItemSize.Large;
			mBACButton.ResizeStyle = Autodesk.Windows.RibbonItemResizeStyles.HideText;
			mBACButton.IsCheckable = true;
			mBACButton.Orientation = Orientation.Horizontal;
			mBACButton.KeyTip = cmdTitle;
			//
			return mBACButton;
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public void CreateModifyRibbon(Autodesk.Revit.UI.UIControlledApplication application)
		{
			// image folder
			string imgFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\resources\\";

			// get the ribbon tabs
			System.Collections.ObjectModel.Collection<Autodesk.Windows.RibbonTab> tabCollection = Autodesk.Windows.ComponentManager.Ribbon.Tabs;
			// Searches ComponentManager's ribbon tabs for the one with Id "Modify"; if none
			// matches, mModifyRibbon and the four Modify buttons stay null.
			foreach (Autodesk.Windows.RibbonTab tab in tabCollection)
			{
				// search for the Modify tab
				if (tab.Id == "Modify")
				{
					// create the BAC panel
					mModifyRibbon = new Autodesk.Windows.RibbonPanel();
					// Hidden until a selection brings up the Modify tab with uploadable or
					// VelbeRex elements.
					mModifyRibbon.IsVisible = false;
					Autodesk.Windows.RibbonPanelSource panelSource = new Autodesk.Windows.RibbonPanelSource();
					panelSource.Name = "sPanelModifyName";
					panelSource.Id = "sPanelModifyName";
					panelSource.Title = sPanelModifyName;
					mModifyRibbon.Source = panelSource;
					mModifyRibbon.FloatingOrientation = Orientation.Horizontal;

					// fill the BAC PANEL
					mButtonModifyUpload = CreateButton(sCmdUpload, RennoTor.Resources.UploadObjectCommandName, RennoTor.Resources.UploadObjectCommandTooltip, NewBitmapImage(imgFolder + sUploadImageFileName + ".png"));
					mButtonModifyUpstream = CreateButton(sCmdUpstream, RennoTor.Resources.UpstreamCommandName, RennoTor.Resources.UpstreamCommandTooltip, NewBitmapImage(imgFolder + sUpstreamImageFileName + ".png"));
					mButtonModifyShowObject = CreateButton(sCmdShowObject, RennoTor.Resources.ShowObjectCommandName, RennoTor.Resources.ShowObjectCommandTooltip, NewBitmapImage(imgFolder + sShowObjectImageFileName + ".png"));
					mButtonModifyAddProperties = CreateButton(sCmdDownloadData, RennoTor.Resources.DownloadDataCommandName, RennoTor.Resources.DownloadDataCommandTooltip, NewBitmapImage(imgFolder + sDownloadDataImageFileName + ".png"));
					// This handler fires for any activated ribbon element, not just these buttons;
					// OnUiElementActivated filters by Id.
					Autodesk.Windows.ComponentManager.UIElementActivated += OnUiElementActivated;

					// Display row
					Autodesk.Windows.RibbonRowPanel row = new Autodesk.Windows.RibbonRowPanel();
					// Two rows separated by a RibbonRowBreak: upload and upstream first, then
					// download data and show object.
					row.Items.Add(mButtonModifyUpload);
					//
					row.Items.Add(mButtonModifyUpstream);
					row.Items.Add(new Autodesk.Windows.RibbonRowBreak());
					//
					row.Items.Add(mButtonModifyAddProperties);
					row.Items.Add(mButtonModifyShowObject);
					//
					mModifyRibbon.Source.Items.Add(row);

					// Added while the panel is hidden, as set above.
					tab.Panels.Add(mModifyRibbon);

					// Each change to the Modify tab's panel list triggers OnCollectionChanged,
					// which shows or hides this panel and enables its buttons.
					tab.Panels.CollectionChanged += OnCollectionChanged;
					break;
				}
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			try
			{
				// Does nothing until the first idle call has stored sUIApp.
				if(GlobalApplication.sUIApp == null)
				{
					return ;
				}
				if (GlobalApplication.sUIApp.ActiveUIDocument == null)
				{
					// Hides the panel and disables every button when no document is active.
					SetCustomPanelVisible(false, false, false, false, false);
					return;
				}

				// items are being added (means the panel will be displayed)
				if (e.NewItems != null)
				{
					// search actual selection if there is at least one BAC Object within it
					System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> ids = GlobalApplication.sUIApp.ActiveUIDocument.Selection.GetElementIds();
					bool hasBACObjects = false;
					bool hasUploadableObject = false;
					foreach (Autodesk.Revit.DB.ElementId elemID in ids)
					{
						BaseRevitObject bro = RevitObjectFactory.MakeRevitObject(GlobalApplication.sUIApp.ActiveUIDocument.Document.GetElement(elemID));
						if (bro != null)
						{
							if (bro.IsVelbeRexObject)
							{
								hasBACObjects = true;
							}
							string categoryName = bro.RvtCategory == null ? Tools.Auxiliary.Utils.GetNullCategoryName(bro) : bro.RvtCategory.Name;
							if(bro.IsSystemFamily && bro.RvtCategory != null)
							{
								// The category id's integer value is cast to BuiltInCategory for
								// the sConfig lookup.
								Autodesk.Revit.DB.BuiltInCategory enumValue = (Autodesk.Revit.DB.BuiltInCategory)bro.RvtCategory.Id.IntegerValue;
								hasUploadableObject = hasUploadableObject || GlobalApplication.sConfig.IsSystemFamilyUploadEnabled(enumValue);
							}
							else if (categoryName == "Fill Pattern Model" || categoryName == "Fill Pattern Drafting" || categoryName == "Line Style")
							{
								hasUploadableObject = true;
							}
							else
							{
								hasUploadableObject = true;
							}
						}
					}
					mBACObjectSelected = hasBACObjects;

					// The command flags override the selection. For example, one family instance
					// selected with upload disabled gives a visible panel whose upload button is
					// greyed out.
					if (GetCommandEnableState(sCmdUpload) == false)
					{
						hasUploadableObject = false;
					}
					bool hasUpstreamableObject = hasBACObjects;
					if (GetCommandEnableState(sCmdUpstream) == false)
					{
						hasUpstreamableObject = false;
					}
					// Download data is enabled from its flag alone, without looking at the
					// selection.
					bool hasValidSelection = GetCommandEnableState(sCmdDownloadData);
					SetCustomPanelVisible(true, hasUploadableObject, hasUpstreamableObject, mBACObjectSelected, hasValidSelection);
				}
				// Any removal hides the panel. When one change both adds and removes items, the
				// removal wins because it is handled last.
				if (e.OldItems != null)
				{
					SetCustomPanelVisible(false, false, false, false, false);
				}
			}
			catch
			{
			}

		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		private void SetCustomPanelVisible(bool general, bool upload, bool upstream, bool showobject, bool addproperties)
		{
			// general controls the whole panel. Each button is enabled only when its own flag is
			// true and GlobalApplication reports the application available and background work
			// finished.
			mModifyRibbon.IsVisible = general;
			//
			mButtonModifyUpload.IsVisible = true;
			mButtonModifyUpload.IsEnabled = (upload && GlobalApplication.sApplicationAvailable && GlobalApplication.sThreadWorksFinished);
			//
			mButtonModifyUpstream.IsVisible = true;
			mButtonModifyUpstream.IsEnabled = (upstream && GlobalApplication.sApplicationAvailable && GlobalApplication.sThreadWorksFinished);
			//
			mButtonModifyShowObject.IsVisible = true;
			mButtonModifyShowObject.IsEnabled = (showobject && GlobalApplication.sApplicationAvailable && GlobalApplication.sThreadWorksFinished);
			//
			mButtonModifyAddProperties.IsVisible = true;
			mButtonModifyAddProperties.IsEnabled = (addproperties && GlobalApplication.sApplicationAvailable && GlobalApplication.sThreadWorksFinished);
		}


		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		private void OnUiElementActivated(object sender, Autodesk.Windows.UIElementActivatedEventArgs e)
		{
			if (e.Item != null)
			{
				// Compares the clicked element's Id with the four Modify-button ids and records
				// the matching command for OnIdling; clicks on any other element leave
				// mCurrentModifyCmd unchanged.
				string[] list = { sCmdUpload, sCmdUpstream, sCmdShowObject, sCmdDownloadData};
				foreach (string cmd in list)
				{
					string free = "BAC_MODIFYBUTTON_" + cmd;
					if (e.Item.Id == free)
					{
						mCurrentModifyCmd = cmd;
					}
				}
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////////////
		//
		public class InitUITask : Task
		{
			//
			private BACCallback.BACEngineIsReadySignal mSignal;

			//
			public InitUITask(BACCallback.BACEngineIsReadySignal inSignal)
			{
				// Keeps the engine's readiness signal, which supplies the command rights and is
				// answered with Done at the end of Execute.
				mSignal = inSignal;
			}
			//
			public override string Id()
			{
				return "InitUITask";
			}

			public override string Name()
			{
				return "UI Initialisation";
			}

			//
			public override void OnFailure(string msg)
			{
			}

			//
			public override void Execute(Autodesk.Revit.UI.UIApplication uiApp)
			{
				//
				if (GlobalApplication.sBacEngineMgr != null)
				{
					// Logging happens only when the engine manager exists.
					GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("BACEngineIsReady");
					GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kMessage, "InitUITask.Execute 1");
				}
				// Marks background work as finished, which SetCustomPanelVisible requires before
				// enabling any Modify button.
				GlobalApplication.sThreadWorksFinished = true;
				// enable commands
				SetCommandEnableState(sIsBoost, mSignal.IsCommandEnabled("isboost"));
				SetCommandEnableState(sIsUserConnected, mSignal.IsCommandEnabled("isuserconnected"));
				SetCommandEnableState(sCmdDownload, mSignal.IsCommandEnabled("download"));
				SetCommandEnableState(sCmdDownloadObjects, mSignal.IsCommandEnabled("downloadobjects"));
				SetCommandEnableState(sCmdDownloadFiles, mSignal.IsCommandEnabled("downloadfiles"));
				SetCommandEnableState(sCmdUpdateObject, mSignal.IsCommandEnabled("update"));
				SetCommandEnableState(sCmdUpload, mSignal.IsCommandEnabled("upload"));
				SetCommandEnableState(sCmdUploadFolder, mSignal.IsCommandEnabled("uploadfolder"));
				SetCommandEnableState(sCmdBUFUploadFolder, true);
				SetCommandEnableState(sCmdUpstream, mSignal.IsCommandEnabled("upstream"));
				SetCommandEnableState(sCmdDownloadData, mSignal.IsCommandEnabled("addproperties"));
				SetCommandEnableState(sCmdDownloadDataSets, mSignal.IsCommandEnabled("addpropertiessets"));
				SetCommandEnableState(sCmdShowObject, mSignal.IsCommandEnabled("showobject"));
				SetCommandEnableState(sCmdClassify, mSignal.IsCommandEnabled("classify"));
				SetCommandEnableState(sCmdManufacturerDravanor, mSignal.IsCommandEnabled("dravanor"));
				// The same right controls both enablement and visibility of the Dravanor button.
				SetCommandVisibleState(sCmdManufacturerDravanor, mSignal.IsCommandEnabled("dravanor"));

				// The settings button's label shows whether a user is connected.
				if (GetCommandEnableState(sIsUserConnected) == false)
				{
					mSettingsButton.ItemText = RennoTor.Resources.SettingsDisconnected;
				}
				else
				{
					mSettingsButton.ItemText = RennoTor.Resources.SettingsCommandName;
				}

				// Activate the Drafter if allowed

				mDrafterUsageAllowed = mSignal.IsCommandEnabled("drafter");
				// The Drafter right gates OnIdling's palette work and ShowHideDrafter; when it is
				// withdrawn, an open pane is hidden.
				SetCommandEnableState(sCmdDrafter, mDrafterUsageAllowed);
				if (mDrafterUsageAllowed == false)
				{
					HideDrafter(uiApp);
				}

				// For boost users the split button's current item is download files; for everyone
				// else it is download objects.
				if (GetCommandEnableState(sIsBoost) == true)
				{
					mDownloadSplitButton.CurrentButton = mDownloadFilesButton;
				}
				else
				{
					mDownloadSplitButton.CurrentButton = mDownloadObjectButton;
				}

				if(GlobalApplication.sBacEngineMgr != null)
				{
					GlobalApplication.sBacEngineMgr.DeveloperTools.AddLogEntry(BACDeveloperTools.eLogEntry.kMessage, "InitUITask.Execute 2");
				}
				// Runs this update task at once inside Execute, with the same UIApplication.
				GlobalApplication.UpdateUITaskWorkarround lUpdateCommandState = new GlobalApplication.UpdateUITaskWorkarround(null, true);
				lUpdateCommandState.Execute(uiApp);

				// Answers the signal with an empty message after all the UI state above has been
				// set.
				mSignal.Done("");
			}
		}

	}
}
