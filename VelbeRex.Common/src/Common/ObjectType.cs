/*
 * Enumerates object categories with explicit values 0 to 3, so their numbers stay fixed.
 */
namespace VelbeRex.Common
{
    public enum ObjectType
    {
        UserContent = 0,
        GenericOfficial = 1,
        Official = 2,
        Generic = 3
    }
}
