/*
 * Wraps a ViewFamiliesRevitObjects instance as a variant whose parent is that object and whose
 * name is copied from it at construction.
 */
using VelbeRex.Revit.Addin;
using SharedTorveLor;

namespace SharedTorveLor.RevitVariants
{
    public class ViewFamiliesRevitVariant : BaseRevitVariant
    {
        private ViewFamiliesRevitObjects mRevitObject;

        public ViewFamiliesRevitVariant(ViewFamiliesRevitObjects inObject)
        {
            mRevitObject = inObject;

            Parent = inObject;
            Name = inObject.Name;
        }
    }
}
