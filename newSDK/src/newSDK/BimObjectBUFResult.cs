/*
 * An object's upload result. Its models, photos and documents all go into one Files list, and each
 * Add method raises its own change name.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace newSDK
{
    public class BimObjectBUFResult : BaseBimObjectBUFResult, INotifyPropertyChanged
    {
        private IList<BaseBimObjectBUFResult> _files;

        public BimObjectBUFResult()
        {
            _files = new List<BaseBimObjectBUFResult>();
        }

        public IList<BaseBimObjectBUFResult> Files
        {
            get { return _files; }
        }

        /// <summary>
        /// Models, Photo and Document name no property on this class, and adding to Files raises no
        /// Files change.
        /// </summary>
        public void AddModel(BaseBimObjectBUFResult item)
        {
            _files.Add(item);
            OnPropertyRaised("Models");
        }

        public void AddPhoto(BaseBimObjectBUFResult item)
        {
            _files.Add(item);
            OnPropertyRaised("Photo");
        }

        public void AddDocument(BaseBimObjectBUFResult item)
        {
            _files.Add(item);
            OnPropertyRaised("Document");
        }
    }
}
