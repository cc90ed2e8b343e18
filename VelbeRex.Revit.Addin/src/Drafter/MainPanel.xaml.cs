/*
 * Runs a Revit dockable pane that lists catalogue models from local data, filters them by
 * collection, category and text, and lets the user drag them into the active document. A drag
 * passes a BimModel to LoadedFamilyDropHandler, which copies the file to a per-user temp folder.
 * For a family it loads the file and starts placement. For an .rvt file it only records the file
 * and object names on ExternalApplication, which AddSystemFamily later uses to copy a system type
 * into the project. The update buttons send a request through DrafterData and set
 * mOperationIsRunning. DrafterIdle then polls a progression file until it reads "0" and "finish",
 * and UpdateFinished reloads the local data. Selection and view state live in
 * ExternalApplication.mPreferences, and UpdateDialogItems writes them back into the controls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using System.Linq;
using VelbeRex.Revit.Addin.Tools.Auxiliary;
using Autodesk.Revit.UI.Events;
using VelbeRex.Revit.Addin.Tools;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using System.IO.Compression;

namespace VelbeRex.Revit.Addin.Drafter
{
    /// <summary>
    /// Logique d'interaction pour MainPanel.xaml
    /// </summary>
    public partial class MainPanel : System.Windows.Controls.UserControl, IDockablePaneProvider
    {
        /// <summary>
        /// Guid recorded by SetInitialDockingParameters together with the docking margins and
        /// position.
        /// </summary>
        Guid m_targetGuid;

        /// <summary>
        /// Mouse position, relative to the window, of the last left-button press on a list;
        /// ObjectList_MouseMove measures the drag distance from it.
        /// </summary>
        System.Windows.Point mStartPoint = new System.Windows.Point();

        /// <summary>
        /// Source of the collections, categories and model list the controls are bound to;
        /// UpdateFinished rebinds the controls after it reloads its data.
        /// </summary>
        DrafterData mDrafterData;

        /// <summary>
        /// Set by StoreUiApplication; AddSystemFamily(path, name) and DrafterIdle dereference it,
        /// so it has to be stored before either runs.
        /// </summary>
        UIApplication mUIApplication;

        /// <summary>
        /// Millisecond timestamps of the last run of the one-second and three-second actions in
        /// DrafterIdle; starting at 0 makes both actions fire on the first call.
        /// </summary>
        long mLastIdleTime = 0;
        long mLastIdleTime2 = 0;

        /// <summary>
        /// True from an update button click until UpdateFinished; while set, ManageProgression
        /// polls the progression file and UpdateDialogItems leaves only the stop button enabled.
        /// </summary>
        bool mOperationIsRunning = false;

        bool mDownloadAllCollections = false;

        #region xaml binding

        /// <summary>
        /// Drop handler passed to UIApplication.DoDragDrop; Revit calls Execute when the drag ends
        /// on the document, with the dragged BimModel as data.
        /// </summary>
        public class LoadedFamilyDropHandler : IDropHandler
        {
            public void Execute(UIDocument document, object data)
            {
                UIDocument vUiDoc = document;
                Autodesk.Revit.DB.Document vDoc = vUiDoc.Document;

                // ObjectList_MouseMove only starts a drag with a BimModel, so the cast is expected
                // to succeed here.
                BimModel vBimModel = data as BimModel;

                string vExtension = Path.GetExtension(vBimModel.FileName);

                // Per-user folder under roaming AppData; it is emptied, removed and recreated on
                // every drop, so only the copy for the current drop stays in it.
                string vTempDocFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelbeRex", "tempdocument");
                // Failures while clearing are ignored, e.g. when the folder does not exist yet on
                // the first drop or a file is locked; CreateDirectory below succeeds whether or
                // not the folder is still there.
                try
                {
                    var vFiles = System.IO.Directory.GetFiles(vTempDocFolder);
                    foreach (string vFile in vFiles)
                    {
                        File.Delete(vFile);
                    }
                    System.IO.Directory.Delete(vTempDocFolder);
                }
                catch (Exception) { }
                Directory.CreateDirectory(vTempDocFolder);

                string vTempModelName = vBimModel.ModelName;
                // The copy is named after the model, not the source file, with characters that
                // cannot appear in a file name handled by ReplaceInvalidFileNameChars; e.g.
                // ModelName "Door A" and FileName "lib\x.rfa" give tempdocument\Door A.rfa.
                vTempModelName = vTempModelName.ReplaceInvalidFileNameChars();

                string vLocalCacheFileName = Path.Combine(vTempDocFolder, vTempModelName + vExtension);

                // Overwrite is allowed so a copy of the same name left from an earlier drop does
                // not make the copy throw.
                File.Copy(vBimModel.FileName, vLocalCacheFileName, true);


                // Project files are not loaded here: the source path and object name are stored on
                // ExternalApplication, and AddSystemFamily clears the path again once it has run.
                if (vBimModel.FileName.EndsWith("rvt"))
                {
                    ExternalApplication.mLaunchAddSystemFamilyFileName = vBimModel.FileName;
                    ExternalApplication.mLaunchAddSystemFamilyFileName = vBimModel.FileName;
                    ExternalApplication.mLaunchAddSystemFamilyObjectName = vBimModel.ObjectName;
                    return;
                }
                // Family files are loaded inside a named transaction; an exception from LoadFamily
                // is swallowed and leaves vFamily null.
                using (Transaction vTrans = new Transaction(vDoc))
                {
                    vTrans.Start("ZALSAREN Drafter family");
                    Family vFamily = null;
                    try
                    {
                        vDoc.LoadFamily(vLocalCacheFileName, out vFamily);
                    }
                    catch (Exception) { }
                    // The transaction is committed before any placement request, so the placement
                    // calls below run with no transaction open.
                    vTrans.Commit();

                    FamilySymbol vFamilySymbol = null;
                    ElementType vElemType = null;

                    // When loading gave no family, e.g. because a family of that name is already
                    // in the document, it is looked up by the model name; the loop does not break,
                    // so with several matches the last one wins.
                    if (vFamily == null)
                    {
                        string vName = vBimModel.ModelName;
                        using (FilteredElementCollector vFilteredElementCollector = new FilteredElementCollector(vDoc))
                        {
                            using (FilteredElementCollector vCollector = vFilteredElementCollector.OfClass(typeof(Family)))
                            {
                                foreach (Family vFam in vCollector)
                                {
                                    if (vFam.Name == vName)
                                    {
                                        vFamily = vFam;
                                    }
                                }
                            }
                        }
                    }
                    if (vFamily != null)
                    {
                        // vElemType is overwritten for each id until the first FamilySymbol is
                        // found; a FamilySymbol is also an ElementType, so at that point both
                        // variables refer to the same element.
                        ISet<ElementId> vFamilyIds = vFamily.GetFamilySymbolIds();
                        foreach (ElementId vFamilyId in vFamilyIds)
                        {
                            FamilySymbol vFamilySymb = vDoc.GetElement(vFamilyId) as FamilySymbol;

                            vElemType = vDoc.GetElement(vFamilyId) as ElementType;

                            if (vFamilySymb != null)
                            {
                                vFamilySymbol = vFamilySymb;
                                break;
                            }
                        }
                    }
                    // Placement through the element type is tried first; it queues the placement
                    // to start after this handler returns, and any exception is dropped so the
                    // drop ends without a message.
                    if (vElemType != null)
                    {
                        try
                        {
                            vUiDoc.PostRequestForElementTypePlacement(vElemType);
                        }
                        catch (Exception) { }
                    }
                    else
                    {
                        if (vFamilySymbol != null)
                        {
                            try
                            {
                                vUiDoc.PromptForFamilyInstancePlacement(vFamilySymbol);
                            }
                            catch (Exception) { }
                        }
                    }

                    vTrans.Dispose();
                }
            }
        }
        #endregion


        /// <summary>
        /// Defaults for collection and category are filled in before
        /// UserChangedCurrentDrasanixProject, so the first list is built with valid values.
        /// </summary>
        public MainPanel()
        {
            InitializeComponent();
            mDrafterData = new DrafterData();
            // Both list views share the same model list as ItemsSource; switching between grid and
            // list only changes which one is visible.
            this.projectsComboBox.ItemsSource = mDrafterData.mDrasanixData.DrasanixCollections;
            this.projectsComboBox.ToolTip = RennoTor.Resources.DrafterCollectionsComboBoxTooltip;
            this.categoriesComboBox.ItemsSource = mDrafterData.mCategoriesList;

            this.lineListView.ItemsSource = mDrafterData.mCurrentModelsList;
            this.gridListView.ItemsSource = mDrafterData.mCurrentModelsList;

            Image img1 = new Image();

            // Each button icon is loaded from an absolute path that GetResourceImagePath resolves
            // from a resource key.
            img1.Source = new BitmapImage(new Uri(ExternalApplication.GetResourceImagePath("drafterGridButton"), UriKind.Absolute));

            this.asGrid.Content = img1;
            this.asGrid.ToolTip = RennoTor.Resources.DrafterAsGridButtonTooltip;

            Image img2 = new Image();

            img2.Source = new BitmapImage(new Uri(ExternalApplication.GetResourceImagePath("drafterListButton"), UriKind.Absolute));

            this.asList.Content = img2;
            this.asList.ToolTip = RennoTor.Resources.DrafterAsListButtonTooltip;

            Image img3 = new Image();

            img3.Source = new BitmapImage(new Uri(ExternalApplication.GetResourceImagePath("drafterUpdateButton"), UriKind.Absolute));

            this.updateButton.Content = img3;
            this.updateButton.ToolTip = RennoTor.Resources.DrafterUpdateButtonTooltip;

            Image img4 = new Image();

            img4.Source = new BitmapImage(new Uri(ExternalApplication.GetResourceImagePath("drafterUpdateAllButton"), UriKind.Absolute));

            this.updateAllButton.Content = img4;
            this.updateAllButton.ToolTip = RennoTor.Resources.DrafterUpdateAllButtonTooltip;

            Image img5 = new Image();

            img5.Source = new BitmapImage(new Uri(ExternalApplication.GetResourceImagePath("drafterUpdateMainButton"), UriKind.Absolute));

            this.updateMainButton.Content = img5;
            this.updateMainButton.ToolTip = RennoTor.Resources.DrafterUpdateMainButtonTooltip;

            Image img6 = new Image();

            img6.Source = new BitmapImage(new Uri(ExternalApplication.GetResourceImagePath("drafterOpenProjectButton"), UriKind.Absolute));

            this.openProject.Content = img6;
            this.openProject.ToolTip = RennoTor.Resources.DrafterOpenProjectButtonTooltip;

            Image img7 = new Image();

            img7.Source = new BitmapImage(new Uri(ExternalApplication.GetResourceImagePath("drafterOpenObjectButton"), UriKind.Absolute));

            this.openObject.Content = img7;
            this.openObject.ToolTip = RennoTor.Resources.DrafterOpenObjectButtonTooltip;

            this.filterTextBox.ToolTip = RennoTor.Resources.DrafterFilterTextBoxTooltip;

            this.categoriesComboBox.ToolTip = RennoTor.Resources.DrafterCategoriesComboBoxTooltip;

            this.stopUpdateButton.Content = RennoTor.Resources.DrafterStopUpdateButtonContent;
            this.stopUpdateButton.ToolTip = RennoTor.Resources.DrafterStopUpdateButtonTooltip;

            Image img8 = new Image();

            img8.Source = new BitmapImage(new Uri(ExternalApplication.GetResourceImagePath("search"), UriKind.Absolute));

            this.searchLabel.Content = img8;




            if (ExternalApplication.mPreferences.mCurrentProjectId == null || ExternalApplication.mPreferences.mCurrentProjectId == "")
            {
                // With no collections the project id stays null or empty and is passed on as it
                // is.
                if (mDrafterData.mDrasanixData.DrasanixCollections.Count() > 0)
                {
                    ExternalApplication.mPreferences.mCurrentProjectId = mDrafterData.mDrasanixData.DrasanixCollections[0].Id;
                }
            }
            if (ExternalApplication.mPreferences.mCurrentCategory == null || ExternalApplication.mPreferences.mCurrentCategory == "")
            {
                ExternalApplication.mPreferences.mCurrentCategory = DrafterData.kAllCategories;
            }
            mDrafterData.UserChangedCurrentDrasanixProject(ExternalApplication.mPreferences.mCurrentProjectId);


            // Pushes the stored preferences into the controls; HideProgress then hides the
            // progress bar, its label and the stop button until an update reports progress.
            UpdateDialogItems();

            this.HideProgress();


        }

        #region Dialog management

        /// <summary>
        /// Copies the preferences into the controls. Setting the combobox to a different item
        /// raises projectsComboBox_SelectionChanged, which calls this method again; the second pass
        /// sets the same item, and WPF raises no event for an unchanged selection, so the recursion
        /// stops there.
        /// </summary>
        public void UpdateDialogItems()
        {
            if (ExternalApplication.mPreferences.mIsGridView)
            {
                lineListView.Visibility = System.Windows.Visibility.Hidden;
                gridListView.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lineListView.Visibility = System.Windows.Visibility.Visible;
                gridListView.Visibility = System.Windows.Visibility.Hidden;
            }
            // There is no break; if no collection has the stored id, the combobox keeps its
            // previous selection.
            foreach (DrasanixCollection vDrasanixCol in mDrafterData.mDrasanixData.DrasanixCollections)
            {
                if (vDrasanixCol.Id == ExternalApplication.mPreferences.mCurrentProjectId)
                {
                    projectsComboBox.SelectedValue = vDrasanixCol;
                }
            }
            if (ExternalApplication.mPreferences.mCurrentCategory != null)
            {
                categoriesComboBox.SelectedValue = ExternalApplication.mPreferences.mCurrentCategory;
            }
            if (ExternalApplication.mPreferences.mCurrentFilterText != null)
            {
                filterTextBox.Text = ExternalApplication.mPreferences.mCurrentFilterText;
            }
            // While an update runs, everything but the stop button is disabled; EnableAllItems
            // does not touch the stop button.
            if (mOperationIsRunning)
            {
                EnableAllItems(false);
                stopUpdateButton.IsEnabled = true;
            }
            else
            {
                EnableAllItems(true);
            }
        }

        /// <summary>
        /// The stop button is not in this list; its visibility is handled by ShowProgress and
        /// HideProgress.
        /// </summary>
        public void EnableAllItems(bool enable)
        {
            lineListView.IsEnabled = enable;
            gridListView.IsEnabled = enable;
            projectsComboBox.IsEnabled = enable;
            categoriesComboBox.IsEnabled = enable;
            updateAllButton.IsEnabled = enable;
            updateButton.IsEnabled = enable;
            this.updateMainButton.IsEnabled = enable;
            openObject.IsEnabled = enable;
            openProject.IsEnabled = enable;
            filterTextBox.IsEnabled = enable;
            asGrid.IsEnabled = enable;
            asList.IsEnabled = enable;
        }

        /// <summary>
        /// The enabled state of updateButton is read as the state of the whole panel and is
        /// restored to every item at the end, so showing progress does not change which controls
        /// can be used. A value of -1 gives an indeterminate bar with the bare message;
        /// ShowProgress(42, "Downloading") gives the label "Downloading 42%" and a bar at 42 on a
        /// 0–100 range.
        /// </summary>
        public void ShowProgress(int inPercentage, string inMessage)
        {
            bool initialPanelActive = this.updateButton.IsEnabled;
            this.EnableAllItems(true);
            this.progressBar.Visibility = System.Windows.Visibility.Visible;
            this.progressBarLabel.Visibility = System.Windows.Visibility.Visible;
            this.stopUpdateButton.Visibility = System.Windows.Visibility.Visible;

            if (inPercentage == -1)
            {
                this.progressBar.IsIndeterminate = true;
                this.progressBarLabel.Text = inMessage;
            }
            else
            {
                this.progressBarLabel.Text = inMessage + " " + inPercentage.ToString() + "%";
                this.progressBar.IsIndeterminate = false;
                this.progressBar.Maximum = 100;
                this.progressBar.Minimum = 0;
                this.progressBar.Value = inPercentage;
            }
            EnableAllItems(initialPanelActive);
        }

        /// <summary>
        /// The panel ends enabled after the bar, label and stop button are hidden.
        /// </summary>
        public void HideProgress()
        {
            this.IsEnabled = false;
            this.progressBar.Visibility = System.Windows.Visibility.Hidden;
            this.progressBarLabel.Visibility = System.Windows.Visibility.Hidden;
            this.stopUpdateButton.Visibility = System.Windows.Visibility.Hidden;

            this.IsEnabled = true;
        }

        #endregion



        /// <summary>
        /// Clears the running and stop flags and marks the application as available. It reloads
        /// local data and rebinds the controls so they show the lists as they are after
        /// LoadLocalData. With reinitialize false, only an empty project or category is replaced by
        /// a default; with true, the first collection and kAllCategories are forced. The update
        /// buttons also call it before they send a new request.
        /// </summary>
        public void UpdateFinished(bool reinitialize)
        {
            mOperationIsRunning = false;
            this.HideProgress();
            mDrafterData.mDrafterIsBusy = false;
            mDrafterData.mDrafterUpdateStopRequestPending = false;

            GlobalApplication.sApplicationAvailable = true;

            mDrafterData.LoadLocalData();

            this.projectsComboBox.ItemsSource = mDrafterData.mDrasanixData.DrasanixCollections;
            this.categoriesComboBox.ItemsSource = mDrafterData.mCategoriesList;

            this.lineListView.ItemsSource = mDrafterData.mCurrentModelsList;
            this.gridListView.ItemsSource = mDrafterData.mCurrentModelsList;
            if (ExternalApplication.mPreferences.mCurrentProjectId == null || ExternalApplication.mPreferences.mCurrentProjectId == "")
            {
                if (mDrafterData.mDrasanixData.DrasanixCollections.Count > 0)
                {
                    ExternalApplication.mPreferences.mCurrentProjectId = mDrafterData.mDrasanixData.DrasanixCollections[0].Id;
                }
            }
            if (ExternalApplication.mPreferences.mCurrentCategory == null || ExternalApplication.mPreferences.mCurrentCategory == "")
            {
                ExternalApplication.mPreferences.mCurrentCategory = DrafterData.kAllCategories;
            }

            if (reinitialize)
            {
                if (mDrafterData.mDrasanixData.DrasanixCollections.Count > 0)
                {
                    ExternalApplication.mPreferences.mCurrentProjectId = mDrafterData.mDrasanixData.DrasanixCollections[0].Id;
                }
                ExternalApplication.mPreferences.mCurrentCategory = DrafterData.kAllCategories;
            }
            mDrafterData.UserChangedCurrentDrasanixProject(ExternalApplication.mPreferences.mCurrentProjectId);

            UpdateDialogItems();
        }

        /// <summary>
        /// Must be called before AddSystemFamily(path, name) or DrafterIdle, which both use the
        /// stored application.
        /// </summary>
        public void StoreUiApplication(UIApplication uiApp)
        {
            mUIApplication = uiApp;
        }

        /// <summary>
        /// Revit calls this through IDockablePaneProvider when the pane is registered; the panel
        /// itself becomes the pane content.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            // Set up our content for the dockable pane
            data.FrameworkElement = this;

            // Set initial configuration state
            data.InitialState = new DockablePaneState();

            // Select the new pane's default docking position - tabbed behind the Project Browser
            data.InitialState.DockPosition = DockPosition.Tabbed;
            data.InitialState.TabBehind = DockablePanes.BuiltInDockablePanes.ProjectBrowser;
        }



        /// <summary>
        /// Docking defaults: bottom position with margins of 1. SetInitialDockingParameters
        /// replaces them.
        /// </summary>
        Autodesk.Revit.UI.DockPosition m_position = Autodesk.Revit.UI.DockPosition.Bottom;
        int m_left = 1;
        int m_right = 1;
        int m_top = 1;
        int m_bottom = 1;

        public void SetInitialDockingParameters(int left, int right, int top, int bottom, Autodesk.Revit.UI.DockPosition position, Guid targetGuid)
        {
            m_position = position;
            m_left = left;
            m_right = right;
            m_top = top;
            m_bottom = bottom;

            m_targetGuid = targetGuid;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// GetPosition(null) measures relative to the window, the same reference
        /// ObjectList_MouseMove uses for its position.
        /// </summary>
        private void ObjectList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mStartPoint = e.GetPosition(null);
        }


        /// <summary>
        /// A drag starts only while the left button is held and the pointer has moved past the
        /// system minimum drag distance on either axis; with both minimums at 4, a move of (5, 0)
        /// from the press point starts it and (3, 3) does not.
        /// </summary>
        private void ObjectList_MouseMove(object sender, MouseEventArgs e)
        {
            System.Windows.Point vPostion = e.GetPosition(null);
            Vector vDiff = mStartPoint - vPostion;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(vDiff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(vDiff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // The DataContext of the element under the pointer is the item bound in the
                    // list template; only BimModel items can be dragged.
                    object vModel = (e.OriginalSource as FrameworkElement).DataContext;

                    if (vModel is BimModel)
                    {
                        BimModel vRenderable = (vModel as BimModel);
                        if (vRenderable != null)
                        {
                            // Models whose CanDragDrop is false are never handed to Revit.
                            if (!vRenderable.CanDragDrop) { return; }

                            try
                            {
                                LoadedFamilyDropHandler vFamilyDropHandler = new LoadedFamilyDropHandler();
                                // Revit runs the drag and calls Execute on the handler when the
                                // model is dropped; exceptions from the drag are ignored.
                                UIApplication.DoDragDrop(vRenderable, vFamilyDropHandler);
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
        }

        private void projectsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Determine if user changed the combobox value himself
            DrasanixCollection vDrasanixCol = projectsComboBox.SelectedItem as DrasanixCollection;
            if (vDrasanixCol != null)
            {
                // A collection with an empty id is ignored, so picking it changes neither the
                // project nor the list.
                if (vDrasanixCol.Id != "")
                {
                    mDrafterData.UserChangedCurrentDrasanixProject(vDrasanixCol.Id);
                    UpdateDialogItems();
                }
            }
        }

        private void ObjectList_DoubleClic(object sender, MouseButtonEventArgs e)
        {
        }

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The new text is stored before CreateModelsList runs. Rebuilding is skipped when the
            // text equals the stored value, e.g. when UpdateDialogItems writes the stored filter
            // back into the box.
            string vOldFilter = ExternalApplication.mPreferences.mCurrentFilterText;
            ExternalApplication.mPreferences.mCurrentFilterText = this.filterTextBox.Text;

            if (ExternalApplication.mPreferences.mCurrentFilterText != vOldFilter)
            {
                mDrafterData.CreateModelsList();
            }
        }

        private void stopUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // Creates a flag file to let DRASANIX to stop execution
            string vStopOperationFile = System.IO.Path.Combine(mDrafterData.GetCollectionsLocalFolder(), DrafterData.kStopUpdateFileName);
            try
            {
                // Creates an empty flag file and closes it at once. If creation throws, e.g.
                // because the folder is missing, the pending flag stays false and no message is
                // shown.
                System.IO.File.Create(vStopOperationFile).Dispose();
                mDrafterData.mDrafterUpdateStopRequestPending = true;
                // With the pending flag set, ManageProgression stops updating the bar until the
                // progression file reports "finish".
                this.ShowProgress(-1, "Update operation is cancelled...");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The three update handlers differ only in the string arguments to RequestUpdate: here no
        /// download, the current collection, main collection only. UpdateFinished(false) first
        /// refreshes the panel. The running flag is then set, so UpdateDialogItems disables the
        /// controls and ManageProgression starts polling.
        /// </summary>
        private void updateMainButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateFinished(false);      // Update dialog
            string vDownloadCommand = "false";    // Do not ask DRASANIX to download
            string vCatalogId = ExternalApplication.mPreferences.mCurrentProjectId;
            string vMainCollectionOnly = "true";
            mDrafterData.RequestUpdate(vDownloadCommand, vCatalogId, vMainCollectionOnly);
            mOperationIsRunning = true;
            mDrafterData.mDrafterUpdateStopRequestPending = false;
            UpdateDialogItems();
        }

        /// <summary>
        /// Asks for a download of the current collection, not limited to the main collection.
        /// </summary>
        private void updateButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateFinished(false);      // Update dialog
            string vDownloadCommand = "true";    // ask DRASANIX to download
            string vCatalogId = ExternalApplication.mPreferences.mCurrentProjectId;
            string vMainCollectionOnly = "false";
            mDrafterData.RequestUpdate(vDownloadCommand, vCatalogId, vMainCollectionOnly);
            mOperationIsRunning = true;
            mDrafterData.mDrafterUpdateStopRequestPending = false;
            UpdateDialogItems();
        }

        /// <summary>
        /// Same as updateButton_Click, but passes "all" instead of the current collection id.
        /// </summary>
        private void updateAllButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateFinished(false);      // Update dialog
            string vDownloadCommand = "true";    // ask DRASANIX to download
            string vCatalogId = "all";
            string vMainCollectionOnly = "false";
            mDrafterData.RequestUpdate(vDownloadCommand, vCatalogId, vMainCollectionOnly);
            mOperationIsRunning = true;
            mDrafterData.mDrafterUpdateStopRequestPending = false;
            UpdateDialogItems();
        }

        /// <summary>
        /// Clears the pending name first so the launch is not repeated, then sends "launchdownload"
        /// with the matching XML path and no parameters; e.g. "lib\Wall.rvt" gives "lib\Wall.xml".
        /// Replace changes every ".rvt" in the path, not only the extension.
        /// </summary>
        public void AddSystemFamily(string inSystemFamilyPath)
        {
            ExternalApplication.mLaunchAddSystemFamilyFileName = "";

            string vXmlFileName = inSystemFamilyPath.Replace(".rvt", ".xml");
            List<string> vParams = new List<string>();

            GlobalApplication.sBacEngineMgr.SendCommand("launchdownload", vXmlFileName, vParams.ToArray(), false);
        }

        /// <summary>
        /// Opens the project file and copies from it into the active document, inside one
        /// transaction, every non-type element named inSystemFamilyName in the configured
        /// categories, along with the types of that name. It then deletes a copied instance so only
        /// the type is kept, and requests placement of that type.
        /// </summary>
        public void AddSystemFamily(string inSystemFamilyPath, string inSystemFamilyName)
        {
            Autodesk.Revit.DB.Document vFamilyDoc = null;
            try
            {
                vFamilyDoc = mUIApplication.Application.OpenDocumentFile(inSystemFamilyPath);
                Autodesk.Revit.DB.Document vProjectDoc = mUIApplication.ActiveUIDocument.Document;
                Autodesk.Revit.DB.Transaction vTrans = new Autodesk.Revit.DB.Transaction(vProjectDoc);

                Autodesk.Revit.DB.CopyPasteOptions vCopyPasteOptions = new Autodesk.Revit.DB.CopyPasteOptions();
                vCopyPasteOptions.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                List<BuiltInCategory> vBuiltInCats = GlobalApplication.sConfig.mAvailableSystemFamiliesForUpload;
                // The collector is only used to get an empty, modifiable id collection, which the
                // loops below fill.
                ICollection<ElementId> vElemIds = new FilteredElementCollector(vFamilyDoc).OfClass(typeof(Wall)).ToElementIds();
                vElemIds.Clear();

                foreach (BuiltInCategory vBuiltInCat in vBuiltInCats)
                {
                    foreach (ElementId vElemId in new FilteredElementCollector(vFamilyDoc).OfCategory(vBuiltInCat).WhereElementIsNotElementType().ToElementIds())
                    {
                        if (vFamilyDoc.GetElement(vElemId).Name == inSystemFamilyName)
                        {
                            vElemIds.Add(vElemId);

                            // Also add types to be sure the family will be loaded
                            foreach (Autodesk.Revit.DB.ElementType vFamilySymbol in new FilteredElementCollector(vFamilyDoc).OfCategory(vBuiltInCat).WhereElementIsElementType())
                            {
                                if (vFamilySymbol.Name == inSystemFamilyName)
                                {
                                    vElemIds.Add(vFamilySymbol.Id);
                                }
                            }
                        }
                    }
                }

                vTrans.Start("Add Drafter system family");

                // Duplicate type names are handled by HideAndAcceptDuplicateTypeNamesHandler, so
                // the copy is not stopped by a dialog when the project already has a type of that
                // name.
                ICollection<ElementId> vElemIds2 = ElementTransformUtils.CopyElements(vFamilyDoc,
                                                                                      vElemIds,
                                                                                      vProjectDoc,
                                                                                      Transform.Identity,
                                                                                      vCopyPasteOptions);
                Autodesk.Revit.DB.Element vInstances = null;
                Autodesk.Revit.DB.Element vElementType = null;
                // Keeps the last type and the last instance among the copied ids; the instance is
                // deleted only when a type was copied too.
                foreach (ElementId vElemId in vElemIds2)
                {
                    Autodesk.Revit.DB.Element vElem = vProjectDoc.GetElement(vElemId);
                    if (vElem is Autodesk.Revit.DB.ElementType)
                    {
                        vElementType = vElem as ElementType;
                    }
                    else
                    {
                        vInstances = vElem;
                    }
                }
                if (vInstances != null && vElementType != null)
                {
                    mUIApplication.ActiveUIDocument.Document.Delete(vInstances.Id);
                }
                vTrans.Commit();
                // Placement is requested after the commit, and only when Revit reports that the
                // type can be placed.
                if (vElementType != null && mUIApplication.ActiveUIDocument.CanPlaceElementType(vElementType as ElementType))
                {
                    mUIApplication.ActiveUIDocument.PostRequestForElementTypePlacement(vElementType as ElementType);
                }
            }
            catch (Exception e)
            {
                string vErr = e.Message;
            }
            finally
            {
                // Runs on success and on failure: the pending name is cleared and the opened file
                // is closed.
                ExternalApplication.mLaunchAddSystemFamilyFileName = "";
                if (vFamilyDoc != null)
                {
                    vFamilyDoc.Close();
                }
            }
        }



        private void categoriesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when nothing is selected, and null is then stored; the
            // constructor and UpdateFinished replace a null category with kAllCategories.
            ExternalApplication.mPreferences.mCurrentCategory = categoriesComboBox.SelectedItem as string;
            mDrafterData.CreateModelsList();
        }


        // Operation idle state : heartbeat
        public void DrafterIdle()
        {
            // Ticks are 100 ns units: 25,000,000 ticks are 2,500 ms, so the thresholds 1000 and
            // 3000 mean one and three seconds.
            long vMilliseconds = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            // Each action has its own timestamp. With the last run at 10,000 ms, calls at 10,500
            // and 11,100 ms run ManageProgression only at 11,100, because only that gap exceeds
            // 1000.
            if (vMilliseconds - mLastIdleTime > 1000)
            {
                mLastIdleTime = vMilliseconds;

                // Execute periodic actions here
                this.ManageProgression();
            }
            // The icon is refreshed through mUIApplication, so StoreUiApplication has to have run
            // before this point.
            if (vMilliseconds - mLastIdleTime2 > 3000)
            {
                mLastIdleTime2 = vMilliseconds;
                // Execute periodic actions here
                ExternalApplication.SetDrafterIcon(mUIApplication);
            }
        }


        // This method should be called every seconds
        private void ManageProgression()
        {
            // Nothing is read unless an update started from this panel is running.
            if (!mOperationIsRunning) { return; }
            string vLine1;
            string vLine2;
            vLine1 = "";
            vLine2 = "";
            // Build file name
            string vProcessFileName = Path.Combine(mDrafterData.GetCollectionsLocalFolder(), DrafterData.kProgressionFileName);
            // Read file, if any
            if (File.Exists(vProcessFileName))
            {
                using (StreamReader sr = new StreamReader(vProcessFileName, System.Text.Encoding.UTF8))
                {
                    // Lines are read in pairs until the end of the file, and only the last pair is
                    // kept; e.g. "37", "Downloading", "0", "finish" leaves "0" and "finish". A
                    // file with an odd number of lines leaves vLine2 null.
                    while (!sr.EndOfStream)
                    {
                        vLine1 = sr.ReadLine();
                        vLine2 = sr.ReadLine();
                    }
                }
            }
            // if operation is stoped bye request, don't update screen, just wait for the end of DRASANIX operation
            if (mDrafterData.mDrafterUpdateStopRequestPending && vLine2 != "finish") { return; }

            // end of progression ?
            if (vLine1 == "0" && vLine2 == "finish")
            {
                // The file is deleted after the refresh, so an old "finish" cannot end the next
                // operation at once.
                UpdateFinished(false);
                File.Delete(vProcessFileName);
            }
            else
            {
                int vPercentage;
                // A first line that is not a number, or the empty default when the file does not
                // exist, leaves the display unchanged.
                if (!Int32.TryParse(vLine1, out vPercentage)) { return; }
                this.ShowProgress(vPercentage, vLine2);
            }
        }

        private void openProject_Click(object sender, RoutedEventArgs e)
        {
            // Determine if user changed the combobox value himself
            DrasanixCollection vDrasanixCol = projectsComboBox.SelectedItem as DrasanixCollection;
            if (vDrasanixCol != null)
            {
                if (vDrasanixCol.Id != "")
                {
                    // The chosen collection becomes the current one before "openproject" is sent
                    // with its id and no parameters.
                    mDrafterData.UserChangedCurrentDrasanixProject(vDrasanixCol.Id);

                    List<string> vParams = new List<string>();
                    GlobalApplication.sBacEngineMgr.SendCommand("openproject", vDrasanixCol.Id, vParams.ToArray(), false);
                }
            }
        }

        private void openObject_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string vObjectId = "";
            // The selection is taken from whichever view is visible; with nothing selected the id
            // stays empty and no command is sent.
            if (ExternalApplication.mPreferences.mIsGridView)
            {
                BimModel vBimModel = gridListView.SelectedItem as BimModel;
                if (vBimModel != null)
                {
                    vObjectId = vBimModel.ObjectId;
                }
            }
            else
            {
                BimModel vBimModel = lineListView.SelectedItem as BimModel;
                if (vBimModel != null)
                {
                    vObjectId = vBimModel.ObjectId;
                }
            }
            if (vObjectId != "")
            {
                // A global "ShowObject" command is started before ShowObject is called with the
                // object id and two empty strings.
                GlobalApplication.sBacEngineMgr.DeveloperTools.StartGlobalCommand("ShowObject");
                GlobalApplication.sBacEngineMgr.ShowObject(vObjectId, "", "");
            }

        }

        private void asGrid_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The choice is stored in the preferences, and UpdateDialogItems swaps the visible
            // view; the list itself is not rebuilt.
            ExternalApplication.mPreferences.mIsGridView = true;
            this.UpdateDialogItems();
        }

        private void asList_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same as asGrid_Click with the list view made visible.
            ExternalApplication.mPreferences.mIsGridView = false;
            this.UpdateDialogItems();
        }
    }
}
