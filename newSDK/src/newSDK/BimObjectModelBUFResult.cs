/*
 * Result entry for one model file; adds nothing to the base.
 */
namespace newSDK
{
    public class BimObjectModelBUFResult : BaseBimObjectBUFResult
    {
    }
}
