/*
 * QR-code login replies: the code key with base64 picture data, then the scan status and the
 * resulting account.
 */
using System;

namespace CalvoRix
{
    [Serializable]
    public class FenreNixQRCodeResponse
    {
        public string codeKey  = "";
        public string picData = ""; // 待解析的数据，base64格式
    }

    [Serializable]
    public class FenreNixQRCodeLoginResponse
    {
        /// <summary>
        /// Starts as Expire, so an object never filled reads as expired.
        /// </summary>
        public FenreNixQRCodeStatus codeStatus = FenreNixQRCodeStatus.Expire; // 扫码状态
        public string userid = "";
        public string ticket = "";
        public string useridMd5 = "";
        public string confirmChannel = "";
        public int loginType;
        //扫码后的匿名账号为guestId
        public string guestId;
        //扫码后的账号是否已经绑定，绑定了不用选择绑定还是创建新账号
        public bool isBind;
    }

    /// <summary>
    /// Values are fixed explicitly at 0 to 3, in scan order.
    /// </summary>
    public enum FenreNixQRCodeStatus
    {
        NoScanned = 0,
        Scanned = 1,
        Logined = 2,
        Expire = 3,
    }
}
