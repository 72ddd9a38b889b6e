/*
 * Holds the result types passed to FenreNixT event handlers. FenreNixTBaseRet carries the method
 * tag, code and message, and the subclasses add login fields, agreement URLs, or area and product
 * lists. FenreNixTLanguage gathers language code strings.
 */
using System.Collections.Generic;

namespace CalvoRix
{
    /// <summary>
    /// RetCode uses the FenreNixTError values, where 0 means success.
    /// </summary>
    public class FenreNixTBaseRet
    {
        public FenreNixTMethodNameID MethodNameId;
        public int RetCode;
        public string RetMsg;
        /// <summary>
        /// ThirdCode, ThirdMsg and ExtraJson are not set by any FenreNixT method shown, so in those
        /// results they keep their defaults of 0 and null.
        /// </summary>
        public int ThirdCode;
        public string ThirdMsg;
        public string ExtraJson;
    }

    public class FenreNixTLoginRet : FenreNixTBaseRet
    {
        public string userid;
        public int loginType;
        public string ticket;
        public string autokey;
        public bool isBind;
        public bool isGuest;

        public string confirmChannel;
    }

    public class FenreNixTGetPrivacyRet : FenreNixTBaseRet
    {
        /// <summary>
        /// Both URLs stay null when the SDK returns no data dictionary.
        /// </summary>
        public string serviceAgreementUrl;
        public string privacyPolicyUrl;
    }

    public class FenreNixTGetAreaConfigRet : FenreNixTBaseRet
    {
        public List<GHAreaInfoDetail> areaList;
    }

    public class FenreNixTGetProductConfigRet : FenreNixTBaseRet
    {
        public List<GHProductInfoDetail> productList;
    }

    public sealed class FenreNixTLanguage
    {
        /// <summary>
        /// These values are plain strings, e.g. "zh-CN", suitable for FenreNixT.SetLanguage, which
        /// takes a string.
        /// </summary>
        public const string EN = "en";         //English
        public const string ZH_CN = "zh-CN";   //简体中文
        public const string ZH_TW = "zh-TW";   //繁体中文
        public const string KO = "ko";         //한글
        public const string JA = "ja";         //日本語
        public const string TH = "th";         //ไทย
        public const string PT = "pt";         //Português
        public const string ID = "id";     //BahasaIndonesia
        public const string IT = "it";	   //Italiano
        public const string FR = "fr";	   //Français
        public const string DE = "de";	   //Deutsch
    }
}
