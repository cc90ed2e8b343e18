// Stand-in for the custom-export types of Autodesk.Revit.DB in Autodesk's RevitAPI.dll (CustomExporter walks a
// view and calls an IExportContext with render nodes and triangulated meshes). Plain declarations of the members
// the Revit add-in's OBJ export uses; the node and mesh classes are only ever made by Revit. UV and Color hold
// their values, as XYZ does.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class GroupNode : RenderNode
    {
        public Transform GetTransform() { throw new NotImplementedException(); }
    }

    public class PolymeshFacet
    {
        public int V1 { get; }
        public int V2 { get; }
        public int V3 { get; }
    }

    public enum DistributionOfNormals
    {
        AtEachPoint,
        OnePerFace,
        OnEachFacet,
    }

    public class UV
    {
        public UV(double u, double v) { U = u; V = v; }

        public double U { get; }
        public double V { get; }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }

        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public bool IsValid { get; }
    }
}
