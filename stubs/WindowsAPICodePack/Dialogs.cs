// Stand-in for Microsoft.WindowsAPICodePack.Dialogs of the Windows API Code Pack (the Vista-style common file
// dialogs). Plain declarations holding only the members the Revit add-in calls.
using System;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    public abstract class CommonFileDialog : IDisposable
    {
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get { throw new NotImplementedException(); } }
        public CommonFileDialogResult ShowDialog() { throw new NotImplementedException(); }
        public void Dispose() { }
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        public bool IsFolderPicker { get; set; }
    }
}
