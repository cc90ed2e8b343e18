// Stand-in for Autodesk.Revit.DB.Electrical in Autodesk's RevitAPI.dll: the Revit electrical API.
// The add-in imports this namespace and uses nothing of it: one empty class keeps the namespace.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Electrical
{
    public class Wire
    {
    }
}
