// Stand-in for Autodesk.Revit.Exceptions in Autodesk's RevitAPI.dll: the Revit API exceptions.
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.Exceptions
{
    public class CorruptModelException : ApplicationException
    {
    }

    public class InvalidOperationException : ApplicationException
    {
    }

    public class OperationCanceledException : ApplicationException
    {
    }

    public class ApplicationException : System.ApplicationException
    {
    }
}
