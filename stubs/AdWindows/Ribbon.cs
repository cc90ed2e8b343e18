// Stand-in for the ribbon classes of Autodesk.Windows in AdWindows.dll (the ribbon shared by AutoCAD and Revit).
// Plain declarations holding only the members the plug-ins use.
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; set; }
        public static Autodesk.Internal.InfoCenter.InfoCenterPaletteManager InfoCenterPaletteManager { get; set; }
        /// <summary>
        /// Nothing in this stub raises either event, so their handlers never run, while AutoCAD
        /// raises them as ribbon items are activated or set up.
        /// </summary>
        public static event EventHandler<UIElementActivatedEventArgs> UIElementActivated;
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;
    }

    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public bool IsVisible { get; set; }
        public RibbonPanelSource Source { get; set; }
        public Orientation FloatingOrientation { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public object ToolTip { get; set; }
        /// <summary>
        /// IsEnabled and IsVisible start false here, as plain bools do, while AutoCAD's ribbon
        /// items start enabled and visible.
        /// </summary>
        public bool IsEnabled { get; set; }
        public bool IsVisible { get; set; }
        public bool IsToolTipEnabled { get; set; }
        public bool ShowImage { get; set; }
        public bool ShowText { get; set; }
        public bool AllowInStatusBar { get; set; }
        public bool AllowInToolBar { get; set; }
        public int GroupLocation { get; set; }
        // The images are kept in object fields so that the ribbon item types load where WPF is
        // missing (Mono): a ribbon click runs there, only reading an image needs WPF.
        private object mImage, mLargeImage;
        public ImageSource Image { get { return (ImageSource)mImage; } set { mImage = value; } }
        public ImageSource LargeImage { get { return (ImageSource)mLargeImage; } set { mLargeImage = value; } }
        public double MinHeight { get; set; }
        public double MinWidth { get; set; }
        public RibbonItemSize Size { get; set; }
        public RibbonItemResizeStyles ResizeStyle { get; set; }
        public string KeyTip { get; set; }
        public bool ShowToolTipOnDisabled { get; set; }
    }

    public class RibbonCommandItem : RibbonItem
    {
        public ICommand CommandHandler { get; set; }
        public object CommandParameter { get; set; }
        public bool IsCheckable { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
        // An object field for the same reason as the images above.
        private object mOrientation;
        public Orientation Orientation { get { return mOrientation == null ? default(Orientation) : (Orientation)mOrientation; } set { mOrientation = value; } }
    }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonRowBreak : RibbonItem
    {
    }

    public enum RibbonItemSize
    {
        Standard = 0,
        Large = 1,
    }

    [Flags]
    public enum RibbonItemResizeStyles
    {
        None = 0,
        HideText = 1,
    }

    public class RibbonItemEventArgs : EventArgs
    {
        public RibbonItem Item { get; set; }
    }

    public class UIElementActivatedEventArgs : EventArgs
    {
        public RibbonItem Item { get; set; }
    }
}
