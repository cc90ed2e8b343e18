// Stand-in for Autodesk.Revit.DB.Events in Autodesk's RevitAPI.dll: the Revit database events.
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        public Autodesk.Revit.DB.Document GetDocument() { throw new NotImplementedException(); }
    }

    public class DocumentClosedEventArgs : RevitAPIEventArgs
    {
    }

    public class DocumentOpenedEventArgs : RevitAPIEventArgs
    {
        public Autodesk.Revit.DB.Document Document { get; }
    }

    public class ElementTypeDuplicatedEventArgs : RevitAPIEventArgs
    {
        public Autodesk.Revit.DB.Document Document { get; }
        public Autodesk.Revit.DB.ElementId NewElementTypeId { get; }
    }

    public class FailuresProcessingEventArgs : RevitAPIEventArgs
    {
        public Autodesk.Revit.DB.FailuresAccessor GetFailuresAccessor() { throw new NotImplementedException(); }
        public void SetProcessingResult(Autodesk.Revit.DB.FailureProcessingResult r) { throw new NotImplementedException(); }
    }

    public class RevitAPIEventArgs : EventArgs
    {
    }
}
