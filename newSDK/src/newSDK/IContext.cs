/*
 * Source of the API address, key, bearer token and environment id used for uploads.
 */
namespace newSDK
{
    public interface IContext
    {
        string GetApiKey();
        string GetToken();
        string GetBaseApiUrl();
        int GetDrasanixId();
    }
}
