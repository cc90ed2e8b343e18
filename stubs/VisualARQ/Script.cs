// Stand-in for VisualARQ.Script, the scripting API of the VisualARQ plug-in for Rhino. Plain
// declarations holding only the members 003 calls: VisualARQ is not installed here (Rhino's
// PlugInExists answers false for it), so none of them is reached.
using System;

namespace VisualARQ
{
    /// <summary>
    /// Every method here only throws NotImplementedException, while the plug-in's own Script class
    /// answers for the object or parameter given. Any call that gets past the check for the plug-in
    /// therefore fails at once instead of returning a value.
    /// </summary>
    public static class Script
    {
        public enum ParameterType
        {
            Unknown,
            Text,
            Integer,
            Number,
            Length,
            Area,
            Volume,
            Angle,
            Scale,
            Ratio,
            Percentage,
            Boolean,
            Currency,
            Point
        }

        public static Version GetVersion() { throw new NotImplementedException(); }

        public static bool IsProduct(Guid id) { throw new NotImplementedException(); }
        public static Guid GetProductStyle(Guid productId) { throw new NotImplementedException(); }
        public static string GetStyleName(Guid styleId) { throw new NotImplementedException(); }

        public static bool IsStair(Guid id) { throw new NotImplementedException(); }
        public static bool IsRailing(Guid id) { throw new NotImplementedException(); }
        public static bool IsCurtainWall(Guid id) { throw new NotImplementedException(); }
        public static bool IsRoof(Guid id) { throw new NotImplementedException(); }
        public static bool IsWall(Guid id) { throw new NotImplementedException(); }
        public static bool IsDoor(Guid id) { throw new NotImplementedException(); }
        public static bool IsWindow(Guid id) { throw new NotImplementedException(); }
        public static bool IsSlab(Guid id) { throw new NotImplementedException(); }
        public static bool IsFurniture(Guid id) { throw new NotImplementedException(); }
        public static bool IsGenericElement(Guid id) { throw new NotImplementedException(); }
        public static bool IsColumn(Guid id) { throw new NotImplementedException(); }
        public static bool IsBeam(Guid id) { throw new NotImplementedException(); }
        public static bool IsOpening(Guid id) { throw new NotImplementedException(); }

        public static Guid[] GetAllObjectParameterIds(Guid objectId, bool includeInherited) { throw new NotImplementedException(); }
        public static ParameterType GetParameterType(Guid parameterId) { throw new NotImplementedException(); }
        public static object GetParameterValue(Guid parameterId, Guid objectId) { throw new NotImplementedException(); }
        public static string GetParameterCategory(Guid parameterId) { throw new NotImplementedException(); }
        public static string GetParameterName(Guid parameterId) { throw new NotImplementedException(); }
        public static bool SetParameterValue(Guid parameterId, Guid objectId, object value) { throw new NotImplementedException(); }
        public static Guid AddObjectParameter(Guid objectId, string name, ParameterType type, string category, string shortId) { throw new NotImplementedException(); }

        public static double GetWallHeight(Guid wallId) { throw new NotImplementedException(); }
        public static double GetWallThickness(Guid wallId) { throw new NotImplementedException(); }
    }
}
