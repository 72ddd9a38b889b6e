/*
 * Each public method forwards its arguments to the GHSDK singleton. The SDK callback then fills a
 * fresh result object with the method ID, code, message and any payload, and raises the matching
 * static event. If no handler is subscribed, the result is dropped. Init prepares state before
 * GInit runs: it applies the language, then domains, taken either from an earlier SetDomain call
 * or from a text resource in the app's Resources. The abstract base declares same-named static
 * members with empty bodies.
 */
using System;
using System.Collections.Generic;

namespace CalvoRix
{
    /// <summary>
    /// Static entry points that wrap GHSDK calls and report each result through the matching event
    /// as a FenreNixTBaseRet subtype.
    /// </summary>
    public class FenreNixT : FenreNixTApi
    {
        /// <summary>
        /// Raised from the GInit callback with MethodNameId BASE_INIT; only the code and message
        /// are passed on.
        /// </summary>
        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTBaseRet> InitRetEvent;

        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTGetPrivacyRet> UrlRetEvent;

        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTGetAreaConfigRet> AreaListRetEvent;

        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTGetProductConfigRet> ProductListRetEvent;

        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTBaseRet> PayRetEvent;

        /// <summary>
        /// SDK version
        /// </summary>
        public static string SDK_VERSION
        {
            get { return "V2.2.5.0"; }
        }

        /// <summary>
        /// Reads and writes the global GHConfig flag, so setting it here changes debug behaviour
        /// for all code that reads GH_DEBUG_ON.
        /// </summary>
        public static bool IsDebug
        {
            get { return GHConfig.GH_DEBUG_ON; }
            set { GHConfig.GH_DEBUG_ON = value;}
        }
        public static string CurrentLang
        {
            get { return GHConfig.CURRENT_LANGUAGE; }
        }

        /// <summary>
        /// Set to true by SetDomain and never reset in this class; once true, every later Init
        /// skips the resource file and keeps the domains given to SetDomain.
        /// </summary>
        public static bool ApiSetDomain = false;

        /// <summary>
        /// Change console output language
        /// </summary>
        public static void SetLanguage(string language)
        {
            GHSDK.Instance.GSetGameLanguage(language);
        }

        /// <summary>
        /// Empty arguments keep the current domain. For example, SetDomain(payUrl: "x") replaces
        /// only the pay domain. Calling it before Init also makes Init skip the resource file.
        /// </summary>
        public static void SetDomain(string baseUrl = "", string payUrl = "", string logUrl = "", string webUrl = "")
        {
            ApiSetDomain = true;
            SetLocDomain(baseUrl, payUrl, logUrl, webUrl);
        }

        /// <summary>
        /// Each non-empty argument overwrites the matching global domain in GHRequestConstants, and
        /// null or "" leaves it unchanged. All four arguments are logged, including the empty ones.
        /// </summary>
        static void SetLocDomain(string baseUrl = "", string payUrl = "", string logUrl = "", string webUrl = "")
        {
            if(!string.IsNullOrEmpty(baseUrl))
            {
                GHRequestConstants.GH_INTERNATIONAL_DOMAIN = baseUrl;
            }
            if(!string.IsNullOrEmpty(payUrl))
            {
                GHRequestConstants.GH_INTERNATIONAL_PAY_DOMAIN = payUrl;
            }
            if(!string.IsNullOrEmpty(logUrl))
            {
                GHRequestConstants.GH_INTERNATIONAL_LOG_DOMAIN = logUrl;
            }
            if(!string.IsNullOrEmpty(webUrl))
            {
                GHRequestConstants.GH_INTERNATIONAL_WEB_LOGIN_DOMAIN = webUrl;
            }

            GHDebug.Log("-----setLocDomain-----");
            GHDebug.Log("baseUrl: " + baseUrl);
            GHDebug.Log("payUrl: " + payUrl);
            GHDebug.Log("logUrl: " + logUrl);
            GHDebug.Log("webUrl: " + webUrl);
        }

        /// <summary>
        /// Loads the dataConfig text resource only when SetDomain has not been called, and parses
        /// it as KEY=value lines.
        /// </summary>
        static void ReadLocDomain()
        {
            if(ApiSetDomain)
            {
                GHDebug.Log("域名配置已经通过GHomeTApi中的SetDomain()方法来设置，将以SetDomain接口配置为准");
            }
            else
            {
                try
                {
                    string baseUrl = "";
                    string payUrl = "";
                    string webUrl = "";
                    string logUrl = "";
                    // If the resource is missing or is not a TextAsset, config is null and reading
                    // config.text throws. The catch below turns that into a log entry and leaves
                    // the domains unchanged.
                    var config = UnityEngine.Resources.Load("FenreNixInternationalConfigData/Data/dataConfig") as UnityEngine.TextAsset;
                    // Regex alternation is tried left to right, so a "\r\n" ending matches "\r"
                    // and then "\n" as two separate splits and leaves an empty entry between them.
                    // Empty entries match no prefix and are ignored.
                    string[] sArray = System.Text.RegularExpressions.Regex.Split(config.text, "\n|\r|\r\n");
                    // Every line is tested against all four keys, and a later line with the same
                    // key replaces an earlier value. A key that never appears stays "", which
                    // SetLocDomain then skips.
                    foreach (string p in sArray)
                    {
                        if (p.StartsWith("BaseURL="))
                        {
                            baseUrl = p.Replace("BaseURL=", "");
                        }
                        if (p.StartsWith("PayURL="))
                        {
                            payUrl = p.Replace("PayURL=", "");
                        }
                        if (p.StartsWith("WebURL="))
                        {
                            webUrl = p.Replace("WebURL=", "");
                        }
                        if (p.StartsWith("LogURL="))
                        {
                            logUrl = p.Replace("LogURL=", "");
                        }
                    }
                    GHDebug.Log("读取本地域名配置成功");
                    SetLocDomain(baseUrl, payUrl, logUrl, webUrl);
                }
                catch
                {
                    GHDebug.Log("读取本地域名配置出错，请检查文件路径是否正确，如果您不需要自定义域名，忽略此警告");
                }
            }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public static void Init(string appId)
        {
            // Language and domains are applied before GInit is called, so that call starts with
            // the configured settings in place.
            SetLanguage(GHConfig.CURRENT_LANGUAGE);
            //从本地配置文件读取域名信息(如果需要自定义域名)
            ReadLocDomain();
            GHSDK.Instance.GInit(appId, (int code, string msg, Dictionary<string, string> data) =>
            {
                FenreNixTBaseRet baseRet = new FenreNixTBaseRet();
                baseRet.MethodNameId = FenreNixTMethodNameID.BASE_INIT;
                baseRet.RetCode = code;
                baseRet.RetMsg = msg;

                InitRetEvent?.Invoke(baseRet);
            });
        }

        /// <summary>
        /// Set game area
        /// </summary>
        public static void SetLoginArea(string areaId, string groupId)
        {
            GHSDK.Instance.GSetLoginArea(areaId, groupId);
        }

        /// <summary>
        /// Get agreement url
        /// </summary>
        /// <returns>class FenreNixTGetPrivacyRet</returns>
        public static void GetAgreementUrl()
        {
            // When dicData is not null, both keys must be present: the indexer throws
            // KeyNotFoundException for a missing key, and UrlRetEvent is then not raised. Note
            // that the key read is "servicerAgreementUrl".
            GHSDK.Instance.GGetAgreementUrl((int code, string msg, Dictionary<string, string> dicData) =>
            {
                FenreNixTGetPrivacyRet getPrivacyRet = new FenreNixTGetPrivacyRet();
                getPrivacyRet.MethodNameId = FenreNixTMethodNameID.GET_AGREEMENT_URL;
                getPrivacyRet.RetCode = code;
                getPrivacyRet.RetMsg = msg;
                // When dicData is null, both URL fields stay null, but the event is still raised
                // with the code and message.
                if (dicData != null)
                {
                    getPrivacyRet.serviceAgreementUrl = dicData["servicerAgreementUrl"];
                    getPrivacyRet.privacyPolicyUrl = dicData["privacyPolicyUrl"];
                }

                UrlRetEvent?.Invoke(getPrivacyRet);
            });
        }

        /// <summary>
        /// Get area config
        /// </summary>
        /// <returns>class FenreNixTGetAreaConfigRet</returns>
        public static void GetAreaConfig()
        {
            // The SDK's list is assigned by reference, so subscribers receive the same instance
            // the SDK passed in. A null list leaves areaList null.
            GHSDK.Instance.GGetAreas((int code, string msg, List<GHAreaInfoDetail> dicData) =>
            {
                FenreNixTGetAreaConfigRet getAreaConfigRet = new FenreNixTGetAreaConfigRet();
                getAreaConfigRet.MethodNameId = FenreNixTMethodNameID.GET_AREA_CONFIG_LIST;
                getAreaConfigRet.RetCode = code;
                getAreaConfigRet.RetMsg = msg;
                if (dicData != null)
                {
                    getAreaConfigRet.areaList = dicData;
                }

                AreaListRetEvent?.Invoke(getAreaConfigRet);
            });
        }

        /// <summary>
        /// Get product config
        /// </summary>
        /// <returns>class FenreNixTGetProductConfigRet</returns>
        public static void GetProductConfig()
        {
            // The same pattern as GetAreaConfig: the product list is passed on as is and stays
            // null when the SDK supplies none.
            GHSDK.Instance.GGetProducts((int code, string msg, List<GHProductInfoDetail> data) =>
            {
                FenreNixTGetProductConfigRet getProductConfigRet = new FenreNixTGetProductConfigRet();
                getProductConfigRet.MethodNameId = FenreNixTMethodNameID.GET_PRODUCT_CONFIG_LIST;
                getProductConfigRet.RetCode = code;
                getProductConfigRet.RetMsg = msg;
                if (data != null)
                {
                    getProductConfigRet.productList = data;
                }

                ProductListRetEvent?.Invoke(getProductConfigRet);
            });
        }

        /// <summary>
        /// Pay by web
        /// </summary>
        public static void Pay(string orderId, string groupId, string areaId, string productId, string extend)
        {
            // Only the code and message reach PayRetEvent; the callback's dictionary is not read.
            GHSDK.Instance.GPay(orderId, groupId, areaId, productId, extend, (int code, string msg, Dictionary<string, string> dicData) =>
            {
                FenreNixTBaseRet baseRet = new FenreNixTBaseRet();
                baseRet.MethodNameId = FenreNixTMethodNameID.PAY_WEB_PAY;
                baseRet.RetCode = code;
                baseRet.RetMsg = msg;

                PayRetEvent?.Invoke(baseRet);
            });
        }

    }

    /// <summary>
    /// Static members here are hidden by FenreNixT's members with the same names, not overridden, so
    /// callers must name FenreNixT to reach the real behaviour.
    /// </summary>
    public abstract class FenreNixTApi
    {
        /// <summary>
        /// SDK version
        /// </summary>
        public static string SDK_VERSION { get; }

        /// <summary>
        /// A separate event from FenreNixT.InitRetEvent; handlers added here are never raised by
        /// FenreNixT.Init.
        /// </summary>
        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTBaseRet> InitRetEvent;

        /// <summary>
        /// Empty body. A call made through FenreNixTApi changes no domain and leaves
        /// FenreNixT.ApiSetDomain false.
        /// </summary>
        public static void SetDomain(string baseUrl = "", string payUrl = "", string logUrl = "", string webUrl = "")
        {
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public static void Init(string appId)
        {
        }

        public static void SetLanguage(string language)
        {
        }

        /// <summary>
        /// A getter-only static auto-property that is never assigned, so it always reads null;
        /// FenreNixT.CurrentLang reads GHConfig instead.
        /// </summary>
        public static string CurrentLang { get; }

        /// <summary>
        /// Set game area
        /// </summary>
        public static void SetLoginArea(string areaId, string groupId)
        {
        }

        /// <summary>
        /// Like InitRetEvent here, this event and the area, product and pay events below are never
        /// raised by FenreNixT, which declares its own.
        /// </summary>
        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTGetPrivacyRet> UrlRetEvent;

        /// <summary>
        /// Get agreement url
        /// </summary>
        public static void GetAgreementUrl()
        {
        }

        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTGetAreaConfigRet> AreaListRetEvent;

        /// <summary>
        /// Get area config
        /// </summary>
        public static void GetAreaConfig()
        {
        }

        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTGetProductConfigRet> ProductListRetEvent;

        /// <summary>
        /// Get product config
        /// </summary>
        public static void GetProductConfig()
        {
        }

        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTBaseRet> PayRetEvent;

        /// <summary>
        /// Pay by web
        /// </summary>
        public static void Pay(string orderId, string groupId, string areaId, string productId, string extend)
        {
        }

        /// <summary>
        /// A separate field from FenreNixT.IsDebug, which reads and writes GHConfig instead.
        /// </summary>
        public static bool IsDebug = false;
    }
}
