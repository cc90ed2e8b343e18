// Stand-in for the Revit database value types (ElementId, ForgeTypeId, XYZ in Autodesk.Revit.DB of Autodesk's
// RevitAPI.dll). These compare by value as in Revit, since the add-in keys dictionaries on them and compares
// them with ==.
using System;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(int id) { IntegerValue = id; }

        public int IntegerValue { get; }

        public static ElementId InvalidElementId { get; } = new ElementId(-1);

        public bool Equals(ElementId other) { return !(other is null) && other.IntegerValue == IntegerValue; }
        public override bool Equals(object obj) { return Equals(obj as ElementId); }
        public override int GetHashCode() { return IntegerValue; }
        public override string ToString() { return IntegerValue.ToString(); }

        public static bool operator ==(ElementId a, ElementId b) { return a is null ? b is null : a.Equals(b); }
        public static bool operator !=(ElementId a, ElementId b) { return !(a == b); }
    }

    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId(string id) { TypeId = id; }

        public string TypeId { get; }
        public bool IsValidObject { get { return true; } }

        public bool Equals(ForgeTypeId other) { return !(other is null) && other.TypeId == TypeId; }
        public override bool Equals(object obj) { return Equals(obj as ForgeTypeId); }
        public override int GetHashCode() { return TypeId == null ? 0 : TypeId.GetHashCode(); }

        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) { return a is null ? b is null : a.Equals(b); }
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) { return !(a == b); }
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero { get; } = new XYZ(0, 0, 0);

        public static XYZ operator +(XYZ a, XYZ b) { return new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static XYZ operator /(XYZ a, double b) { return new XYZ(a.X / b, a.Y / b, a.Z / b); }
    }
}
