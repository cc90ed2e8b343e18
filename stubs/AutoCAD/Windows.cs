// Stand-in for Autodesk.AutoCAD.Windows.Data (acmgd.dll): block thumbnails of the content search. A
// plain declaration: WPF (ImageSource) is needed to use it.
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Windows.Data
{
    public static class CMLContentSearchPreviews
    {
        public static System.Windows.Media.ImageSource GetBlockTRThumbnail(BlockTableRecord btr) { throw new NotImplementedException(); }
    }
}
