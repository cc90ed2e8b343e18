/*
 * Wraps a FillPatternRevitObject as a variant whose parent is that object and whose name is copied
 * from it at construction.
 */
using VelbeRex.Revit.Addin;
using Newtonsoft.Json.Linq;

namespace SharedTorveLor.RevitVariants
{
    public class FillPatternRevitVariant : BaseRevitVariant
    {
        private FillPatternRevitObject mRevitObject;

        public FillPatternRevitVariant(FillPatternRevitObject inObject)
        {
            mRevitObject = inObject;

            Parent = inObject;
            Name = inObject.Name;
        }
    }
}
