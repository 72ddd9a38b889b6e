/*
 * Lazily created singleton MonoBehaviour that sends log payloads. Instance builds a persistent
 * GameObject on first use, and DoUpload starts a coroutine that POSTs the JSON string to the log
 * URL and then logs the status together with either the error or the response body. GLogKey holds
 * the JSON field names used for logged events.
 */
using System.Collections;
using System.Collections.Generic;
using CalvoRix;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace ObveTix
{
    public class UploadManager : MonoBehaviour
    {
        private static UploadManager mInstance;

        public static UploadManager Instance
        {
            get
            {
                // Unity's overloaded == treats a destroyed component as null, so a fresh object is
                // created if the previous one was destroyed.
                if (mInstance == null)
                {

                    var goLoader = new GameObject("UploadManager");
                    // Keeps the object, and the coroutines running on it, alive across scene
                    // loads.
                    GameObject.DontDestroyOnLoad(goLoader);
                    mInstance = goLoader.AddComponent<UploadManager>();
                }

                return mInstance;
            }
        }

        public void DoUpload(string posStr)
        {
            // Each call starts its own coroutine with no queue or retry, so uploads can overlap
            // and a failed one is only logged.
            StartCoroutine(UploadJStr(FenreNixLog.ObveTix_UPLOAD_URL, posStr));
            GHDebug.Log("GHUploadManager postData: " + posStr);
        }
        
        private IEnumerator UploadJStr(string urlStr, string postStr)
        {
            UnityWebRequest uwr = new UnityWebRequest(urlStr, "POST");
            var postBytes = System.Text.Encoding.UTF8.GetBytes(postStr);
            uwr.uploadHandler = new UploadHandlerRaw(postBytes);
            uwr.downloadHandler = new DownloadHandlerBuffer();
            // Declares the body as JSON, matching the array string that FenreNixLog builds.
            uwr.SetRequestHeader("Content-Type", "application/json");

            yield return uwr.SendWebRequest();
            // The upload buffer is released once the send completes; the download handler stays
            // alive so its text can still be read below, and the request is disposed last.
            uwr.uploadHandler.Dispose();
            GHDebug.Log("Log Status Code: " + uwr.responseCode);

            // Transport failures and HTTP statuses of 400 and above both go to the error log; the
            // response text is read only on success.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.LogError(uwr.error);
            }
            else
            {
                GHDebug.Log(urlStr + ", UploadManager postStr: " + postStr + ", response: " + uwr.downloadHandler.text);
            }
            // Releases the request's native resources once its result has been logged.
            uwr.Dispose();
        }
    }

    public class GLogKey
    {
        public static readonly string event_name = "event_name";
        public static readonly string game_id = "game_id";
        public static readonly string platform = "platform";
        public static readonly string product_id = "product_id";
        public static readonly string sdk_version = "sdk_version";
        /// <summary>
        /// Its key is "method"; in every other field of this class the key matches the field name.
        /// </summary>
        public static readonly string method_name = "method";
        public static readonly string flow_id = "flow_id";
        public static readonly string request_id = "request_id";
        public static readonly string api_point = "api_point";
        public static readonly string api_url = "api_url";
        public static readonly string api_params = "api_params";
        public static readonly string api_return = "api_return";
        public static readonly string api_return_msg = "api_return_msg";
        public static readonly string api_return_code = "api_return_code";
        public static readonly string api_consuming = "api_consuming";

        /// <summary>
        /// GetCommonParam fills these four keys from GHClient on every event.
        /// </summary>
        public static readonly string app_trace_id = "app_trace_id";
        public static readonly string app_trace_id_set_time = "app_trace_id_set_time";
        public static readonly string app_run_start_id = "app_run_start_id";
        public static readonly string app_run_start_id_set_time = "app_run_start_id_set_time";
    }
}
