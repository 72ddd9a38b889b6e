/*
 * Stores login fields in PlayerPrefs under fixed keys. SetLoginInfo writes autokey, userid and
 * ticket; given null, it also clears the bind-phone value and the third-party flag. GetLoginInfo
 * reads the fields back and fills guestId instead of userid when no userid is stored.
 */
using CalvoRix;
using UnityEngine;
 

/// <summary>
/// 用户本地数据
/// </summary>
public class GHLoginLocalData
{
    private static readonly string TAG = "LoginData";

    public static readonly string KEY_LOGIN_GUESTID = "gl_guestid";
    public static readonly string KEY_LOGIN_PHONE = "gl_phone";
    public static readonly string KEY_LOGIN_AUTOKEY = "gl_autokey";
    public static readonly string KEY_LOGIN_USERID = "gl_userid";
    public static readonly string KEY_LOGIN_TICKET = "gl_ticket";
    public static readonly string KEY_LOGIN_BIND_PHONE = "gl_bindphone";

    public static readonly string KEY_IS_SNDAID_THIRD = "gl_isSndaidThird";

    public static void SetLoginInfo(GHLoginSuccessInfo loginInfo)
    {
        if (loginInfo == null)
        {
            // Clearing writes empty strings and 0 instead of deleting keys, so later reads get ""
            // and the autokey length check in StartLogin sees an empty key.
            PlayerPrefs.SetString(KEY_LOGIN_AUTOKEY, "");
            PlayerPrefs.SetString(KEY_LOGIN_USERID, "");
            PlayerPrefs.SetString(KEY_LOGIN_TICKET, "");
            PlayerPrefs.SetString(KEY_LOGIN_BIND_PHONE, "");
            PlayerPrefs.SetInt(KEY_IS_SNDAID_THIRD, 0);
        }
        else
        {
            // A non-null write leaves the guest id, phone and flag keys untouched; null fields
            // become "".
            PlayerPrefs.SetString(KEY_LOGIN_AUTOKEY, loginInfo.autokey ?? "");
            PlayerPrefs.SetString(KEY_LOGIN_USERID, loginInfo.userid ?? "");
            PlayerPrefs.SetString(KEY_LOGIN_TICKET, loginInfo.ticket ?? "");
        }

    }

    public static GHLoginSuccessInfo GetLoginInfo()
    {
        GHLoginSuccessInfo dataInfo = new GHLoginSuccessInfo();
        string userId = PlayerPrefs.GetString(KEY_LOGIN_USERID, "");
        Debug.Log(TAG + " getLoginInfo userId = " + userId);
        // An empty userid means no account is stored. guestId is read from KEY_LOGIN_GUESTID and
        // userid stays null on the returned object.
        if (userId == "")
        {
            //离线数据
            dataInfo.autokey = PlayerPrefs.GetString(KEY_LOGIN_AUTOKEY, "");
            dataInfo.guestId = PlayerPrefs.GetString(KEY_LOGIN_GUESTID, "");
            dataInfo.ticket = PlayerPrefs.GetString(KEY_LOGIN_TICKET, "");
           
            Debug.Log(TAG + " getLoginInfo userId null?= " + dataInfo.userid);
        }
        else
        {
            dataInfo.autokey = PlayerPrefs.GetString(KEY_LOGIN_AUTOKEY, "");
            // Here userid is read from the same key just checked, so it is non-empty.
            dataInfo.userid = PlayerPrefs.GetString(KEY_LOGIN_USERID, "");
            dataInfo.ticket = PlayerPrefs.GetString(KEY_LOGIN_TICKET, "");

            Debug.Log(TAG + " getLoginInfo userId = " + dataInfo.userid);
            
        }

        return dataInfo;
    }
}
