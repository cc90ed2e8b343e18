/*
 * Update modes Full, Add and Modify; Full is the default 0.
 */
namespace VelbeRex.Common
{
    public enum UpdateType
    { 
        Full,
        Add,
        Modify
    };
}
