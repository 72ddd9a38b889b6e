/*
 * Shared base for provider web logins. A subclass's AddCallback stores the listener and fills
 * CurrentUrl, ThirdLogin takes the page result and asks the server, and HandleResult hands code,
 * message and login info back to the stored listener. ManagerActionType chooses between Login and
 * Bind for every provider.
 */
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using Newtonsoft.Json;

namespace CalvoRix
{
    /// <summary>
    /// Each provider control reads only its own fields; the unused ones keep their empty-string
    /// defaults.
    /// </summary>
    [System.Serializable]
    public class FenreNixWebLoginInfo
    {
        // google
        public string googleToken = "";

        // fb
        public string fbToken = "";

        // apple
        public string appleUserId = "";
        public string appleToken = "";
        public string appleCode = "";

        // line
        public string lineToken = "";

        // twitter
        public string accessToken = "";
        public string accessTokenSecret = "";
        public string userId = "";
    }

    /// <summary>
    /// What a provider page hands to window.AuthCallback: code 0 with the tokens in data.
    /// </summary>
    [System.Serializable]
    public class FenreNixWebLoginResult
    {
        public int code;
        public string msg;
        public FenreNixWebLoginInfo data;
    }

    public enum FenreNixWebManagerActionType
    {
        Login,
        Bind,
    }

    public interface FenreNixWebLoginCallback
    {
        void OnLoginResult(int code, string message, GHLoginSuccessInfo successInfo);
    }

    public class FenreNixBaseWebLoginControl : MonoBehaviour
    {
        public FenreNixLoginType LoginType;
        public FenreNixWebManagerActionType ManagerActionType = FenreNixWebManagerActionType.Login;
        public FenreNixWebLoginCallback Callback;

        /// <summary>
        /// Adds the callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public virtual void AddCallback(FenreNixWebLoginCallback callback){
            this.Callback = callback;
        }

        public string CurrentUrl = "";

        /// <summary>
        /// Callback is called without a check, so AddCallback must have run before any login result
        /// comes back.
        /// </summary>
        public void HandleResult(int code, string message, GHLoginSuccessInfo info){
            this.Callback.OnLoginResult(code, message, info);
        }

        /// <summary>
        /// Does nothing here, so a base control given a result sends no request and never calls
        /// back.
        /// </summary>
        public virtual void ThirdLogin(FenreNixWebLoginResult loginResult)
        {

        }
    }
}
