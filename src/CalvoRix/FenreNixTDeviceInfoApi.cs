/*
 * Declares a static device-info getter whose shown body returns null.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace CalvoRix
{
    public abstract class FenreNixTDeviceInfoApi
    {
        public static string GetDeviceInfo()
        {
            return null;
        }
    }
}
