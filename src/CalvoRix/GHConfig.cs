/*
 * Process-wide settings held in static fields: app and area identifiers, agreement URLs, key name
 * strings, the current language and a configuration detail object, all open to reassignment at
 * runtime. GetLoginTypeBinary maps a login type to the flag string layout that
 * FenreNixAppConfigurationDetail.LoginTypes decodes.
 */
namespace CalvoRix
{
    public class GHConfig
    {
        public const string GH_VERSION = "2.2.5.0";
        public static bool GH_DEBUG_ON = false;
        public static string APP_ID = "";
        /** 隐私协议 */
        public static string INTERNATIONAL_PRIVACY_URL = "";
        /** 服务协议 */
        public static string INTERNATIONAL_SERVICE_URL = "";

        public static string KEY_AGREEMENT_URL_PRIVACY = "ghinternational_key_url_agreement_privacy";
        public static string KEY_AGREEMENT_URL_SERVICE = "ghinternational_key_url_agreement_service";
        public static string KEY_AGREEMENT_CONTENT_ALL = "ghinternational_key_url_agreement_all";
        public const string KEY_AGREEMENT_CHECKBOX_SELECTED = "gh_agreement_checkbox_selected";

        public static string KEY_LAST_LOGIN_TYPE = "ghinternational_key_last_login_type";

        public static string MEM_DEVICE_ID_SERVER = "";
        public static string[] LOGIN_TYPES = new string[] { };
        public static FenreNixAppConfigurationDetail APP_CONFIGUR_INFO = new FenreNixAppConfigurationDetail();

        public static readonly string KEY_G_INTERNATIONAL_DOMAIN = "gh_key_international_domain";

        public static string AREA_ID = "";
        public static string GROUP_ID = "";
        public static string FLOW_ID = "";

        /// <summary>
        /// Computed on each read, so it follows later changes to APP_ID; with APP_ID 123 it yields
        /// ghomeinternationalsdk#123.
        /// </summary>
        public static string UE_APP_ID { get => "ghomeinternationalsdk#" + APP_ID; }

        /// <summary>
        /// Language tag inserted into the web page URLs built by GHRequestConstants.
        /// </summary>
        public static string CURRENT_LANGUAGE = "zh-CN";

        /// <summary>
        /// 获行渠道标识指定字节数据
        /// </summary>
        /// <param name="loginType"></param>
        /// <returns></returns>
        public static string GetLoginTypeBinary(FenreNixLoginType loginType)
        {
            // Each result holds a single 1 at the position LoginTypes reads for that type, e.g.
            // Google gives 00000100 with the 1 at position 5; no type uses position 3, and any
            // other value returns an empty string.
            switch (loginType)
            {
                case FenreNixLoginType.Email:
                    return "10000000";
                case FenreNixLoginType.Line:
                    return "01000000";
                case FenreNixLoginType.Twitter:
                    return "00100000";
                case FenreNixLoginType.Apple:
                    return "00001000";
                case FenreNixLoginType.Google:
                    return "00000100";
                case FenreNixLoginType.Facebook:
                    return "00000010";
                case FenreNixLoginType.Guest:
                    return "00000001";
            }
            return "";
        }
    }
}
