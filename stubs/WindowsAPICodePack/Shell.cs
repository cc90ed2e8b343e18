// Stand-in for Microsoft.WindowsAPICodePack.Shell of the Windows API Code Pack (Windows shell items and their
// thumbnails). Plain declarations holding only the members the Revit add-in calls.
using System;
using System.Drawing;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public abstract class ShellObject : IDisposable
    {
        public ShellThumbnail Thumbnail { get { throw new NotImplementedException(); } }
        public void Dispose() { }
    }

    public class ShellFile : ShellObject
    {
        public static ShellFile FromFilePath(string path) { throw new NotImplementedException(); }
    }

    public class ShellThumbnail
    {
        public Bitmap Bitmap { get { throw new NotImplementedException(); } }
        public Bitmap ExtraLargeBitmap { get { throw new NotImplementedException(); } }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    // Namespace imported by the add-in; nothing of it is used.
    public static class SystemProperties
    {
    }
}
