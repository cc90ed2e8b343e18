/*
 * Result entry for one document file; adds nothing to the base.
 */
namespace newSDK
{
    public class BimObjectDocumentBUFResult : BaseBimObjectBUFResult
    {
    }
}
