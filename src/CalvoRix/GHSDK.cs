/*
 * A singleton facade for the game-facing SDK API, created lazily on first access to Instance. Most
 * public methods pass their arguments straight to GHFlowManager or GHLoginController. Once that
 * call returns, they log the method name through ApiCallReport as an event under a fixed event
 * name. GSetGameLanguage is the exception: it updates GHConfig and re-initializes localization
 * without reporting. GInit is documented as the call to make before the others, including GLogin.
 */
using System.Collections.Generic;

namespace CalvoRix
{
    /// <summary>
    /// 内部SDK接口
    /// </summary>
    public sealed class GHSDK : GHSDKApi
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read of Instance.
        /// </summary>
        private static GHSDK _instance;

        /// <summary>
        /// Event name given to FenreNixLog.OnEvent for every call report, so all reported calls
        /// share one event and differ only by the method_name entry.
        /// </summary>
        private readonly string CALVORIX_API_CALL = "UnityFenreNixApiCall";

        /// <summary>
        /// The constructor is private, so Instance is the only way to get an object of this class.
        /// </summary>
        private GHSDK()
        {
        }

        /// <summary>
        /// 获取 GHSDK 单例
        /// </summary>
        public static GHSDK Instance
        {
            get
            {
                // The object is created on the first read and reused after that, so every caller
                // shares one instance.
                if (_instance == null)
                {
                    _instance = new GHSDK();
                }

                return _instance;
            }
        }

        /// <summary>
        /// 初始化SDK（需优先调用）
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="gCallback"></param>
        public override void GInit(string appId, GCallback gCallback)
        {
            GHFlowManager.Instance.GInit(appId, gCallback);
            // The report comes after the delegated call, so a call that throws is never logged;
            // the other reporting methods follow the same order.
            ApiCallReport("GInit");
        }

        /// <summary>
        /// 调用登录接口 （先调用 GInit ）
        /// </summary>
        /// <param name="gCallback"></param>
        public override void GLogin(GCallback gCallback)
        {
            GHLoginController.Instance.StartLogin(gCallback);
            ApiCallReport("GLogin");
        }

        /// <summary>
        /// 调用退出登录接口
        /// </summary>
        public override void GLogout()
        {
            GHLoginController.Instance.GoLogout();
            ApiCallReport("GLogout");
        }

        /// <summary>
        /// 确认绑定游戏账户
        /// </summary>
        /// <param name="gCallback"></param>
        public override void GBindAcct(GCallback gCallback)
        {
            GHFlowManager.Instance.ShowBindAcctDialog(gCallback);
            ApiCallReport("GBindAcct");
        }

        /// <summary>
        /// 调用支付充值接口
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="groupId"></param>
        /// <param name="productId"></param>
        public override void GPay(
            string orderId, string groupId, string areaId, 
            string productId, string extend, GCallback gCallback)
        {
            // All six arguments are passed on unchanged and in the same order as this method's
            // parameters.
            GHFlowManager.Instance.GPay(orderId, groupId, areaId, productId, extend, gCallback);
            
            ApiCallReport("GPay");
        }

        /// <summary>
        /// 获取小区区服列表接口（服务器接口，非游戏服务器接口）
        /// </summary>
        /// <param name="gCallback"></param>
        public override void GGetAreas(GCallback<List<GHAreaInfoDetail>> gCallback)
        {            
            GHFlowManager.Instance.GGetAreas(gCallback);
            ApiCallReport("GGetAreas");
        }

        /// <summary>
        /// 设置登录分区分服的ID
        /// </summary>
        /// <param name="areaId"></param>
        public override void GSetLoginArea(string areaId, string groupId)
        {
            GHFlowManager.Instance.GSetLoginArea(areaId, groupId);
            ApiCallReport("GSetLoginArea");
        }

        /// <summary>
        /// 获取商品列表接口（商业服务器接口，非SDK服务器接口）
        /// </summary>
        /// <param name="gCallback"></param>
        public override void GGetProducts(GCallback<List<GHProductInfoDetail>> gCallback)
        {            
            GHFlowManager.Instance.GGetProducts(gCallback);
            ApiCallReport("GGetProducts");
        }

        /// <summary>
        /// 获取渠道回流参数接口
        /// </summary>
        /// <param name="gCallback"></param>
        public override void GGetTicket(GCallback gCallback)
        {
            GHFlowManager.Instance.GGetTicket(gCallback);
            ApiCallReport("GGetTicket");
        }

        /// <summary>
        /// 获取用户协议 (H5页面)
        /// </summary>
        /// <param name="gCallback"></param>
        public override void GGetAgreementUrl(GCallback gCallback)
        {
            GHFlowManager.Instance.GGetAgreementUrl(gCallback);
            ApiCallReport("GGetAgreementUrl");
        }

        /// <summary>
        /// 接口调用日志上报
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="apiParams"></param>
        private void ApiCallReport(string methodName, Dictionary<string, string> apiParams)
        {
            // The body carries two entries: the method name and the parameters rendered as a
            // string.
            Dictionary<string, object> postBody = new Dictionary<string, object>();   //  统计日志业务参数
            postBody.Add(ObveTix.GLogKey.method_name, methodName);
            // The parameters are turned into a string, and that string is passed to GetSubString
            // with a limit of 500. Every call in this class reaches here through the overload
            // below, which passes null for apiParams.
            postBody.Add(ObveTix.GLogKey.api_params, FenreNixUtils.GetSubString(FenreNixUtils.DicToString(apiParams), 500));
            FenreNixLog.OnEvent(CALVORIX_API_CALL, postBody);
        }

        /// <summary>
        /// Convenience overload used by every reporting API method here; it sends null for the
        /// parameter dictionary.
        /// </summary>
        private void ApiCallReport(string methodName)
        {
            ApiCallReport(methodName, null);
        }

        /// <summary>
        /// 仅限扫码登录
        /// </summary>
        /// <returns></returns>
        public static bool IsOnlyScanLogin()
        {
            // Always returns false; nothing in this class reads it.
            return false;
        }

        /// <summary>
        /// 设置游戏语言
        /// </summary>
        /// <param name="languagestr"></param>
        public override void GSetGameLanguage(string languagestr)
        {
            // The language is stored first, then the localization singleton is re-initialized.
            // Unlike the other API methods, this one makes no ApiCallReport call.
            GHConfig.CURRENT_LANGUAGE = languagestr;
            FenreNixMonoSingleton<GHLocalizationUtil>.Instance.GInit();
        }
    }
}
