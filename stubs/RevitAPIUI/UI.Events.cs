// Stand-in for Autodesk.Revit.UI.Events in Autodesk's RevitAPIUI.dll: the Revit user interface events.
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.UI.Events
{
    public class DialogBoxShowingEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        public string DialogId { get; }
        public bool OverrideResult(int r) { throw new NotImplementedException(); }
    }

    public class IdlingEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
    }

    public class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
    {
    }

    public class ViewActivatedEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        public Autodesk.Revit.DB.Document Document { get; }
    }
}
