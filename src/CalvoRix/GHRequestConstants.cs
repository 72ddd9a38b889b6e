/*
 * Builds every request address by appending a path to one of the static domain fields, read at
 * call time, so reassigning a domain redirects all later requests built here. Account, login,
 * binding, area and configuration endpoints use the main domain, the two payment endpoints use the
 * pay domain, and the browser pages use the web-login domain. The page methods add platform and
 * language query values taken from GHConfig and, except for the captcha page, the app id.
 */
namespace CalvoRix
{
    public class GHRequestConstants
    {
        // 海外sdk域名
        public static string GH_INTERNATIONAL_DOMAIN = "https://abroad-sin.platform.example";

        /// <summary>
        /// Read only by GetPayPrepareUrl and OrderStatusQueryURL; every other method here uses the
        /// main or web-login domain.
        /// </summary>
        public static string GH_INTERNATIONAL_PAY_DOMAIN = "https://abroad-sin-pay.platform.example";

        // 日志域名
        public static string GH_INTERNATIONAL_LOG_DOMAIN = "https://reportsk-gg.log.example";
        
        // 海外wlogin域名
        public static string GH_INTERNATIONAL_WEB_LOGIN_DOMAIN = "https://abroad-sin-wlogin.platform.example";

        public static string GetAgreementUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/agreement/user";
        }

        public static string GetPayPrepareUrl()
        {
            return GH_INTERNATIONAL_PAY_DOMAIN + "/pay/payprepare";
        }

        /// <summary>
        /// 主动获取游戏配置
        /// </summary>
        public static string GetClientConfig()
        {
            return GH_INTERNATIONAL_DOMAIN + "/fh/basic/getClientConfig";
        }

        public static string GetAutoLoginUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/fh/account/loginauto";
        }

        /// <summary>
        /// This and the Apple and Line methods below are API endpoints on the main domain; the
        /// browser pages for the same providers come from the web-login methods further down.
        /// </summary>
        public static string GetTwitterLoginUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/twitterlogin";
        }

        public static string GetAppleLoginUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/appleidlogin";
        }

        public static string GetLineLoginUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/linelogin";
        }

        /// <summary>
        /// Separate endpoint from EmailPwdLogin although both sit in the same account path group.
        /// </summary>
        public static string GetLoginUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/nationlogin";
        }

        /// <summary>
        /// The language and app id are read from GHConfig at call time and inserted without
        /// escaping, so they must already be URL-safe text; e.g. language zh-CN and app id 123 end
        /// the URL with lang=zh-CN&amp;appId=123.
        /// </summary>
        public static string GetTwitterLoginWebUrl()
        {
            return GH_INTERNATIONAL_WEB_LOGIN_DOMAIN + "/login/webview/twitter?platform=3&lang=" + GHConfig.CURRENT_LANGUAGE
                                                     + "&appId=" + GHConfig.APP_ID;
        }

        /// <summary>
        /// Same layout as the Twitter page with only the provider segment changed; the Line, Google
        /// and Apple pages follow it too.
        /// </summary>
        public static string GetFacebookLoginWebUrl()
        {
            return GH_INTERNATIONAL_WEB_LOGIN_DOMAIN + "/login/webview/facebook?platform=3&lang=" + GHConfig.CURRENT_LANGUAGE
                                                     + "&appId=" + GHConfig.APP_ID;
        }

        public static string GetLineLoginWebUrl()
        {
            return GH_INTERNATIONAL_WEB_LOGIN_DOMAIN + "/login/webview/line?platform=3&lang=" + GHConfig.CURRENT_LANGUAGE
                                                     + "&appId=" + GHConfig.APP_ID;
        }

        public static string GetGoogleLoginWebUrl()
        {
            return GH_INTERNATIONAL_WEB_LOGIN_DOMAIN + "/login/webview/google?platform=3&lang=" + GHConfig.CURRENT_LANGUAGE
                                                     + "&appId=" + GHConfig.APP_ID;
        }

        public static string GetAppleLoginWebUrl()
        {
            return GH_INTERNATIONAL_WEB_LOGIN_DOMAIN + "/login/webview/apple?platform=3&lang=" + GHConfig.CURRENT_LANGUAGE
                                                     + "&appId=" + GHConfig.APP_ID;
        }

        /// <summary>
        /// Register and reset-password pages share one path and differ only in the action query
        /// value.
        /// </summary>
        public static string GetEmailRegisterWebUrl()
        {
            return GH_INTERNATIONAL_WEB_LOGIN_DOMAIN + "/login?platform=3&action=webRegister&lang=" + GHConfig.CURRENT_LANGUAGE
                                                     + "&appId=" + GHConfig.APP_ID;
        }

        public static string GetEmailResetPwdWebUrl()
        {
            return GH_INTERNATIONAL_WEB_LOGIN_DOMAIN + "/login?platform=3&action=webResetPassword&lang=" + GHConfig.CURRENT_LANGUAGE
                                                     + "&appId=" + GHConfig.APP_ID;
        }

        /// <summary>
        /// The returned string ends with an empty captchaParams value, so the caller appends that
        /// value itself; this page passes platform 0 instead of 3 and carries no app id.
        /// </summary>
        public static string GetWebCaptchaUrl()
        {
            return GH_INTERNATIONAL_WEB_LOGIN_DOMAIN + "/captcha?platform=0&lang=" + GHConfig.CURRENT_LANGUAGE + "&captchaParams=";
        }

        /// <summary>
        /// Email code endpoints sit in the basic path group, while email login, register and
        /// password reset below are in the account group.
        /// </summary>
        public static string GetEmailInitUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/basic/email/init";
        }

        public static string EmailSendSmsCode()
        {
            return GH_INTERNATIONAL_DOMAIN + "/basic/email/sendCode";
        }

        /// <summary>
        /// A separate endpoint from EmailSendSmsCode; the caller decides which of the two to
        /// request.
        /// </summary>
        public static string EmailPicCheckSendSmsCode()
        {
            return GH_INTERNATIONAL_DOMAIN + "/basic/email/picCheckSendCode";
        }


        public static string ResetEmailPwd()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/resetPassword";
        }

        public static string EmailSmsLogin()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/emailLogin";
        }

        public static string EmailAcctRegister()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/register";
        }

        public static string EmailPwdLogin()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/login";
        }

        /// <summary>
        /// Likewise separate from EmailPwdLogin, with the choice left to the caller.
        /// </summary>
        public static string EmailPicCheckPwdLogin()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/picChecklogin";
        }

        /// <summary>
        /// 获取区服配置
        /// </summary>
        public static string GetAreaConfigurationUrl()
        {
            // Area list and login area calls share the path group used by the client configuration
            // request.
            return GH_INTERNATIONAL_DOMAIN + "/fh/basic/getarealist";
        }

        public static string GetSetLoginAreaUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/fh/basic/loginarea";
        }

        public static string GetTicketUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/fh/open/getticket";
        }

        /// <summary>
        /// 获取平台配置
        /// </summary>
        public static string GetProductConfigurationUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/fh/basic/getProductList";
        }

        /// <summary>
        /// 获取未绑定账号
        /// </summary>
        /// <returns></returns>
        public static string GetNotBindPlatformList()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/queryUnbindCompanyIds";
        }

        /// <summary>
        /// 获取Google账户绑定url
        /// </summary>
        /// <returns></returns>
        public static string GetGoogleBindUrl()
        {
            // Each provider has its own bind method on the main domain; the Google and Facebook
            // paths use a different naming style from the others below.
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/nationgooglebind";
        }

        /// <summary>
        /// 获取FB账户绑定url
        /// </summary>
        /// <returns></returns>
        public static string GetFBBindUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/nationfacebookbind";
        }

        public static string GetTwitterBindUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/twitterBind";
        }

        public static string GetLineBindUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/lineBind";
        }

        public static string GetAppleBindUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/appleIdBind";
        }

        public static string GetEmailBindUrl()
        {
            return GH_INTERNATIONAL_DOMAIN + "/nation/account/emailBind";
        }

        public static string OrderStatusQueryURL()
        {
            return GH_INTERNATIONAL_PAY_DOMAIN + "/pay/orderStatusQuery";
        }

        /// <summary>
        /// GHQRShowManager posts to its own fixed addresses rather than these two, so changing them
        /// does not affect that class.
        /// </summary>
        public static string GetQRLoginCode()
        {
            return GH_INTERNATIONAL_DOMAIN + "/web/qrcode/get";
        }

        public static string LoopQRLoginCode()
        {
            return GH_INTERNATIONAL_DOMAIN + "/web/qrcode/login";
        }
    }
}
