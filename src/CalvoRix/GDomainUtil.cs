/*
 * Returns the service domain from PlayerPrefs, or a built-in fallback, and keeps it in a static
 * field once it is non-empty.
 */
using UnityEngine;

namespace CalvoRix
{
    public class GDomainUtil{
        
        private static string mGDomain = "";
        public static string GetGDomain()
        {
            if (mGDomain != "" )
            {
                return mGDomain;
            }
         
            mGDomain = PlayerPrefs.GetString(GHConfig.KEY_G_INTERNATIONAL_DOMAIN, "https://abroad-sin.example");

            return mGDomain;
        }
        
    }
}
