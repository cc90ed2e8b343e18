// Stand-in for Autodesk.Revit.UI in Autodesk's RevitAPIUI.dll: the Revit user interface API (ribbon, commands, dockable panes, documents in the UI).
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public abstract class ButtonData : RibbonItemData
    {
        public System.Windows.Media.ImageSource LargeImage { get; set; }
        /// <summary>
        /// The name and text arguments are dropped here; in Revit, ButtonData keeps them as its
        /// Name and Text.
        /// </summary>
        protected ButtonData(string name, string text) { }
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType t, string path) { }
    }

    public enum ContextualHelpType
    {
        Url,
    }

    public enum DockPosition
    {
        Bottom,
        Tabbed,
    }

    public class DockablePane
    {
        public bool IsShown() { throw new NotImplementedException(); }
        public void Show() { throw new NotImplementedException(); }
        public void Hide() { throw new NotImplementedException(); }
    }

    public class DockablePaneId
    {
        /// <summary>
        /// The Guid is dropped here; in Revit, DockablePaneId keeps it as its Guid property.
        /// </summary>
        public DockablePaneId(Guid g) { }
    }

    public class DockablePaneProviderData
    {
        public System.Windows.FrameworkElement FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; }
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
        public DockablePaneId TabBehind { get; set; }
    }

    public static class DockablePanes
    {
        public static class BuiltInDockablePanes
        {
            public static Autodesk.Revit.UI.DockablePaneId ProjectBrowser { get; }
        }
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; }
    }

    public class ExternalEvent
    {
        public static ExternalEvent Create(IExternalEventHandler h) { throw new NotImplementedException(); }
        public void Raise() { throw new NotImplementedException(); }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public interface IDropHandler
    {
        void Execute(UIDocument document, object data);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public class PulldownButton : RibbonButton
    {
        public PushButton AddPushButton(PushButtonData d) { throw new NotImplementedException(); }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public class PushButton : RibbonButton
    {
    }

    public class PushButtonData : ButtonData
    {
        /// <summary>
        /// The assembly path and class name are dropped here; Revit keeps them so it can load and
        /// run the command class when the button is pressed.
        /// </summary>
        public PushButtonData(string name, string text, string assembly, string className) : base(name, text) { }
        public string AvailabilityClassName { get; set; }
    }

    public enum Result
    {
        /// <summary>
        /// Only Succeeded is declared here; Revit's Result also has Cancelled and Failed.
        /// </summary>
        Succeeded = 0,
    }

    public class RibbonButton : RibbonItem
    {
        public System.Windows.Media.ImageSource LargeImage { get; set; }
    }

    public class RibbonItem
    {
        public string ItemText { get; set; }
        public bool Visible { get; set; }
        public void SetContextualHelp(ContextualHelp h) { throw new NotImplementedException(); }
    }

    public abstract class RibbonItemData
    {
        public string ToolTip { get; set; }
    }

    public class RibbonPanel
    {
        public RibbonItem AddItem(RibbonItemData d) { throw new NotImplementedException(); }
    }

    public class SplitButton : PulldownButton
    {
        public PushButton CurrentButton { get; set; }
    }

    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }

    public class TaskDialog
    {
        public static TaskDialogResult Show(string title, string main) { throw new NotImplementedException(); }
    }

    public enum TaskDialogResult
    {
        Cancel = 2,
        Close = 8,
        CommandLink1 = 1001,
        CommandLink2 = 1002,
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; }
        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public DockablePane GetDockablePane(DockablePaneId id) { throw new NotImplementedException(); }
        public UIDocument OpenAndActivateDocument(string path) { throw new NotImplementedException(); }
        public static void DoDragDrop(object data, IDropHandler h) { throw new NotImplementedException(); }
        /// <summary>
        /// Nothing raises this event here; Revit raises it before it shows a dialog box.
        /// </summary>
        public event EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs> DialogBoxShowing;
    }

    public class UIControlledApplication
    {
        public Autodesk.Revit.ApplicationServices.ControlledApplication ControlledApplication { get; }
        public void CreateRibbonTab(string name) { throw new NotImplementedException(); }
        public RibbonPanel CreateRibbonPanel(string tab, string panel) { throw new NotImplementedException(); }
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider p) { throw new NotImplementedException(); }
        public event EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs> Idling;
        public event EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs> ViewActivated;
    }

    public class UIDocument
    {
        /// <summary>
        /// Only Document is set here, so Application, Selection and ActiveView stay null; Revit
        /// fills them from the running session.
        /// </summary>
        public UIDocument(Autodesk.Revit.DB.Document document) { Document = document; }
        public Autodesk.Revit.DB.Document Document { get; }
        public UIApplication Application { get; }
        public Autodesk.Revit.UI.Selection.Selection Selection { get; }
        public Autodesk.Revit.DB.View ActiveView { get; }
        public bool CanPlaceElementType(Autodesk.Revit.DB.ElementType t) { throw new NotImplementedException(); }
        public void PostRequestForElementTypePlacement(Autodesk.Revit.DB.ElementType t) { throw new NotImplementedException(); }
        public void PromptForFamilyInstancePlacement(Autodesk.Revit.DB.FamilySymbol s) { throw new NotImplementedException(); }
    }
}
