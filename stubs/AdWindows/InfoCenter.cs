// Stand-in for the InfoCenter classes of Autodesk.Internal.InfoCenter in AdWindows.dll (balloon messages
// in the host's title bar). Plain declarations holding only the members the plug-ins use.
using System;

namespace Autodesk.Internal.InfoCenter
{
    public class InfoCenterPaletteManager
    {
        public void ShowBalloon(ResultItem item) { throw new NotImplementedException(); }
    }

    public class ResultItem
    {
        public string Category { get; set; }
        public string Title { get; set; }
        public object TooltipText { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsNew { get; set; }
        public event EventHandler<ResultClickEventArgs> ResultClicked;
    }

    public class ResultClickEventArgs : EventArgs
    {
    }
}
