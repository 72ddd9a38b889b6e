/*
 * Sends the SDK's HTTP requests from a single hidden GameObject that is created on first use and
 * kept across scene loads, running each request as a coroutine. Post and PostSecurity send form
 * bodies, and Get builds a query string. All three pass their parameters through MakeParams, which
 * adds appId and flowId from GHNetworkingConfig unless the caller's dictionary already holds those
 * keys; Post can also turn this off with addCommonParam. Send then attaches the headers, waits for
 * the reply and stores any token response header in GHShakeHand, so that later PostSecurity calls
 * and secured Get calls send it. The callback gets a GHError built from the transport failure,
 * from the envelope's code and msg, or from the parse exception, along with data only when code is
 * 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace CalvoRix.Networking
{
    /// <summary>
    /// Sends the SDK's requests on one persistent GameObject. POST bodies are form-urlencoded and
    /// replies are the GHBaseResponse envelope; the callback always gets a non-null GHError.
    /// </summary>
    public class GHNetworkManager : MonoBehaviour
    {
        private static GHNetworkManager mInstance;

        public static GHNetworkManager Instance
        {
            get
            {
                // Unity's overloaded == makes a destroyed manager compare equal to null, so a new
                // GameObject is created in its place.
                if (mInstance == null)
                {
                    var goLoader = new GameObject("GHNetworkManager");
                    GameObject.DontDestroyOnLoad(goLoader);
                    mInstance = goLoader.AddComponent<GHNetworkManager>();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// addCommonParam false sends the parameters as they are, without appId and flowId.
        /// </summary>
        public void Post<T>(string url, Dictionary<string, string> param, Action<GHError, T> actionResult,
            Dictionary<string, string> headers = null, bool addCommonParam = true)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (var kv in MakeParams(param, addCommonParam))
            {
                // A null value is sent as an empty field rather than dropped.
                form[kv.Key] = kv.Value ?? "";
            }
            StartCoroutine(Send(UnityWebRequest.Post(url, form), headers, actionResult, true));
        }

        /// <summary>
        /// Post with the session token of the signed-in user.
        /// </summary>
        public void PostSecurity<T>(string url, Dictionary<string, string> param, Action<GHError, T> actionResult)
        {
            // TokenHeader is empty until a reply has carried a token, so before any sign-in this
            // is a plain Post.
            Post(url, param, actionResult, TokenHeader());
        }

        /// <summary>
        /// The values go into the query as given (callers escape them); the whole body is handed to T.
        /// </summary>
        public void Get<T>(bool security, string url, Dictionary<string, string> param, Action<GHError, T> actionResult)
        {
            List<string> query = new List<string>();
            foreach (var kv in MakeParams(param, true))
            {
                query.Add(kv.Key + "=" + kv.Value);
            }
            UnityWebRequest uwr = UnityWebRequest.Get(url + (url.Contains("?") ? "&" : "?") + string.Join("&", query));
            // envelope false makes Send deserialize the whole body as T, not only its data field.
            StartCoroutine(Send(uwr, security ? TokenHeader() : null, actionResult, false));
        }

        private Dictionary<string, string> MakeParams(Dictionary<string, string> param, bool addCommonParam)
        {
            // The copy keeps the added keys out of the caller's dictionary, and a null param is
            // treated as empty.
            Dictionary<string, string> all = param == null ? new Dictionary<string, string>() : new Dictionary<string, string>(param);
            // A flow's own flowId, as the e-mail calls send, wins over the common one.
            if (addCommonParam)
            {
                all.TryAdd("appId", GHNetworkingConfig.APP_ID);
                all.TryAdd("flowId", GHNetworkingConfig.FLOW_ID);
            }
            return all;
        }

        private Dictionary<string, string> TokenHeader()
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(GHShakeHand.Instance.Token))
            {
                headers.Add("token", GHShakeHand.Instance.Token);
            }
            return headers;
        }

        private IEnumerator Send<T>(UnityWebRequest uwr, Dictionary<string, string> headers, Action<GHError, T> actionResult, bool envelope)
        {
            if (headers != null)
            {
                foreach (var kv in headers)
                {
                    uwr.SetRequestHeader(kv.Key, kv.Value);
                }
            }
            GHDebug.Log("request: " + uwr.url);
            yield return uwr.SendWebRequest();

            GHError error;
            T data = default;
            // HTTP error statuses such as 404 or 500 also take this branch, so their body is never
            // parsed and the callback gets CODE_NET_ERROR with isNetworkError set.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                error = new GHError(FenreNixTError.CODE_NET_ERROR, uwr.error);
                error.isNetworkError = true;
            }
            else
            {
                string text = uwr.downloadHandler.text;
                GHDebug.Log("response: " + uwr.url + " " + text);
                // Every sign-in reply carries the new session token.
                string token = uwr.GetResponseHeader("token");
                if (!string.IsNullOrEmpty(token))
                {
                    GHShakeHand.Instance.Token = token;
                }
                try
                {
                    var response = JsonConvert.DeserializeObject<GHBaseResponse<JToken>>(text);
                    // A non-zero code leaves data at default, so callers must check the error
                    // before using data.
                    error = new GHError(response.code, response.msg);
                    if (response.code == 0)
                    {
                        // A null data field gives default(T), which is null for class types.
                        data = envelope ? (response.data == null ? default : response.data.ToObject<T>()) : JsonConvert.DeserializeObject<T>(text);
                    }
                }
                catch (Exception e)
                {
                    // This also catches an empty or "null" body, where response is null and
                    // reading response.code throws. data then stays default.
                    error = new GHError(FenreNixTError.CODE_PARSING_ERROR, e.Message);
                }
            }
            // The request is disposed before the callback runs, so the callback can't read it; the
            // error and data have already been taken from it.
            uwr.Dispose();
            actionResult?.Invoke(error, data);
        }
    }
}
