/*
 * Routes resource-id lookups through reflection to a static Localize method on a Type supplied
 * once via InternalInit, and returns an empty string until that Type is set.
 */
using System;
using System.Linq;

namespace VelbeRex
{
    public class BACLocalization
    {
        // Initialise the localization with data coming from WPF addon
        // For internal use only
        public static void InternalInit(object inData)
        { 
            mWrapper = inData as System.Type;
        }

        static System.Type mWrapper;

        public static string Localize(string inResourceId)
        {
            if (mWrapper != null)
            {
                // A non-string result from the invoked method comes back as null, not as an empty
                // string.
                return mWrapper.InvokeMember("Localize",
                    System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static,
                    null,
                    mWrapper,
                    new object[] { inResourceId }) as string;
            }
            return "";
        }
    }
}
