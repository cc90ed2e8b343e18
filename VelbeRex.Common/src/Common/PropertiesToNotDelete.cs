/*
 * Names seven delete operations, numbered from 0 (DeleteSubset) to 6
 * (DeleteClassificationNodeProperty) by declaration order.
 */
namespace VelbeRex.Common
{
    public enum PropertiesToNotDelete
    {
        DeleteSubset,
        DeleteSetPropertySubset,
        DeleteBimObjectSubset,
        DeleteClassificationNode,
        DeleteClassificationNodeSubset,
        DeleteClassificationNodePropertySubset,
        DeleteClassificationNodeProperty
    }
}
