// Stand-in for Autodesk.Revit.DB.Visual in Autodesk's RevitAPI.dll: the Revit rendering-appearance assets.
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Visual
{
    public class AppearanceAssetEditScope : IDisposable
    {
        public AppearanceAssetEditScope(Autodesk.Revit.DB.Document d) { }
        public Asset Start(Autodesk.Revit.DB.ElementId id) { throw new NotImplementedException(); }
        public void Commit(bool b) { throw new NotImplementedException(); }
        public void Dispose() { }
    }

    public class Asset : AssetProperties
    {
    }

    public class AssetProperties : AssetProperty
    {
        public int Size { get; }
        public AssetProperty this[int i] { get { throw new NotImplementedException(); } }
        public AssetProperty FindByName(string n) { throw new NotImplementedException(); }
    }

    public class AssetProperty
    {
        public string Name { get; }
        public AssetProperty GetConnectedProperty(int i) { throw new NotImplementedException(); }
        public int NumberOfConnectedProperties { get; }
    }

    public class AssetPropertyString : AssetProperty
    {
        public string Value { get; set; }
        public bool IsValidValue(string v) { throw new NotImplementedException(); }
    }
}
