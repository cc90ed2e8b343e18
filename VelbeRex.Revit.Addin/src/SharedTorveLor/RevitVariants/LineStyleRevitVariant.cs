/*
 * Wraps a LineStyleRevitObject as a variant whose parent is that object and whose name is copied
 * from it at construction.
 */
using VelbeRex.Revit.Addin;
using SharedTorveLor;

namespace SharedTorveLor.RevitVariants
{
    public class LineStyleRevitVariant : BaseRevitVariant
    {
        private LineStyleRevitObject mRevitObject;

        public LineStyleRevitVariant(LineStyleRevitObject inObject)
        {
            mRevitObject = inObject;

            Parent = inObject;
            Name = inObject.Name;
        }
    }
}
