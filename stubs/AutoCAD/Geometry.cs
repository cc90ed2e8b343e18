// Stand-in for Autodesk.AutoCAD.Geometry and Autodesk.AutoCAD.Colors (acdbmgd.dll): points, the
// transform a block reference passes on, and layer colours.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d : IEquatable<Point3d>
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Point3d Origin { get { return new Point3d(0, 0, 0); } }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public bool Equals(Point3d other) { return X == other.X && Y == other.Y && Z == other.Z; }
        public override bool Equals(object obj) { return obj is Point3d other && Equals(other); }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
        public override string ToString() { return "(" + X + "," + Y + "," + Z + ")"; }
        public static bool operator ==(Point3d left, Point3d right) { return left.Equals(right); }
        public static bool operator !=(Point3d left, Point3d right) { return !left.Equals(right); }
    }

    /// <summary>
    /// Empty here; AutoCAD's Matrix3d holds a 3D transform.
    /// </summary>
    public struct Matrix3d { }
}

namespace Autodesk.AutoCAD.Colors
{
    public class Color
    {
        /// <summary>
        /// Throws here, unlike AutoCAD, which converts the System.Drawing colour.
        /// </summary>
        public static Color FromColor(System.Drawing.Color value) { throw new NotImplementedException(); }
    }
}
