/*
 * Holds the name, path, success flag, error message and status of one upload entry. Each change
 * raises PropertyChanged so bound views update, and the setters raise it even when the value is
 * unchanged.
 */
using System.ComponentModel;

namespace newSDK
{
    public class BaseBimObjectBUFResult : INotifyPropertyChanged
    {
        private string _name;
        private string _path;
        private bool _success;
        private string _errorMessage;
        private string _status;

        /// <summary>
        /// Status is a free string; these four are the values the upload code assigns, and
        /// statusType lists them again.
        /// </summary>
        public const string StatusInitial = "Initial";
        public const string StatusUploading = "Uploading";
        public const string StatusError = "Error";
        public const string StatusUploaded = "Uploaded";

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyRaised("Name"); }
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; OnPropertyRaised("Path"); }
        }

        public bool Success
        {
            get { return _success; }
            set { _success = value; OnPropertyRaised("Success"); }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            // Raises "ErrorMessage", so bindings to ErrorMessage by name refresh.
            set { _errorMessage = value; OnPropertyRaised("ErrorMessage"); }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value; OnPropertyRaised("Status"); }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyRaised(string propertyname)
        {
            // Copying the handler first means a subscriber removed on another thread between the
            // check and the call cannot lead to a call on null.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyname));
        }

        /// <summary>
        /// Lists the status constants in the same order, from Initial to Uploaded.
        /// </summary>
        public static readonly string[] statusType = { BaseBimObjectBUFResult.StatusInitial, 
                                                       BaseBimObjectBUFResult.StatusUploading, 
                                                       BaseBimObjectBUFResult.StatusError,
                                                       BaseBimObjectBUFResult.StatusUploaded };
    }
}
