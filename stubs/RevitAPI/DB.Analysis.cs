// Stand-in for Autodesk.Revit.DB.Analysis in Autodesk's RevitAPI.dll: the Revit analysis API.
// The add-in imports this namespace and uses nothing of it: one empty class keeps the namespace.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Analysis
{
    public class SpatialFieldManager
    {
    }
}
