/*
 * Supplies identifiers for the device and the app. Device ID, OS and app version come straight
 * from Unity. Each identifier and its time is created lazily on the first call and cached in a
 * static field. The trace ID and its creation time are also kept in PlayerPrefs, so they survive
 * restarts. The run-start ID and its time live only in memory, so each new process gets new
 * values.
 */
using System;
using System.Globalization;

using UnityEngine;

namespace CalvoRix
{
    public class GHClient
    {
        /// <summary>
        /// An empty string means the value has not been loaded or created yet in this process.
        /// </summary>
        private static string device_value_app_trace_id = "";
        private static string device_value_app_run_start_id = "";
        private static string device_value_app_trace_id_set_time = "";
        private static string device_value_app_run_start_id_set_time = "";

        public static string IDFA = "00000000-0000-0000-0000-000000000000";

        public static string DeviceId()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public static string SystemVersion()
        {
            return SystemInfo.operatingSystem;
        }

        public static string AppVersion()
        {
            return Application.version;

        }
        public static string app_trace_id()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_app_trace_id))
            {
                // PlayerPrefs.GetString returns "" for a missing key, so a first run takes the
                // else branch and creates a new GUID.
                string localTraceKey = PlayerPrefs.GetString("calvorix_app_trace_id");
                if (localTraceKey != null && localTraceKey.Length > 0)
                {
                    device_value_app_trace_id = localTraceKey;
                }
                else
                {
                    string uid = Guid.NewGuid().ToString();
                    PlayerPrefs.SetString("calvorix_app_trace_id", uid);
                    device_value_app_trace_id = uid;
                    // A creation time is recorded only when a new ID is made; an ID loaded from
                    // PlayerPrefs keeps the time stored with it.
                    app_trace_id_set_time();
                }
            }

            return device_value_app_trace_id;
        }

        public static string app_trace_id_set_time()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_app_trace_id_set_time))
            {
                // Uses its own key, separate from the ID's key, so the time can be found or
                // created independently of the ID.
                string localTime = PlayerPrefs.GetString("calvorix_app_trace_id_set_time_1");
                if (localTime != null && localTime.Length > 0)
                {
                    device_value_app_trace_id_set_time = localTime;
                }
                else {
                    // The "o" round-trip format on local time gives the pattern
                    // yyyy-MM-ddTHH:mm:ss.fffffffzzz, including the UTC offset.
                    string time = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
                    PlayerPrefs.SetString("calvorix_app_trace_id_set_time_1", time);
                    device_value_app_trace_id_set_time = time;
                }
            }
            return device_value_app_trace_id_set_time;
        }


        public static string app_run_start_id()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_app_run_start_id))
            {
                // Not persisted: a new GUID is made once per process and reused by every later
                // call in that run.
                device_value_app_run_start_id = Guid.NewGuid().ToString();
                app_run_start_id_set_time();
            }

            return device_value_app_run_start_id;
        }

        public static string app_run_start_id_set_time()
        {
            if (FenreNixUtils.IsStrEmpty(device_value_app_run_start_id_set_time)){
                // Set once per process when first needed, which is usually at the moment
                // app_run_start_id first creates its GUID.
                device_value_app_run_start_id_set_time = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
            }

            return device_value_app_run_start_id_set_time;
        }

    }
}
