/*
 * Supplies the server address, token and environment id from string values under
 * HKEY_CURRENT_USER. The token is chosen by which known server address is configured.
 */
using System;
using Microsoft.Win32;

namespace newSDK
{
    public class Context : IContext
    {
        private const string _PREPROD_URL = "https://preprod.catalogue.example";
        private const string _PROD_URL = "https://www.catalogue.example";
        private const string _TEST_URL = "https://test.catalogue.example";
        private const string _DEV_URL = "https://dev.catalogue.example";
        private const string _RCPROD_URL = "https://www-rc.catalogue.example";

        private string GetBaseUrl()
        {
            return GetStringValueFromRegistry("Software\\Velberex\\BACEngine\\v4\\other\\", "server");
        }

        public string GetBaseApiUrl()
        {
            return GetBaseUrl() + "/api/";
        }

        public string GetApiKey()
        {
            return "YOUR_API_KEY";
        }

        public string GetToken()
        {
            string env;
            // Uses an exact string match, so a trailing slash or any unlisted address, including
            // the production one, falls to prod. For example, the test address reads the value
            // token under the token\test\ subkey.
            switch (GetBaseUrl())
            {
                case _PREPROD_URL:
                    env = "preprod";
                    break;
                case _TEST_URL:
                    env = "test";
                    break;
                case _RCPROD_URL:
                    env = "rcprod";
                    break;
                case _DEV_URL:
                    env = "dev";
                    break;
                default:
                    env = "prod";
                    break;
            }
            return GetStringValueFromRegistry("Software\\Velberex\\BACEngine\\v4\\token\\" + env + "\\", "token");
        }

        public int GetDrasanixId()
        {
            int res = 1;
            // TryParse sets res to 0 when it fails, so the default of 1 has to be restored for a
            // missing or non-numeric value.
            if (!int.TryParse(GetStringValueFromRegistry("Software\\Velberex\\BACEngine\\v4\\other\\", "environnementID"), out res))
                res = 1;
            return res;
        }

        /// <summary>
        /// Returns an empty string when the key is missing or opening it throws, and null when the
        /// value is absent or not a string.
        /// </summary>
        private string GetStringValueFromRegistry(string path, string value)
        {
            string res = "";

            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path, false))
                {
                    if(key != null)
                    {
                        res = key.GetValue(value) as string;
                    }
                }
            }
            catch (Exception)
            {
            }
            return res;
        }
    }
}
