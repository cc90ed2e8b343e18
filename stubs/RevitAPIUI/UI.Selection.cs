// Stand-in for Autodesk.Revit.UI.Selection in Autodesk's RevitAPIUI.dll: the Revit user interface selection.
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.UI.Selection
{
    public interface ISelectionFilter
    {
        bool AllowElement(Autodesk.Revit.DB.Element elem);
        bool AllowReference(Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.XYZ position);
    }

    public enum ObjectType
    {
        Element,
    }

    public class Selection
    {
        public ICollection<Autodesk.Revit.DB.ElementId> GetElementIds() { throw new NotImplementedException(); }
        public void SetElementIds(ICollection<Autodesk.Revit.DB.ElementId> ids) { throw new NotImplementedException(); }
        public Autodesk.Revit.DB.Reference PickObject(ObjectType t, string prompt) { throw new NotImplementedException(); }
        public Autodesk.Revit.DB.Reference PickObject(ObjectType t, ISelectionFilter f, string prompt) { throw new NotImplementedException(); }
    }
}
