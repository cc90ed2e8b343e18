// Stand-in for Rhino.Display and Rhino.Geometry of RhinoCommon.dll: views and view capture (plain
// declarations; documents here have no views), points, bounding boxes and point geometry.
using System;
using System.Globalization;

namespace Rhino.Display
{
    public class RhinoView
    {
        internal RhinoView() { }
        public RhinoViewport ActiveViewport { get { throw new NotImplementedException(); } }
    }

    public class RhinoViewport
    {
        internal RhinoViewport() { }
        public Rhino.Geometry.Point3d CameraLocation { get { throw new NotImplementedException(); } }
        public Rhino.Geometry.Point3d CameraTarget { get { throw new NotImplementedException(); } }
        /// <summary>
        /// This throws here; in Rhino it zooms the viewport to the selected objects and answers
        /// whether it did.
        /// </summary>
        public bool ZoomExtentsSelected() { throw new NotImplementedException(); }
        public void SetCameraLocation(Rhino.Geometry.Point3d cameraLocation, bool updateTargetLocation) { throw new NotImplementedException(); }
        public void SetCameraTarget(Rhino.Geometry.Point3d targetLocation, bool updateCameraLocation) { throw new NotImplementedException(); }
    }

    public class ViewCapture
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public bool ScaleScreenItems { get; set; }
        public bool DrawAxes { get; set; }
        public bool DrawGrid { get; set; }
        public bool DrawGridAxes { get; set; }
        public bool TransparentBackground { get; set; }
        /// <summary>
        /// This throws here; in Rhino it renders the given view into a bitmap of the set width and
        /// height.
        /// </summary>
        public System.Drawing.Bitmap CaptureToBitmap(RhinoView sourceView) { throw new NotImplementedException(); }
    }
}

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>"x,y,z" in the invariant culture, as Rhino's command line reads a point.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
        }
    }

    public struct BoundingBox
    {
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }
        public double Volume { get { return (Max.X - Min.X) * (Max.Y - Min.Y) * (Max.Z - Min.Z); } }
    }

    public abstract class GeometryBase
    {
        public abstract BoundingBox GetBoundingBox(bool accurate);
    }

    public class Point : GeometryBase
    {
        public Point(Point3d location) { Location = location; }
        public Point3d Location { get; set; }
        public override BoundingBox GetBoundingBox(bool accurate) { return new BoundingBox(Location, Location); }
    }
}
