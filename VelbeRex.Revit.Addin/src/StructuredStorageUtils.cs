/*
 * Tells whether a file is an OLE structured storage by calling ole32's StgIsStorageFile, turning
 * its result into true, false or a FileNotFoundException.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace VelbeRex.Revit.Addin
{
    public static class StructuredStorageUtils
    {
        [DllImport("ole32.dll")]
        private static extern int StgIsStorageFile([MarshalAs(UnmanagedType.LPWStr)] string pwcsName);

        public static bool IsFileStucturedStorage(string fileName)
        {
            var result = StgIsStorageFile(fileName);
            // 0 (S_OK) means a storage file and 1 (S_FALSE) a readable non-storage file; every
            // other result, access errors included, is reported as file not found.
            switch (result)
            {
                case 0:
                    return true;
                case 1:
                    return false;
                default:
                    throw new FileNotFoundException("File not found", fileName);
            }
        }
    }
}
