using UnityEngine;

namespace CalvoRix
{
    /// <summary>
    /// : EmailMobileLoginConstants 
    /// 用于管理ghome相关 login service 所使用的常量
    /// </summary>
    public sealed class LoginConstants
    {
        /** 客户端与服务器约定，支持的第三方登录渠道的companyId */
        public static readonly string COMPANY_ID_LINE = "506";
        /// <summary>
        /// Channel ids agreed with the server; they must match its values exactly.
        /// </summary>
        public static readonly string COMPANY_ID_TWITTER = "505";
        public static readonly string COMPANY_ID_GOOGLE = "502";
        public static readonly string COMPANY_ID_APPLE = "504";
        public static readonly string COMPANY_ID_FACEBOOK = "503";
        public static readonly string COMPANY_ID_EMAIL = "588";
        /// <summary>
        /// These login method numbers are a separate scale from loginType in FenreNixTLogin, where 0
        /// marks a guest.
        /// </summary>
        public static readonly int LOGIN_METHOD_UNLOGIN = 0;
        public static readonly int LOGIN_METHOD_AUTOLOGIN = 1;
        public static readonly int LOGIN_METHOD_QUICKLOGIN = 2;
        public static readonly int LOGIN_METHOD_SMS = 3;
        public static readonly int LOGIN_METHOD_PASSWORD = 4;
        public static readonly int LOGIN_METHOD_RESETPASSWORD = 5;
        public static readonly int LOGIN_METHOD_GUEST = 6;
        public static readonly int LOGIN_METHOD_EXTEND = 7;
        public static readonly int LOGIN_METHOD_THIRD = 8;
        public static readonly int LOGIN_METHOD_GUESTUPGRADE = 9;//游客账户升级
        
    }
}
