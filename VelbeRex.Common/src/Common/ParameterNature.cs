/*
 * Tells type-level parameters from instance-level ones; Type is the default value 0.
 */
namespace VelbeRex.Common
{
    public enum ParameterNature
    {
        Type,
        Instance
    }
}
