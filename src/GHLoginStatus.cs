/// <summary>
/// 登陆状态机,不同state跳转对应的page
/// </summary>
public class GHLoginStatus
{
    /// <summary>
    /// Values 0 to 3 are general outcomes, the 100s name login pages, the 200s guest-upgrade states
    /// and 301 a payment step. Because these are static readonly rather than const, they cannot
    /// serve as switch case labels and must be compared with ==.
    /// </summary>
    public static readonly int LOGIN_INIT = 0;
    public static readonly int LOGIN_CANCEL = 1;
    public static readonly int LOGIN_DONE = 2;
    public static readonly int LOGIN_UNKNOWN = 3;
    public static readonly int LOGIN_SELECTMODE = 100;
    public static readonly int LOGIN_SMS = 101;
    public static readonly int LOGIN_PASSWORD = 102;
    public static readonly int LOGIN_EXTENDACCLOGIN = 103;
    public static readonly int LOGIN_SETPASSWORD = 104;
    public static readonly int LOGIN_FILLREALINFO = 105;
    public static readonly int LOGIN_ACTIVE = 106;
    public static readonly int LOGIN_GUEST = 107;
    public static readonly int LOGIN_RESETPASSWORD = 109;
    public static readonly int LOGIN_RESETPASSWORDINIT = 110;
    public static readonly int LOGIN_RESETPASSWORDSMS = 111;
    public static readonly int LOGIN_QUICKLOGIN = 112;
    public static readonly int LOGIN_PAY_GUEST_GRADE = 113;
    public static readonly int LOGIN_QUICK_GUEST = 114;
    public static readonly int LOGIN_BIND_PHONE = 115;

    public static readonly int LOGIN_REALINFO_BIND_PHONE = 116;

    public static readonly int GUEST_UPGRADE_MODIFYDESC = 201;
    public static readonly int GUEST_UPGRADE_EXTEND_SUCCESS = 202;
    public static readonly int GUEST_UPGRADE_DIRECT_SUCCESS = 203;
    public static readonly int GUEST_UPGRADE_CANCEL = 204;

    public static readonly int PAY_FILLREALINFO = 301;
}
