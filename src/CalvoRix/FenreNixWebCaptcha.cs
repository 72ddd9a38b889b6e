/*
 * Runs an image captcha page in the embedded browser and reports its outcome once. Start builds
 * the URL from the captcha base URL plus CaptchaParString, which the opener sets beforehand. After
 * a page loads, window.AuthCallback is registered so the page can post a JSON result. Success
 * passes ret and the outInfo JSON to Callback, while other codes pass code and message with a null
 * outInfo. The object destroys itself after reporting.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

namespace CalvoRix
{
    [Serializable]
    public class FenreNixWebCaptchaInfo
    {
        /// <summary>
        /// 返回码
        /// 返回ret=0验证成功
        /// 返回ret=2用户主动关闭验证码
        /// 其他则认为验证失败
        /// </summary>
        public int ret;

        /// <summary>
        /// 验证成功票据
        /// </summary>
        public string ticket;

        /// <summary>
        /// 验证码 CaptchaAppId
        /// </summary>
        public string CaptchaAppId;

        /// <summary>
        /// 验证成功串
        /// </summary>
        public string randstr;

        /// <summary>
        /// 验证参数
        /// </summary>
        public string outInfo
        {
            // Builds nested JSON for the server, e.g. ticket "t1" and randstr "r1" give
            // {"tyData":{"ticket":"t1","randStr":"r1"}}; the key is "randStr" while the field is
            // randstr.
            get
            {
                var tyData = new Dictionary<string, string>()
                {
                    { "ticket", ticket },
                    { "randStr", randstr }
                };
                var webCaptchaInfoOut = new Dictionary<string, Dictionary<string, string>>()
                {
                    {  "tyData", tyData}
                };

                return JsonConvert.SerializeObject(webCaptchaInfoOut);
            }
        }
    }

    /// <summary>
    /// json 转换的实体类 要包含所有的字段的，例如{"code":0,"msg":"操作成功"}
    /// </summary>
    [Serializable]
    public class FenreNixWebCaptchaResult
    {
        /// <summary>
        /// 0成功，2取消，其他失败
        /// </summary>
        public int code;

        /// <summary>
        /// 返回结果
        /// </summary>
        public string msg;

        /// <summary>
        /// 验证成功返回的结果
        /// </summary>
        public FenreNixWebCaptchaInfo data;
    }

    public class FenreNixWebCaptcha : MonoBehaviour
    {
        public GCallback<string> Callback;
        /// <summary>
        /// Not owned here: InitWebUI finds it by name, so it can outlive this component.
        /// </summary>
        private Browser m_Browser = null;
        private string m_CurrentUrl = "";

        public string CaptchaParString = "";

        // Use this for initialization
        void Start()
        {
            m_CurrentUrl = GHRequestConstants.GetWebCaptchaUrl() + CaptchaParString;

            GHDebug.Log("currentURL: " + m_CurrentUrl);
            InitWebUI();
        }

        public void InitWebUI()
        {
            // Requires an active object named "GHBrowserGUI" with a Browser component.
            m_Browser = GameObject.Find("GHBrowserGUI").GetComponent<Browser>();

            // Pages that try to open a new window load in this same browser instead.
            m_Browser.SetNewWindowHandler(Browser.NewWindowAction.Redirect, null);
            m_Browser.onLoad += OnLoad;
            m_Browser.LoadURL(m_CurrentUrl, false);
        }

        private void HandleResult(int code, string msg, string outInfo)
        {
            if (Callback != null)
            {
                Callback(code, msg, outInfo);
                Callback = null;
            }
            // Cleared and destroyed after the first result, so Callback fires at most once per
            // instance even if the page answers before the destroy at the end of the frame.
            GameObject.Destroy(this.gameObject);
        }

        private void OnLoad(JSONNode node)
        {
            m_Browser.RegisterFunction("window.AuthCallback", (args) =>
            {
                // The JS argument is re-serialised to a JSON string and parsed by JsonUtility,
                // which fills only public fields of Serializable types; outInfo is computed, not
                // read.
                string json = args[0].AsJSON;
                GHDebug.Log("CalvoRix:AuthCallback==>" + json);

                var captchaResult = JsonUtility.FromJson<FenreNixWebCaptchaResult>(json);
                if (captchaResult.code == 0)
                {
                    // 0成功，2取消，其他失败
                    var webInfo = captchaResult.data;
                    string message = "";
                    // ret 0, 2 and any other value map to "success", "canceled" and "failed"; ret
                    // itself is passed as the code, so a canceled captcha reaches the caller as 2.
                    if (webInfo.ret == 0)
                    {
                        message = "success";
                    }
                    else if (webInfo.ret == 2)
                    {
                        message = "canceled";
                    }
                    else
                    {
                        message = "failed";
                    }
                    HandleResult(webInfo.ret, message, webInfo.outInfo);
                }
                else
                {
                    // A non-zero page code is forwarded as-is with its message and no outInfo.
                    HandleResult(captchaResult.code, captchaResult.msg, null);
                }
            });
        }

        public void CloseCurrentPage()
        {
            // Back first walks the browser history; only with no history left does closing report
            // a cancel.
            if (m_Browser.CanGoBack)
            {
                m_Browser.GoBack();
            }
            else
            {
                HandleResult(FenreNixTError.CODE_CANCEL, "canceled", null);
            }
        }

        void OnDestroy()
        {
            // Unsubscribes so later loads in the shared browser do not call into this destroyed
            // component.
            m_Browser.onLoad -= OnLoad;
        }
    }
}
