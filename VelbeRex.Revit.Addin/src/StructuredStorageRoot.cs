using System;
using System.IO;
using System.IO.Packaging;
using System.Reflection;

namespace VelbeRex.Revit.Addin
{
    /// <summary>
    /// Opens a structured storage (OLE compound) file read-only, such as a Revit model, through the
    /// storage root that WindowsBase keeps internal; BaseRoot gives its streams.
    /// </summary>
    public class StructuredStorageRoot : IDisposable
    {
        private static readonly Type sStorageRootType = typeof(StorageInfo).Assembly.GetType("System.IO.Packaging.StorageRoot", false);

        public StorageInfo BaseRoot { get; private set; }

        public StructuredStorageRoot(string fileName)
        {
            try
            {
                BaseRoot = (StorageInfo)sStorageRootType.InvokeMember("Open", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
                    null, null, new object[] { fileName, FileMode.Open, FileAccess.Read, FileShare.Read });
            }
            catch (Exception ex)
            {
                throw new StructuredStorageException("Cannot open " + fileName + " as a structured storage", ex);
            }
        }

        public void Dispose()
        {
            if (BaseRoot != null)
            {
                sStorageRootType.InvokeMember("Close", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, BaseRoot, null);
                BaseRoot = null;
            }
        }
    }
}
