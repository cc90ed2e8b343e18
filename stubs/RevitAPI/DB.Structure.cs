// Stand-in for Autodesk.Revit.DB.Structure in Autodesk's RevitAPI.dll: the Revit structural API.
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural,
    }
}
