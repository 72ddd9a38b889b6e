/*
 * Wraps Unity console logging: each call checks GHConfig.GH_DEBUG_ON at call time and, when it is
 * set, writes the message with a "GHSDK: " prefix.
 */
using UnityEngine;

namespace CalvoRix
{
    class GHDebug
    {
        public static void Log(string logStr)
        {
            if (GHConfig.GH_DEBUG_ON)
            {
                Debug.Log("GHSDK: "+logStr);
            }
        }
        public static void LogError(string logStr)
        {
            if (GHConfig.GH_DEBUG_ON)
            {
                Debug.LogError("GHSDK: "+logStr);
            }
        }
        
        
    }
}
