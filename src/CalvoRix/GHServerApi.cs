/*
 * Static wrappers that turn each server call into a string dictionary and pass it, with the
 * caller's typed callback, to GHNetworkManager.Instance, choosing Post, PostSecurity or Get per
 * endpoint, with URLs from GHRequestConstants. Email sign-in runs in steps. An init call posts the
 * app id, an MD5 hash of the email and a flow type, and later calls carry a flowId along with the
 * code or password. Every call whose callback receives GHLoginSuccessInfo goes through
 * PostSecurity. Some calls also write static settings in GHConfig or GHNetworkingConfig.
 */
using System;
using System.Collections.Generic;
using CalvoRix.Networking;
using UnityEngine.Networking;

namespace CalvoRix {
    public class GHServerApi {
        /// <summary>
        /// actionType 1 starts a registration flow; any other value, e.g. 2, starts a password
        /// reset on the same init endpoint.
        /// </summary>
        public static void EmailRegisterInit(string emailStr, int actionType, Action<GHError, GHUEInitResponse> actionResult)
        {
            GHDebug.Log("call GHServerApi EmailRegisterInit ");
            Dictionary<string, string> f = new Dictionary<string, string> {
                { "ueAppId", GHConfig.UE_APP_ID },
                { "hash", GHEncrypt.HexMd5Str(emailStr) },
                { "type", actionType == 1 ? "register" : "resetPassword" }
            };
            GHNetworkManager.Instance.Post(GHRequestConstants.GetEmailInitUrl(), f, actionResult);

        }

        /// <summary>
        /// Unlike the init calls, this sends the email as the JSON wrapper from
        /// GHAesEncryptUtil.NormalCipherStr rather than as a bare hash.
        /// </summary>
        public static void EmailSendCode(string emailStr, string flowId, Action<GHError, GHGeneral> actionResult)
        {
            GHDebug.Log("call GHServerApi EmailSendCode");

            Dictionary<string, string> dict = new Dictionary<string, string> {
                { "email", GHAesEncryptUtil.NormalCipherStr(emailStr) },
                { "flowId", flowId }
            };
            GHNetworkManager.Instance.Post(GHRequestConstants.EmailSendSmsCode(), dict, actionResult);
        }


        /// <summary>
        /// Goes to a separate send-code endpoint and passes outInfo instead of the email; it writes
        /// the same log message as EmailSendCode.
        /// </summary>
        public static void PicCheckEmailSendCode(string outInfo, string flowId, Action<GHError, GHGeneral> actionResult)
        {
            GHDebug.Log("call GHServerApi EmailSendCode");

            Dictionary<string, string> dict = new Dictionary<string, string> {
                { "outInfo", outInfo },
                { "flowId", flowId }
            };
            GHNetworkManager.Instance.Post(GHRequestConstants.EmailPicCheckSendSmsCode(), dict, actionResult);
        }

        /// <summary>
        /// Completes registration for a flow with the emailed code and the new password; the email
        /// is identified only by its MD5 hash.
        /// </summary>
        public static void EmailRegisterLogin(string flowId, string emailStr, string smsCodeStr, string pwdStr, Action<GHError, GHLoginSuccessInfo> actionResult)
        {
            Dictionary<string, string> f = new Dictionary<string, string> {
                { "flowId", flowId },
                { "hash", GHEncrypt.HexMd5Str(emailStr)},
                { "emailCode", smsCodeStr },
                { "password", pwdStr }
            };
            GHNetworkManager.Instance.PostSecurity(GHRequestConstants.EmailAcctRegister(), f, actionResult);
        }

        /// <summary>
        /// Sends the same fields as EmailRegisterLogin, but to the password reset endpoint.
        /// </summary>
        public static void EmailResetPwdLogin(string flowId, string emailStr, string smsCodeStr, string pwdStr, Action<GHError, GHLoginSuccessInfo> actionResult)
        {
            Dictionary<string, string> f = new Dictionary<string, string> {
                { "flowId", flowId },
                { "hash", GHEncrypt.HexMd5Str(emailStr)},
                { "emailCode", smsCodeStr },
                { "password", pwdStr }
            };
            GHNetworkManager.Instance.PostSecurity(GHRequestConstants.ResetEmailPwd(), f, actionResult);
        }

        /// <summary>
        /// initType defaults to the code-login flow; a caller can pass another flow name to reuse
        /// this init.
        /// </summary>
        public static void EmailCodeLoginInit(string emailStr, Action<GHError, GHUEInitResponse> actionResult, string initType = "emailCodeLogin")
        {
            GHDebug.Log("call GHServerApi EmailCodeLoginInit ");
            Dictionary<string, string> f = new Dictionary<string, string> {
                { "ueAppId", GHConfig.UE_APP_ID },
                { "hash", GHEncrypt.HexMd5Str(emailStr) },
                { "type", initType }
            };
            GHNetworkManager.Instance.Post(GHRequestConstants.GetEmailInitUrl(), f, actionResult);

        }


        /// <summary>
        /// With emailLogin false, the same fields go to the email bind URL instead of the code
        /// login URL.
        /// </summary>
        public static void EmailSMSCodeLogin(string flowId, string emailStr, string smsCodeStr, Action<GHError, GHLoginSuccessInfo> actionResult, bool emailLogin = true)
        {
            Dictionary<string, string> f = new Dictionary<string, string> {
                { "flowId", flowId },
                { "hash", GHEncrypt.HexMd5Str(emailStr)},
                { "emailCode", smsCodeStr }
            };
            GHNetworkManager.Instance.PostSecurity(emailLogin ? GHRequestConstants.EmailSmsLogin() : GHRequestConstants.GetEmailBindUrl(), f, actionResult);
        }

        /// <summary>
        /// Variant of the init call with the flow type fixed to password login.
        /// </summary>
        public static void EmailPwdLoginInit(string emailStr, Action<GHError, GHUEInitResponse> actionResult)
        {
            GHDebug.Log("call GHServerApi EmailPwdLoginInit ");
            Dictionary<string, string> f = new Dictionary<string, string> {
                { "ueAppId", GHConfig.UE_APP_ID },
                { "hash", GHEncrypt.HexMd5Str(emailStr) },
                { "type", "emailStaticLogin" }
            };
            GHNetworkManager.Instance.Post(GHRequestConstants.GetEmailInitUrl(), f, actionResult);

        }

        /// <summary>
        /// Password login sends the email as the NormalCipherStr JSON wrapper, not as a hash as the
        /// code flows do.
        /// </summary>
        public static void EmailPwdLogin(string flowId, string emailStr, string pwdStr, Action<GHError, GHLoginSuccessInfo> actionResult)
        {
            Dictionary<string, string> f = new Dictionary<string, string> {
                { "flowId", flowId },
                { "email", GHAesEncryptUtil.NormalCipherStr(emailStr)},
                { "password", pwdStr }
            };
            GHNetworkManager.Instance.PostSecurity(GHRequestConstants.EmailPwdLogin(), f, actionResult);
        }
        /// <summary>
        /// Carries only the flowId and outInfo, with no email or password.
        /// </summary>
        public static void EmailPicCheckPwdLogin(string flowId, string outInfo, Action<GHError, GHLoginSuccessInfo> actionResult)
        {
            Dictionary<string, string> f = new Dictionary<string, string> {
                { "flowId", flowId },

                { "outInfo",outInfo},

            };
            GHNetworkManager.Instance.PostSecurity(GHRequestConstants.EmailPicCheckPwdLogin(), f, actionResult);
        }

        /// <summary>
        /// isBind selects the bind URL. Otherwise the request goes to the login URL that
        /// GoogleLogin also uses, and companyId tells the providers apart.
        /// </summary>
        public static void FbLogin(string fbTokenStr, Action<GHError, GHLoginSuccessInfo> actionResult, bool isBind = false)
        {
            Dictionary<string, string> f = new Dictionary<string, string>();
            f.Add("companyId", LoginConstants.COMPANY_ID_FACEBOOK);
            f.Add("facebookToken", FenreNixUtils.GetNotNullString(fbTokenStr));
            GHNetworkManager.Instance.PostSecurity(isBind ? GHRequestConstants.GetFBBindUrl() : GHRequestConstants.GetLoginUrl(), f, actionResult);
        }

        /// <summary>
        /// Sends both access-token parts and the third-party user id; isBind picks between this
        /// provider's bind URL and its login URL.
        /// </summary>
        public static void TwitterLogin(string accessToken, string accessTokenSec, string thirdUserId, Action<GHError, GHLoginSuccessInfo> actionResult, bool isBind = false)
        {
            Dictionary<string, string> f = new Dictionary<string, string>();
            f.Add("companyId", LoginConstants.COMPANY_ID_TWITTER);
            f.Add("accessToken", FenreNixUtils.GetNotNullString(accessToken));
            f.Add("accessTokenSecret", FenreNixUtils.GetNotNullString(accessTokenSec));
            f.Add("thirdUserId", FenreNixUtils.GetNotNullString(thirdUserId));

            GHNetworkManager.Instance.PostSecurity(isBind ? GHRequestConstants.GetTwitterBindUrl() : GHRequestConstants.GetTwitterLoginUrl(), f, actionResult);
        }

        /// <summary>
        /// Posts the provider's user id, token, code, name and email with its companyId; isBind
        /// picks the bind URL over the login URL.
        /// </summary>
        public static void AppleLogin(string userId, string token, string code, string userName, string userEmail, Action<GHError, GHLoginSuccessInfo> actionResult, bool isBind = false)
        {
            Dictionary<string, string> f = new Dictionary<string, string>();
            f.Add("userId", FenreNixUtils.GetNotNullString(userId));
            f.Add("appleToken", FenreNixUtils.GetNotNullString(token));
            f.Add("code", FenreNixUtils.GetNotNullString(code));
            f.Add("userName", FenreNixUtils.GetNotNullString(userName));
            f.Add("userEmail", FenreNixUtils.GetNotNullString(userEmail));
            f.Add("companyId", LoginConstants.COMPANY_ID_APPLE);
        
            GHNetworkManager.Instance.PostSecurity(isBind ? GHRequestConstants.GetAppleBindUrl() : GHRequestConstants.GetAppleLoginUrl(), f, actionResult);
        }

        /// <summary>
        /// lineType is sent with the constant value "1" on both the bind path and the login path.
        /// </summary>
        public static void LineLogin(string lineToken, string thirdUserId, Action<GHError, GHLoginSuccessInfo> actionResult, bool isBind = false)
        {
            Dictionary<string, string> f = new Dictionary<string, string>();
            f.Add("companyId", LoginConstants.COMPANY_ID_LINE);
            f.Add("lineToken", FenreNixUtils.GetNotNullString(lineToken));
            f.Add("thirdUserId", FenreNixUtils.GetNotNullString(thirdUserId));
            f.Add("lineType", "1");
            GHNetworkManager.Instance.PostSecurity(isBind ? GHRequestConstants.GetLineBindUrl() : GHRequestConstants.GetLineLoginUrl(), f, actionResult);
        }

        /// <summary>
        /// When not binding, this shares GetLoginUrl with FbLogin; only companyId and the token key
        /// differ.
        /// </summary>
        public static void GoogleLogin(string googleToken, Action<GHError, GHLoginSuccessInfo> actionResult, bool isBind = false)
        {
            Dictionary<string, string> f = new Dictionary<string, string>();
            f.Add("companyId", LoginConstants.COMPANY_ID_GOOGLE);
            f.Add("googleToken", FenreNixUtils.GetNotNullString(googleToken));
            GHNetworkManager.Instance.PostSecurity(isBind ? GHRequestConstants.GetGoogleBindUrl() : GHRequestConstants.GetLoginUrl(), f, actionResult);
        }
        
        
        /// <summary>
        /// 获取服务器GameId和serverInstanceId
        /// </summary>
        /// <param name="actionResult"></param>
        public static void GetGameConfig(string appId, Action<GHError, FenreNixAppConfiguration> actionResult)
        {
            // Stores appId and a newly generated GUID flow id in static GHNetworkingConfig fields
            // before the request is sent; each call replaces the previous flow id.
            GHDebug.Log("call GHServerApi GetGameConfig");
            GHNetworkingConfig.APP_ID = appId;
            GHNetworkingConfig.FLOW_ID = Guid.NewGuid().ToString();
            Dictionary<string, string> f = new Dictionary<string, string> {
                { "device_id_server", GHConfig.MEM_DEVICE_ID_SERVER }
            };
            GHNetworkManager.Instance.Post(GHRequestConstants.GetClientConfig(), f, actionResult);
        }


        /// <summary>
        /// Posts a null form rather than an empty dictionary, unlike GetAreaInfo.
        /// </summary>
        public static void GetAgreementUrl(Action<GHError, GHAgreementVersionAContent> actionResult)
        {
            GHDebug.Log("call GHServerApi GetAgreementUrl");
            GHNetworkManager.Instance.Post(GHRequestConstants.GetAgreementUrl(), null, actionResult, null, false);
        }

        /// <summary>
        /// 自动登录
        /// </summary>
        /// <param name="autoKey"></param>
        /// <param name="userId"></param>
        /// <param name="actionResult"></param>
        public static void AutoLogin(string autoKey, string userId, Action<GHError, GHLoginSuccessInfo> actionResult)
        {
            // Exchanges a stored auto-login key and user id for login info through the secure
            // post.
            GHDebug.Log("call GHServerApi AutoLogin");
            
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("autokey", autoKey);
            dict.Add("user_id", userId);
            GHNetworkManager.Instance.PostSecurity(GHRequestConstants.GetAutoLoginUrl(), dict, actionResult);
        }
        /// <summary>
        /// 获取游戏服务器Ticket
        /// </summary>
        /// <param name="actionResult"></param>
        public static void GetTicket(Action<GHError, GetTicketResponse> actionResult)
        {
            // Builds one plain string from appid, areaid, an empty deviceid, seq, an empty simid
            // and the handshake token. It is sent twice: DES-encrypted under
            // GHShakeHand.Public3DESKey as cipher, and hashed as sign.
            GHDebug.Log("call GHServerApi GetTicketInternational");
            
            // seq is the current Unix time in seconds with a fraction, because the milliseconds
            // are divided by 1000; e.g. 1500 ms past the epoch gives 1.5.
            string seq = Convert.ToString((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds / 1000);
            
            // The encrypted text is URL-escaped so it can be placed in the GET query.
            String cipher = UnityWebRequest.EscapeURL(
                GHEncrypt.DesEncrypt(
                    "appid=" + GHConfig.APP_ID + "&areaid=" + GHConfig.AREA_ID + "&deviceid="+""+"&seq=" + seq + "&simid=" + "" + "&token=" + GHShakeHand.Instance.Token + "",
                    GHShakeHand.Public3DESKey));
            // The sign hashes the same plain string with the key appended, lowercased before
            // hashing. Both strings must stay identical, or cipher and sign describe different
            // data.
            string sign = GHEncrypt.MD5Encrypt(
                ("appid=" + GHConfig.APP_ID + "&areaid=" + GHConfig.AREA_ID + "&deviceid="+""+"&seq=" + seq + "&simid=" + "" + "&token=" + GHShakeHand.Instance.Token + "" +
                GHShakeHand.Public3DESKey).ToLower());
            // The token is sent as its own parameter as well as inside cipher and sign.
            Dictionary<string, string> param = new Dictionary<string, string> {
                    {"cipher", cipher},
                    {"token", GHShakeHand.Instance.Token},
                    {"sign", sign}
                };


            // This is the only call in this class that uses GET; all the others post.
            GHNetworkManager.Instance.Get(true,GHRequestConstants.GetTicketUrl(), param, actionResult);
        }
        
        /// <summary>
        /// 获取区域信息(大区、分区、分组)
        /// </summary>
        /// <param name="actionResult"></param>
        public static void GetAreaInfo(Action<GHError, GHAreaInfo> actionResult)
        {
            // Posts an empty form; the reply is parsed as GHAreaInfo.
            GHDebug.Log("call GHServerApi GetAreaInfo");
            
            Dictionary<string, string> dict = new Dictionary<string, string>();
            GHNetworkManager.Instance.Post(GHRequestConstants.GetAreaConfigurationUrl(), dict, actionResult);
        }

        /// <summary>
        /// 设置大区,分组信息
        /// </summary>
        /// <param name="areaId"></param>
        /// <param name="groupId"></param>
        /// <param name="actionResult"></param>
        public static void SetLoginArea(string areaId, string groupId, Action<GHError, object> actionResult)
        {
            GHDebug.Log("call GHServerApi SetLoginArea");
            // Stores the area and group in GHConfig before the request, so GetTicket's areaid uses
            // the chosen area even before the server replies.
            GHConfig.AREA_ID = areaId;
            //注意groupId可能为 null
            GHConfig.GROUP_ID = groupId;
            
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("area", areaId);
            // The user id comes from the login info stored locally by GHLoginLocalData.
            dict.Add("userid", GHLoginLocalData.GetLoginInfo().userid);
            dict.Add("group", groupId);
            GHNetworkManager.Instance.Post(GHRequestConstants.GetSetLoginAreaUrl(), dict, actionResult);
        }
        
        /// <summary>
        /// Sends an empty form through PostSecurity rather than Post.
        /// </summary>
        public static void GetNoBindPlatformList(Action<GHError, GHNotBindPlatformsResponse> actionResult)
        {
            GHDebug.Log("call GHServerApi GetNoBindPlatformList");
            
            Dictionary<string, string> dict = new Dictionary<string, string>();
            GHNetworkManager.Instance.PostSecurity(GHRequestConstants.GetNotBindPlatformList(), dict, actionResult);
        }
        
        /// <summary>
        /// 获取商品配置
        /// </summary>
        /// <param name="actionResult"></param>
        public static void GetProductInfo(Action<GHError, GHProductInfo> actionResult)
        {
            GHDebug.Log("call GHServerApi GetProductInfo");
            
            Dictionary<string, string> dict = new Dictionary<string, string>();
            GHNetworkManager.Instance.Post(GHRequestConstants.GetProductConfigurationUrl(), dict, actionResult);
        }
       
        /// <summary>
        /// 下单 获取OrderId 和AF页面URL
        /// </summary>
        /// <param name="inPa"></param>
        /// <param name="actionResult"></param>
        public static void GetOrderIdAPageUrl(GHOrderModel inPa, Action<GHError, GHGetPayOrderId> actionResult)
        {
            GHDebug.Log("call GHServerApi GetOrderIdAPageUrl");
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // Null order fields become empty strings, so every key is present in the form.
            dict.Add("traceno", inPa.traceno ?? "");
            dict.Add("areaid", inPa.areaid ?? "");
            dict.Add("productid", inPa.productid ?? "");
            // Concatenating with an empty string turns ordertype into its text form, e.g. a value
            // of 2 becomes "2".
            dict.Add("ordertype", inPa.ordertype + "");
            dict.Add("ext", inPa.ext ?? "");
            
            GHNetworkManager.Instance.PostSecurity(GHRequestConstants.GetPayPrepareUrl(), dict, actionResult);
        }
        
        /// <summary>
        /// 考核订单状态
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="actionResult"></param>
        public static void CheckOrderStatus(string orderId, Action<GHError, GHCheckPayResult> actionResult)
        {
            // Queries the status of one order id through the secure post; the id is also written
            // to the log.
            GHDebug.Log("call GHServerApi CheckOrderStatus orderId: " + orderId);
            
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("orderid", orderId);

            GHNetworkManager.Instance.PostSecurity(GHRequestConstants.OrderStatusQueryURL(), dict, actionResult);
        }

        /// <summary>
        /// Requests a code for the fixed scene "sdkQrCodeLogin"; LoopQRLoginCodeStatus sends the
        /// same scene value together with a codeKey.
        /// </summary>
        public static void GetQRLoginCode(Action<GHError, FenreNixQRCodeResponse> actionResult)
        {
            Dictionary<string, string> inParam = new Dictionary<string, string>();
            inParam.Add("scene", "sdkQrCodeLogin");
            GHNetworkManager.Instance.Post(GHRequestConstants.GetQRLoginCode(), inParam, actionResult);
        }

        public static void LoopQRLoginCodeStatus(string codeKey,Action<GHError, FenreNixQRCodeLoginResponse> actionResult)
        {
            Dictionary<string, string> inParam = new Dictionary<string, string>();
            inParam.Add("codeKey", codeKey);
            inParam.Add("scene", "sdkQrCodeLogin");
            GHNetworkManager.Instance.Post(GHRequestConstants.LoopQRLoginCode(), inParam, actionResult);
        }
    }
}
