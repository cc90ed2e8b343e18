using System.ComponentModel;
using System.Windows;
using Autodesk.Revit.UI;
using newSDK;

namespace VelbeRex.Revit.Addin.RevitBUF
{
    /// <summary>
    /// Modeless batch upload window, created once in OnStartup and shown by the folder commands.
    /// The scan opens documents, so it must run in Revit's API context: StartBUF only records the
    /// chosen folder and raises the external event, whose handler calls RunPendingScan.
    /// </summary>
    public partial class MainPanel : Window
    {
        private BUFManagerRevit mBUFManager;
        private ExternalEvent mExternalEvent;
        /// <summary>
        /// Null when no scan is waiting for the external event.
        /// </summary>
        private string mPendingFolder = null;
        private ModeBUF mPendingMode;
        private string mLastFolder = "";

        public MainPanel(BACDeveloperTools developerTools, string languageCode, ExternalEvent externalEvent)
        {
            InitializeComponent();
            Title = RennoTor.Resources.UploadBatchObjectsCommand;
            mExternalEvent = externalEvent;
            mBUFManager = new BUFManagerRevit(developerTools, languageCode);
            // Rows follow the Results collection, and cells each result's PropertyChanged.
            resultsListView.ItemsSource = mBUFManager.Results;
        }

        /// <summary>
        /// Asks for the folder to upload; a cancelled dialog starts nothing.
        /// </summary>
        public void StartBUF(ModeBUF mode)
        {
            string folder = Tools.Auxiliary.Utils.ShowFolderChooserDialog(mLastFolder);
            if (folder == null)
                return;
            mLastFolder = folder;
            folderTextBlock.Text = folder;
            mPendingFolder = folder;
            mPendingMode = mode;
            mExternalEvent.Raise();
        }

        /// <summary>
        /// Called by BUFWindowEventHandler in API context. Scans, uploads and writes the returned
        /// ids back into the models.
        /// </summary>
        public void RunPendingScan()
        {
            if (mPendingFolder == null)
                return;
            string folder = mPendingFolder;
            mPendingFolder = null;
            mBUFManager.ScanFolderAsync(folder, mPendingMode, true);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The window serves the whole session, so closing it only hides it.
            e.Cancel = true;
            Hide();
        }
    }
}
