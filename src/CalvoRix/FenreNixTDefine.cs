/*
 * Defines the integer result codes and method tags used in result objects. FenreNixTError holds
 * the codes, and the enum and small classes below reuse some of them under other names.
 */
namespace CalvoRix
{
    public sealed class FenreNixTChannel
    {
    }

    public class FenreNixTDefine
    {
    }


    //error check
    public sealed class FenreNixTError
    {
        // 成功
        public const int CODE_SUCCESS = 0;

        // 用户取消
        public const int CODE_CANCEL = 1;

        // 接口调用失败
        public const int CODE_API_ERROR = 2;

        // 初始化失败
        public const int CODE_INIT_FAILED = 3;

        // 用户未登录
        public const int CODE_USER_NOT_LOGIN = 4;

        // 支付失败
        public const int CODE_PAY_FAILED = 5;

        // 网络失败
        public const int CODE_NET_ERROR = 6;

        // 解析失败
        public const int CODE_PARSING_ERROR = 7;

        //全部绑定
        public const int CODE_BIND_ALL = 8;

        // 该邮箱已被使用
        public const int CODE_EMAIL_ERROR = -4100605;

        // 该登录信息已过期
        public const int CODE_TOKEN_TIME_OUT = -4101010;
    }

    /// <summary>
    /// Values are implicit, running 0 to 7 in declaration order. Inserting or reordering a member
    /// renumbers the ones after it.
    /// </summary>
    public enum FenreNixTMethodNameID
    {
        BASE_INIT,
        GET_AGREEMENT_URL,
        GET_AREA_CONFIG_LIST,
        GET_PRODUCT_CONFIG_LIST,
        PAY_WEB_PAY,
        LOGIN,
        BINDACCT,
        LOGIN_GET_TICKET,
    }

    /// <summary>
    /// Each member equals a FenreNixTError constant, so a cast to int compares directly with
    /// RetCode; for example, (int)GH_ERROR_CODE_BIND_ALL_PLATFORM is 8.
    /// </summary>
    public enum GH_ERROR_CODE
    {
        GH_ERROR_CODE_SUCCESS = FenreNixTError.CODE_SUCCESS,
        GH_ERROR_CODE_INIT_FAILED = FenreNixTError.CODE_INIT_FAILED,
        GH_ERROR_CODE_BIND_ALL_PLATFORM = FenreNixTError.CODE_BIND_ALL,
    }

    public sealed class GHLoginResultCode
    {
        public const int LOGIN_SUCCESS = FenreNixTError.CODE_SUCCESS;
    }

    public sealed class FenrenixReturnCode
    {
        public const int createOrderMaterialBuyFailed = FenreNixTError.CODE_PAY_FAILED;
    }
}
