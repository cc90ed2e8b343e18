using System.Collections.Generic;

namespace VelbeRex.Revit.Addin.Tools.Auxiliary
{
    /// <summary>
    /// Sets of BuiltInCategory names (and of object kinds) that decide how system families are
    /// copied and which objects are views.
    /// </summary>
    public static class OSTEnum
    {
        // MEP curves: when the type and an element are copied, the type is dropped and the element
        // brings its own.
        public static readonly List<string> MEPFamilies = new List<string>()
        {
            "OST_PipeCurves", "OST_FlexPipeCurves", "OST_DuctCurves", "OST_FlexDuctCurves", "OST_Conduit", "OST_CableTray"
        };

        // Host families: when the type and an element are copied, the element is dropped and only
        // the type is copied.
        public static readonly List<string> hostFamilies = new List<string>()
        {
            "OST_Walls", "OST_Floors", "OST_Roofs", "OST_Ceilings", "OST_StructuralFoundation", "OST_Stairs", "OST_StairsRailing", "OST_Ramps"
        };

        // Categories of views and of the elements that only show views.
        public static readonly List<string> ViewsElements = new List<string>()
        {
            "OST_Views", "OST_Sheets", "OST_Schedules", "OST_Viewports", "OST_Viewers", "OST_Cameras", "OST_Sections", "OST_Elev", "OST_Callouts"
        };

        // Object kinds (GetUboKind) of ViewFamiliesRevitObjects.
        public static readonly List<string> UBO_ViewsElements = new List<string>()
        {
            "Schedule", "DraftingView", "Sheet", "ViewFamily"
        };
    }

    /// <summary>
    /// The kinds of objects that have no Revit category; Utils.GetNullCategoryName(int) names them.
    /// </summary>
    public enum BNull
    {
        FILL_PATTERN_MODEL,
        FILL_PATTERN_DRAFTING,
        LINESTYLE
    }
}
