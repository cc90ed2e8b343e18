/*
 * Result entry for one photo file; adds nothing to the base.
 */
namespace newSDK
{
    public class BimObjectPhotoBUFResult : BaseBimObjectBUFResult
    {
    }
}
