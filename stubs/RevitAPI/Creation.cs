// Stand-in for Autodesk.Revit.Creation in Autodesk's RevitAPI.dll: the Revit creation factories.
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public Autodesk.Revit.DB.CategorySet NewCategorySet() { throw new NotImplementedException(); }
        public Autodesk.Revit.DB.InstanceBinding NewInstanceBinding(Autodesk.Revit.DB.CategorySet c) { throw new NotImplementedException(); }
        public Autodesk.Revit.DB.TypeBinding NewTypeBinding(Autodesk.Revit.DB.CategorySet c) { throw new NotImplementedException(); }
    }

    public class Document : IDisposable
    {
        public Autodesk.Revit.DB.FamilyInstance NewFamilyInstance(Autodesk.Revit.DB.XYZ p, Autodesk.Revit.DB.FamilySymbol s, Autodesk.Revit.DB.Structure.StructuralType t) { throw new NotImplementedException(); }
        public void Dispose() { }
    }
}
