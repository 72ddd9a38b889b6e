/*
 * Runs a third-party login inside an embedded browser. Start finds the scene's browser and
 * attaches the login control that matches LoginType. It gives the control the action type and this
 * object as its callback, then loads the control's URL. Each page load exposes window.AuthCallback
 * to the page's script, and the JSON passed there either becomes an error result or goes to the
 * control's ThirdLogin. The control reports back through OnLoginResult, which invokes Callback,
 * clears cookies and destroys this GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using CalvoRix.Networking;
using ZenFulcrum.EmbeddedBrowser;

namespace CalvoRix
{
    public class FenreNixWebLoginManager : MonoBehaviour, FenreNixWebLoginCallback
    {
        /// <summary>
        /// Must be set before Start runs, because InitWebUI copies this field and LoginType to the
        /// control only once.
        /// </summary>
        public FenreNixWebManagerActionType ManagerActionType = FenreNixWebManagerActionType.Login;
        public FenreNixLoginType LoginType;
        public GCallback Callback;
        private Browser m_Browser = null;
        private FenreNixBaseWebLoginControl m_LoginControl;

        void Start()
        {
            InitWebUI();
        }

        public void InitWebUI()
        {
            // Needs an active GameObject named "GHBrowserGUI" with a Browser component. If it is
            // absent, Find returns null and this line throws.
            m_Browser = GameObject.Find("GHBrowserGUI").GetComponent<Browser>();
            // Pages that try to open a new window are redirected into this same browser.
            m_Browser.SetNewWindowHandler(Browser.NewWindowAction.Redirect, null);
            m_Browser.onLoad += OnLoad;

            // A LoginType with no branch here leaves m_LoginControl null, so the assignment after
            // the chain throws.
            if (LoginType == FenreNixLoginType.Line)
            {
                // GetComponent returns the first matching component, which is the one just added
                // unless this GameObject already had one.
                gameObject.AddComponent<FenreNixLineLoginControl>();
                m_LoginControl = gameObject.GetComponent<FenreNixLineLoginControl>();
            }
            else if (LoginType == FenreNixLoginType.Twitter)
            {
                gameObject.AddComponent<FenreNixTwitterLoginControl>();
                m_LoginControl = gameObject.GetComponent<FenreNixTwitterLoginControl>();
            }
            else if (LoginType == FenreNixLoginType.Apple)
            {
                gameObject.AddComponent<FenreNixAppleLoginControl>();
                m_LoginControl = gameObject.GetComponent<FenreNixAppleLoginControl>();
            }
            else if (LoginType == FenreNixLoginType.Google)
            {
                gameObject.AddComponent<FenreNixGoogleLoginControl>();
                m_LoginControl = gameObject.GetComponent<FenreNixGoogleLoginControl>();
            }
            else if (LoginType == FenreNixLoginType.Facebook)
            {
                gameObject.AddComponent<FenreNixFBLoginControl>();
                m_LoginControl = gameObject.GetComponent<FenreNixFBLoginControl>();
            }

            m_LoginControl.ManagerActionType = ManagerActionType;
            m_LoginControl.LoginType = LoginType;
            // In the shown controls, AddCallback sets CurrentUrl, so it has to run before the URL
            // is logged and loaded below.
            m_LoginControl.AddCallback(this);

            GHDebug.Log("web login url :" + m_LoginControl.CurrentUrl);

            m_Browser.LoadURL(m_LoginControl.CurrentUrl, false);
        }

        private void OnLoad(JSONNode node)
        {
            GHDebug.Log("FenreNixWebLoginManager OnLoad");
            // Registered again on every load, so each page in the flow can call AuthCallback with
            // the result as its first argument.
            m_Browser.RegisterFunction("window.AuthCallback", (args) =>
            {
                var jsonStr = args[0].AsJSON;
                GHDebug.Log("AuthCallback==>" + jsonStr);

                // JsonUtility fills fields by name. Any nonzero code is treated as failure and
                // reported with a null response, without contacting the server.
                FenreNixWebLoginResult result = JsonUtility.FromJson<FenreNixWebLoginResult>(jsonStr);
                if (result.code != 0)
                {
                    m_LoginControl.HandleResult(result.code,result.msg, null);
                }
                else
                {
                    m_LoginControl.ThirdLogin(result);
                }
            });
        }

        /// <summary>
        /// Unsubscribes so the browser stops calling OnLoad on this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            m_Browser.onLoad -= OnLoad;
        }

        /// <summary>
        /// A null successInfo becomes an empty dictionary, so Callback always receives a non-null
        /// dictionary.
        /// </summary>
        public void OnLoginResult(int code, string message, GHLoginSuccessInfo successInfo)
        {
            if (successInfo == null)
            {
                Callback?.Invoke(code, message, new Dictionary<string, string>());
            }
            else
            {
                Callback?.Invoke(code, message, successInfo.ToDictionary());
            }

            // Runs after both success and failure, so each result ends the web login page.
            CloseCurrentPage();
        }

        public void CloseCurrentPage()
        {
            // Clears all of this browser's cookies, so a later login page starts without cookies
            // from this one.
            m_Browser.CookieManager.ClearAll();
            try
            {
                // Destroying the GameObject also removes the login control that InitWebUI added to
                // it.
                Destroy(gameObject);
            }
            catch
            {
                GHDebug.Log("Destroy exception WebLogin ");
            }
        }
    }
}
