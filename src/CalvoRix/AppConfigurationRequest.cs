/*
 * Defines the data carried by the configuration, agreement and area replies, mostly as plain
 * serializable fields. FenreNixAppConfiguration keeps its detail block as raw JSON text in config
 * and parses it into FenreNixAppConfigurationDetail on the first read of ConfigInfo. That class
 * then decodes its login_type flag string into FenreNixLoginType values on the first read of
 * LoginTypes, using the positions GHConfig.GetLoginTypeBinary writes. Both properties cache what
 * they produce, so later edits to config or login_type go unseen once a result is cached.
 */
using System;
using System.Collections.Generic;

namespace CalvoRix
{
    /// <summary>
    /// status and version are ints that read 0 when unset, and agreements is null unless a list is
    /// supplied.
    /// </summary>
    [Serializable]
    public class GHAgreementVersionAContent
    {
        public string privacyAgreementUrl;
        public string userServiceAgreementUrl;
        public int status = 0;
        public int version;
        public List<GHAgreementDetail> agreements;
    }

    [Serializable]
    public class GHAgreementDetail
    {
        public int type; // 1-用户服务协议; 2-隐私政策
        public string url;
        public string content;
    }


    /// <summary>
    /// Every flag, count and identifier here is a string, so readers compare or parse the text
    /// themselves; unlike its neighbours the class has no Serializable attribute.
    /// </summary>
    public class GHAppConfiguration
    {
        public string display_thirdaccout = "";
        public string greport_log_level = "";
        public string guest_enable = "";
        public string log_level = "";
        public string weibo_appKey = "";

        public string weibo_redirectUrl = "";
        public string weixin_appId = "";
        public string weixin_key = "";
        public string qq_appId = "";
        public string qq_scope = "";
        public string agreementVersion = "1.0.0";

        public string daoyu_download_url = "http://a.download.example/u8000";
        public string show_guest_confirm = "";
        public string voicetip_one = "";
        public string voicetip_two = "";
        public string voicetip_button = "";
        public string login_limit_enable = "";
        public string need_float_window_permission = "";
        public string game_name = "";
        public string brand_logo = "";
        public string brand_name = "";

        public string is_match = "";
        public string new_device_id_server = "";
        /// <summary>
        /// Unlike most fields these two start non-empty, as "1" and "30"; the day count is text and
        /// must be parsed before numeric use.
        /// </summary>
        public string force_show_agreement = "1";
        public string thirdlogin_change_bind_days = "30";

        public string daoyu_clientid = "";
        public string wegame_loginUrl = "";
        public string wegame_clientid = "";
        public string wegame_appid = "";
        public string wegame_companyId = "";

        /// <summary>
        /// No initializer, so both arrays are null until assigned.
        /// </summary>
        public string[] login_button;
        public string[] login_icon;

        /// <summary>
        /// The lower-case name means it does not override object.ToString and runs only when called
        /// by name. The text is headed AppConfigurationResponse, and login_button contributes only
        /// its element count, e.g. login_button='3' for three buttons and empty quotes when the
        /// array is null. login_icon is omitted, and wegame_loginUrl is printed under the label
        /// wegame_redirectUrl.
        /// </summary>
        public string tostring()
        {
            return "AppConfigurationResponse{" +
                   "display_thirdaccout='" + display_thirdaccout + '\'' +
                   ", greport_log_level='" + greport_log_level + '\'' +
                   ", guest_enable='" + guest_enable + '\'' +
                   ", log_level='" + log_level + '\'' +
                   ", weibo_appKey='" + weibo_appKey + '\'' +
                   ", weibo_redirectUrl='" + weibo_redirectUrl + '\'' +
                   ", weixin_appId='" + weixin_appId + '\'' +
                   ", weixin_key='" + weixin_key + '\'' +
                   ", qq_appId='" + qq_appId + '\'' +
                   ", qq_scope='" + qq_scope + '\'' +
                   ", agreementVersion='" + agreementVersion + '\'' +
                   ", daoyu_download_url='" + daoyu_download_url + '\'' +
                   ", show_guest_confirm='" + show_guest_confirm + '\'' +
                   ", voicetip_one='" + voicetip_one + '\'' +
                   ", voicetip_two='" + voicetip_two + '\'' +
                   ", voicetip_button='" + voicetip_button + '\'' +
                   ", login_limit_enable='" + login_limit_enable + '\'' +
                   ", need_float_window_permission='" + need_float_window_permission + '\'' +
                   ", game_name='" + game_name + '\'' +
                   ", brand_logo='" + brand_logo + '\'' +
                   ", brand_name='" + brand_name + '\'' +
                   ", is_match='" + is_match + '\'' +
                   ", new_device_id_server='" + new_device_id_server + '\'' +
                   ", force_show_agreement='" + force_show_agreement + '\'' +
                   ", thirdlogin_change_bind_days='" + thirdlogin_change_bind_days + '\'' +
                   ", daoyu_clientid='" + daoyu_clientid + '\'' +
                   ", wegame_redirectUrl='" + wegame_loginUrl + '\'' +
                   ", wegame_clientid='" + wegame_clientid + '\'' +
                   ", wegame_appid='" + wegame_appid + '\'' +
                   ", wegame_companyId='" + wegame_companyId + '\'' +
                   ", login_button='" + login_button?.Length + '\'' +
                   '}';
        }
    }

    [Serializable]
    public class FenreNixAppConfigurationDetail
    {
        /// <summary>
        /// Positional on/off string decoded by LoginTypes; only the character 1 counts as on.
        /// </summary>
        public string login_type = "";
        public string GooglePlus_Key = "";
        public string GooglePlus_RedirectUri = "";
        public string Facebook_Key = "";
        public string Facebook_RedirectUri = "";
        public string Apple_ClientId = "";
        public string Apple_RedirectUri = "";
        public string Twitter_Key = "";
        public string Twitter_RedirectUri = "";
        public string Line_Key = "";
        public string Line_RedirectUri = "";

        /// <summary>
        /// An empty list here means either not yet decoded or nothing enabled, so it is not treated
        /// as a cache hit.
        /// </summary>
        private List<FenreNixLoginType> m_LoginTypes = new List<FenreNixLoginType>();
        public List<FenreNixLoginType> LoginTypes
        {
            get
            {
                // A non-empty cache is returned as is, so a changed login_type is ignored after
                // the first decode that enabled anything.
                if (m_LoginTypes.Count > 0)
                {
                    return m_LoginTypes;
                }

                // Null or shorter than eight characters returns the empty list instead of letting
                // the Substring calls below throw.
                if (login_type == null || login_type.Length < 8) return m_LoginTypes;

                // Positions: 0 email, 1 Line, 2 Twitter, 4 Apple, 5 Google, 6 Facebook, 7 guest;
                // position 3 and anything after 7 are not read.
                var emailStatus = login_type[..1];
                var lineStatus = login_type.Substring(1, 1);
                var twitterStatus = login_type.Substring(2, 1);
                var appleStatus = login_type.Substring(4, 1);
                var googleStatus = login_type.Substring(5, 1);
                var facebookStatus = login_type.Substring(6, 1);
                var guestStatus = login_type.Substring(7, 1);

                List<FenreNixLoginType> list = new();
                // Types are added in position order; e.g. "11000101" yields Email, Line, Google,
                // Guest.
                if (emailStatus == "1") list.Add(FenreNixLoginType.Email);
                if (lineStatus == "1") list.Add(FenreNixLoginType.Line);
                if (twitterStatus == "1") list.Add(FenreNixLoginType.Twitter);
                if (appleStatus == "1") list.Add(FenreNixLoginType.Apple);
                if (googleStatus == "1") list.Add(FenreNixLoginType.Google);
                if (facebookStatus == "1") list.Add(FenreNixLoginType.Facebook);
                if (guestStatus == "1") list.Add(FenreNixLoginType.Guest);
                m_LoginTypes = list;

                return m_LoginTypes;
            }
        }

        /// <summary>
        /// These switches start true and stay on unless the parsed data sets them false.
        /// </summary>
        public bool emailRegister = true;
        public bool emailResetPwd = true;
        public bool emailPwdLogin = true;
        public bool emailCodeLogin = true;

        public bool qrCodeLogin = true;

        public string brand_name = "";
        public string brand_logo = "";
        public string web_tag_brand_logo = "";
    }

    [Serializable]
    public class FenreNixAppConfiguration
    {
        public string config = "";
        public string message = "";
        public string result = "";

        private FenreNixAppConfigurationDetail m_ConfigInfo;
        public FenreNixAppConfigurationDetail ConfigInfo
        {
            get
            {
                // Parsed once with Unity's JsonUtility and kept while non-null, so later changes
                // to config are not reparsed.
                if (m_ConfigInfo == null)
                {
                    m_ConfigInfo = UnityEngine.JsonUtility.FromJson<FenreNixAppConfigurationDetail>(config);
                }
                return m_ConfigInfo;
            }
        }

        /// <summary>
        /// Also not an override of ToString; it prints the raw config text, not the parsed detail.
        /// </summary>
        public string tostring()
        {
            return "FenreNixAppConfiguration{" +
                   "config='" + config + '\'' +
                   ", message='" + message + '\'' +
                   ", result='" + result + '\'' +
                   '}';
        }
    }


    /// <summary>
    /// 获取区服信息
    /// </summary>
    [Serializable]
    public class GHAreaInfo
    {
        public List<GHAreaInfoDetail> message;
    }

    [Serializable]
    public class GHAreaInfoDetail
    {
        public string area_code;
        public string name;
        public string group_id;
        public string group_name;
    }
}
