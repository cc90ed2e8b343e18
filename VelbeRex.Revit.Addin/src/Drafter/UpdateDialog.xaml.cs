/*
 * Code-behind for a modal window that asks whether to update the selected collection or all
 * collections. Its two radio buttons are kept mutually exclusive and write the choice into a
 * public field that can be read once OK closes the dialog.
 */
using System.Windows;

namespace VelbeRex.Revit.Addin.Drafter
{

    public partial class UpdateDialog : Window
    {
        /// <summary>
        /// UpdateUI reads this only in the constructor, so setting it after construction does not
        /// change which button is checked.
        /// </summary>
        public bool mDownloadAllCollections = false;

        public UpdateDialog()
        {
            InitializeComponent();

            // Init UI
            UpdateUI();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return true.
            DialogResult = true;
        }
		
		/// <summary>
		/// Update checkbox values.
		/// </summary>
		private void UpdateUI()
		{
            if ( mDownloadAllCollections ) {
                
                selectedProjectRadioButton.IsChecked 	= false;
                allProjectsRadioButton.IsChecked 		= true;
                
            } else {

                selectedProjectRadioButton.IsChecked 	= true;
                allProjectsRadioButton.IsChecked 		= false;
            }
        }

        private void selectedProjectRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Only Checked events are handled, so clearing the other button here does not call
            // back into this method.
            if ((sender as System.Windows.Controls.RadioButton).IsChecked.Value)
            {
                allProjectsRadioButton.IsChecked = false;
				
				mDownloadAllCollections = false;
            }
        }

        private void allProjectsRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.RadioButton).IsChecked.Value)
            {
                selectedProjectRadioButton.IsChecked = false;
				
				mDownloadAllCollections = true;
            }
        }

    }
}
