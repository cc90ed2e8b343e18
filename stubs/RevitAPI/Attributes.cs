// Stand-in for Autodesk.Revit.Attributes in Autodesk's RevitAPI.dll: the Revit external-command attributes.
// Plain declarations of the members the Revit add-in uses; they compile but do nothing (the add-in can't run outside Revit).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.Attributes
{
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode m) { }
    }

    public enum TransactionMode
    {
        Manual,
    }
}
