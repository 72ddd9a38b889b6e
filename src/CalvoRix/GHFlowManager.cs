/*
 * Drives the SDK's user-facing flows: it opens uGUI dialogs for login, registration, binding, web
 * content and payment, and wraps server API calls so their results reach the caller as GCallback
 * invocations with a code, a message and optional data. Every dialog is made by loading a prefab
 * from Resources, instantiating it and parenting it under the scene object named "Canvas". Its
 * callbacks and data are then set on the prefab's script component. The only state held here is
 * initFlag, which GInit sets after a successful config fetch. Other shared values go into
 * GHConfig, such as the app id and agreement URLs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
namespace CalvoRix
{
    /// <summary>
    /// 对外流程的接口
    /// </summary>
    public sealed class GHFlowManager
    {
        #region 单例类
        /// <summary>
        /// Created lazily on the first Instance read and kept for the rest of the process; the
        /// private constructor means Instance is the only way to get one.
        /// </summary>
        private static GHFlowManager _instance = null;
        /// <summary>
        /// Becomes true only inside the success branch of InitLogic, and is reset to false when an
        /// init request fails.
        /// </summary>
        private bool initFlag = false;
        private GHFlowManager() { }
        public static GHFlowManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GHFlowManager();
                }
                return _instance;
            }
        }
        #endregion
        #region private-function------------------------------------------------------------------------
        /// <summary>
        /// Needs an active GameObject named "Canvas" in the scene and a non-null prefab. If Find
        /// returns null, the transform access throws. Passing false to SetParent keeps the prefab's
        /// local layout values relative to the canvas instead of preserving its world position.
        /// </summary>
        private GameObject CreateUGuiDialog(GameObject toShowPrefab)
        {
            GameObject tempShowObj = GameObject.Instantiate(toShowPrefab);
            tempShowObj.transform.SetParent(GameObject.Find("Canvas").transform, false);
            return tempShowObj;
        }
        #endregion
        #region 弹窗接口===============================================================
        /// <summary>
        /// 显示登录界面
        /// </summary>
        /// <param name="gCallback">回调方法</param>
        public GameObject ShowHomeLoginDlg(GCallback gCallback)
        {
            // The dialog script keeps gCallback and is left to invoke it; this method only returns
            // the created object.
            GameObject dlg = CreateUGuiDialog(Resources.Load("FenrenixInternationalUnity/ghomeprefab/FenreNixLogin", typeof(GameObject)) as GameObject);
            FenreNixLogin fenrenixLoginCom = dlg.GetComponent<FenreNixLogin>();
            fenrenixLoginCom.Callback = gCallback;
            return dlg;
        }
        /// <summary>
        /// 显示显示html内容的对话框-隐私条款
        /// </summary>
        /// <param name="urlIn">链接地址</param>
        /// <param name="htmlContentIn">html文本内容</param>
        /// <param name="agreeAc">同意按钮事件</param>
        /// <param name="refuseAc">拒绝按钮事件</param>
        /// <param name="showAction">是否显示同意和拒绝按钮</param>
        public void ShowHtmlDlg(string urlIn, string htmlContentIn, bool showAction, UnityAction agreeAc, UnityAction refuseAc, string title = "")
        {
            // Nothing is returned, so the caller reaches this dialog only through the agree and
            // refuse actions passed in.
            GameObject showHtmlCanvas = CreateUGuiDialog(Resources.Load("FenrenixInternationalUnity/ghomeprefab/GHWebShow", typeof(GameObject)) as GameObject);
            GHWebShow ghwebScript = showHtmlCanvas.GetComponent<GHWebShow>();
            ghwebScript.SetTitle(title);
            ghwebScript.SetAgreeLis(agreeAc);
            ghwebScript.SetRefuseLis(refuseAc);
            ghwebScript.SetWebUrl(urlIn);
            ghwebScript.SetWebHtmlContent(htmlContentIn);
            ghwebScript.SetShowAction(showAction);
        }

        /// <summary>
        /// 显示注册账号界面
        /// </summary>
        /// <returns></returns>
        public GameObject ShowRegisterAcctDlg(GFlowCallback gCallback = null)
        {
            // Only instantiates the prefab; gCallback is not passed to the dialog.
            GameObject dlg = CreateUGuiDialog(Resources.Load("FenrenixInternationalUnity/ghomeprefab/GHRegisterAcct", typeof(GameObject)) as GameObject);
            return dlg;
        }

        /// <summary>
        /// 显示注册账号重置密码界面
        /// </summary>
        /// <param name="actionType"></param>
        /// <returns></returns>
        public GameObject ShowRegisterAccAndResetPwdDlg(FenreNixRegisterAccAndResetPwdActionType actionType)
        {
            GameObject tempObj = CreateUGuiDialog(Resources.Load("FenrenixInternationalUnity/ghomeprefab/FenreNixRegisterAccAndResetPwd", typeof(GameObject)) as GameObject);
            FenreNixRegisterAccAndResetPwd registerAcctActionDialog = tempObj.GetComponent<FenreNixRegisterAccAndResetPwd>();
            // The action type is set right after instantiation, so the dialog script receives it
            // on the same frame it is created.
            registerAcctActionDialog.ActionType = actionType;
            return tempObj;
        }

        /// <summary>
        /// 显示绑定平台对话框
        /// </summary>
        /// <param name="gCallback"></param>
        public void ShowBindAcctDialog(GCallback gCallback)
        {
            // The dialog is created only from inside the server response, so nothing appears until
            // the unbound-platform list comes back.
            GHServerApi.GetNoBindPlatformList(delegate (CalvoRix.Networking.GHError err, GHNotBindPlatformsResponse dat)
            {
                // Any non-success code is passed straight to the caller with null data, and no
                // dialog is shown.
                if (err.code != (int)GH_ERROR_CODE.GH_ERROR_CODE_SUCCESS)
                {
                    gCallback((int)err.code, err.msg, null);
                    return;
                }
                else
                {
                    //获取列表成功后，如果一个平台都不需要处理，那么回调
                    if (dat == null || dat.unbindCompanyIds == null || dat.unbindCompanyIds.Count == 0)
                    {
                        // An empty or missing list counts as all platforms already bound: the
                        // caller gets GH_ERROR_CODE_BIND_ALL_PLATFORM with a localized message and
                        // no dialog is shown.
                        gCallback((int)GH_ERROR_CODE.GH_ERROR_CODE_BIND_ALL_PLATFORM, GHLocalizationUtil.GetLocalizedString("GH_bind_all"), null);
                        return;
                    }
                    GameObject fenrenixBindAccDialog = CreateUGuiDialog(Resources.Load("FenrenixInternationalUnity/ghomeprefab/GHBindPlatformsDialog", typeof(GameObject)) as GameObject);
                    //把平台ID列表传过去
                    FenreNixBindAcct fenrenixBindAcctScript = fenrenixBindAccDialog.GetComponent<FenreNixBindAcct>();
                    // Here gCallback is handed to the dialog instead of being invoked, so with a
                    // non-empty list the caller hears nothing until the dialog itself reports.
                    fenrenixBindAcctScript.Callback = gCallback;
                    fenrenixBindAcctScript.DataResponse = dat;
                }
            });
        }
        #endregion
        #region 支付接口****************************************************************
        public void GPay(string orderId, string groupId, string areaId, string productId, string extendStr, GCallback gCallback)
        {
            // Logged in means stored login info exists and has a non-empty userid. Otherwise
            // CODE_USER_NOT_LOGIN is returned with null data and no request is sent.
            if (GHLoginLocalData.GetLoginInfo() == null || string.IsNullOrEmpty(GHLoginLocalData.GetLoginInfo().userid))
            {
                 gCallback(FenreNixTError.CODE_USER_NOT_LOGIN, "请先登录", null);
                 return;
            }
            else
                DoPay(areaId, groupId, orderId, productId, extendStr, gCallback);
        }

        /// <summary>
        /// groupId is accepted here but is not copied into the order model.
        /// </summary>
        private void DoPay(string areaId, string groupId, string orderId, string productId, string extendStr, GCallback gCallback)
        {
            GHOrderModel orderInfo = new GHOrderModel();
            orderInfo.traceno = orderId;
            orderInfo.areaid = areaId;
            orderInfo.productid = productId;
            orderInfo.ordertype = 1;
            orderInfo.ext = extendStr;

            GHDebug.Log("GHFlowManager orderInfo: " + orderInfo.GetString());
            // On success a payment web page opens and keeps gCallback together with the
            // server-issued order id. The local traceno is what the caller passed as orderId, so
            // it is a different value from data.orderId.
            GHServerApi.GetOrderIdAPageUrl(orderInfo,
                 delegate (CalvoRix.Networking.GHError err, GHGetPayOrderId data)
                 {
                     if (err.code == (int)GH_ERROR_CODE.GH_ERROR_CODE_SUCCESS)
                     {
                         GameObject webShowCanvas = CreateUGuiDialog(Resources.Load("FenrenixInternationalUnity/ghomeprefab/GHPayPage", typeof(GameObject)) as GameObject);
                         GHPayPage ghpayPage = webShowCanvas.GetComponent<GHPayPage>();
                         ghpayPage.Callback = gCallback;
                         ghpayPage.OrderIdForCheckStatus = data.orderId;
                         ghpayPage.SetWebUrl(data.paymentUrl);
                     }
                     else
                     {
                         // Unlike most failures in this class, this one passes an empty dictionary
                         // instead of null, and the message is prefixed with the order-failure
                         // text.
                         gCallback((int)err.code, ("下单失败：" + err.msg), (new Dictionary<string, string>()));
                     }
                 });
        }

        /// <summary>
        /// 获取游戏所属区
        /// </summary>
        public void GGetAreas(GCallback<List<GHAreaInfoDetail>> gCallback)
        {
            GHServerApi.GetAreaInfo(
                 delegate (CalvoRix.Networking.GHError err, GHAreaInfo data)
                 {
                     // The server code and message pass through unchanged. The null-conditional
                     // means a null response body yields a null list rather than an exception.
                     gCallback((int)err.code, err.msg, data?.message);
                 }
             );
        }

        /// <summary>
        /// 上报选择的区服信息
        /// </summary>
        /// <param name="areaId"></param>
        /// <param name="groupId"></param>
        public void GSetLoginArea(string areaId, string groupId)
        {
            // The response is discarded, so the caller gets no success or failure signal for this
            // report.
            GHServerApi.SetLoginArea(areaId, groupId, (err, data) =>
            {

            });
        }

        /// <summary>
        /// 获取商品信息
        /// </summary>
        public void GGetProducts(GCallback<List<GHProductInfoDetail>> gCallback)
        {
            GHServerApi.GetProductInfo(
                 delegate (CalvoRix.Networking.GHError err, GHProductInfo data)
                 {
                     // Same pass-through as GGetAreas: a null response body gives the callback a
                     // null product list.
                     gCallback((int)err.code, err.msg, data?.message);
                 }
             );
        }
        #endregion
        #region ticket-----------------------------------------------------------------------------------
        public void GGetTicket(GCallback gCallback)
        {
            GHServerApi.GetTicket((err, data) =>
            {
                // Starts as empty so the "ticket" key is always present. For example, if data.data
                // is null the callback still gets {"ticket": ""} along with the server's code and
                // message.
                string ticket = "";
                if (data != null && data.data != null && data.data.ticket != null)
                {
                    ticket = data.data.ticket;
                }
                Dictionary<string, string> response = new Dictionary<string, string>() { { "ticket", ticket } };
                gCallback((int)err.code, err.msg, response);
            });
        }
        #region 临时新增 FaceBook登录模块
        public void ShowFBLoginWebDlg(string fbLoginUrl, GFlowCallback gCallback = null)
        {
            GameObject comWebLoginDialog = CreateUGuiDialog(Resources.Load("FenrenixInternationalUnity/ghomeprefab/FenreNixWebLogin", typeof(GameObject)) as GameObject);
            FenreNixWebLoginManager loginDlgScript = comWebLoginDialog.GetComponent<FenreNixWebLoginManager>();
            loginDlgScript.LoginType = FenreNixLoginType.Facebook;
            // Adapts the dialog's three-argument callback to the two-argument GFlowCallback by
            // dropping the response dictionary. A null gCallback is allowed and simply makes the
            // result go unreported.
            loginDlgScript.Callback = delegate (int code, string msg, Dictionary<string, string> response)
            {
                gCallback?.Invoke(code, msg);
            };
        }
        #endregion----------------

        #endregion
        #region privacy
        /// <summary>
        /// 获取隐私政策URL
        /// 请求成功后会保存URL到Config，并刷新界面上的URL
        /// </summary>
        public void GGetAgreementUrl(GCallback gCallback)
        {
            GHServerApi.GetAgreementUrl(delegate (CalvoRix.Networking.GHError err, GHAgreementVersionAContent agreementInfo)
            {
                // The branch depends on whether a payload arrived, not on err.code, so a non-null
                // agreementInfo is treated as success whatever code came with it.
                if (agreementInfo != null)
                {
                    //保存URL
                    GHConfig.INTERNATIONAL_PRIVACY_URL = agreementInfo.privacyAgreementUrl;
                    // The URLs are stored in GHConfig before the callback is built, and the
                    // callback values are read back from GHConfig, so the caller sees exactly what
                    // was saved.
                    GHConfig.INTERNATIONAL_SERVICE_URL = agreementInfo.userServiceAgreementUrl;

                    //刷新URL
                    GHAgreementUtil.UpdateAgreement(agreementInfo.privacyAgreementUrl, agreementInfo.userServiceAgreementUrl);

                    gCallback?.Invoke((int)GH_ERROR_CODE.GH_ERROR_CODE_SUCCESS, "获取隐私政策URL成功", new Dictionary<string, string>() {
                        { "servicerAgreementUrl", GHConfig.INTERNATIONAL_SERVICE_URL},
                        { "privacyPolicyUrl", GHConfig.INTERNATIONAL_PRIVACY_URL } });
                }
                else
                {
                    // On failure the dictionary still carries both keys with empty strings, so
                    // callers can read either key without checking the code first.
                    gCallback?.Invoke((int)err.code, err.msg, new Dictionary<string, string>() {
                        { "servicerAgreementUrl", ""},
                        { "privacyPolicyUrl", "" } });
                }

            });
        }
        #endregion
        #region 2.0.5
        public void GInit(string appId, GCallback gCallback)
        {
            // After one successful init, later calls return success at once without a request, and
            // their appId is not stored.
            if (initFlag)
            {
                gCallback((int)GH_ERROR_CODE.GH_ERROR_CODE_SUCCESS, "初始化成功", null);
                return;
            }
            // APP_ID is written before the request is sent, so it holds the latest attempted id
            // even if init then fails.
            GHConfig.APP_ID = appId;

            // initFlag changes only when the response arrives, so two GInit calls made before the
            // first response both send a config request.
            InitLogic(appId, gCallback);
        }

        private void InitLogic(string appId, GCallback gCallback)
        {
            GHServerApi.GetGameConfig(appId, delegate (CalvoRix.Networking.GHError err, FenreNixAppConfiguration data)
                {
                    if (err.code == (int)GH_ERROR_CODE.GH_ERROR_CODE_SUCCESS)
                    {
                        GHDebug.Log("errorCode: " + err.code + ", msg: " + err.msg + ", resultData: " + data.tostring());
                        // A null ConfigInfo leaves the previously stored configuration in place
                        // instead of clearing it.
                        if (data.ConfigInfo != null)
                            GHConfig.APP_CONFIGUR_INFO= data.ConfigInfo;
                        GHConfig.APP_ID = appId;
                        // Fetches the agreement URLs through GHSDK with no callback, so their
                        // result never reaches the init caller. initFlag is set and success is
                        // reported without waiting for it.
                        GHSDK.Instance.GGetAgreementUrl(null);
                        initFlag = true;
                        gCallback((int)GH_ERROR_CODE.GH_ERROR_CODE_SUCCESS, "初始化成功", null);

                        return;
                    }
                    GHDebug.Log("errorCode: " + err.code + ", msg: " + err.msg);
                    initFlag = false;//初始化失败
                    // The server's own code is replaced by GH_ERROR_CODE_INIT_FAILED, but its
                    // message is kept.
                    gCallback((int)GH_ERROR_CODE.GH_ERROR_CODE_INIT_FAILED, err.msg, null);
                });
        }
        #endregion
    }
}
