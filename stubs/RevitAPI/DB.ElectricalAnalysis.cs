// Stand-in for Autodesk.Revit.DB.ElectricalAnalysis in Autodesk's RevitAPI.dll: the Revit electrical analysis API.
// The add-in imports this namespace and uses nothing of it: one empty class keeps the namespace.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ElectricalAnalysis
{
    public class NamespaceMarker
    {
    }
}
