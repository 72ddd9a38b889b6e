/*
 * Starts and ends a login session. StartLogin creates a new flow ID, then either tries auto-login
 * with a stored autokey or opens the home login dialog. On success, either path saves the login
 * data through GHLoginLocalData before passing code, message and data to the caller's callback.
 * GoLogout clears the memory copy, the stored info and the handshake token.
 */
using CalvoRix;
using UnityEngine;
using UnityEngine.UI;
using System;
using CalvoRix.Networking;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// 账户Session管理类
/// 主要负责游戏初始化登录、以及退出登录逻辑
/// </summary>
public class GHLoginController : MonoBehaviour
{
    private static GHLoginController mInstance;
    public static GHLoginController Instance {
        get
        {
            // On first access this creates a GameObject with the component; later accesses return
            // that instance while it exists.
            if (mInstance == null)
            {
                GameObject curObject = new GameObject("GHLoginController");
                mInstance = curObject.AddComponent<GHLoginController>();
            }
            return mInstance;
        }
    }

    private readonly string TAG = "GHLoginController";
    private GHLoginDataMem mLogindataMem = new GHLoginDataMem();
    private GameObject mHomeLoginPage;

    //登出
    public void GoLogout()
    {
        mLogindataMem.loginData = null;
        GHLoginLocalData.SetLoginInfo(null);

        //初始化token
        GHShakeHand.Instance.Token = null;
    }

    public void StartLogin(GCallback gCallback)
    {
        //生成flowID
        GHConfig.FLOW_ID = Guid.NewGuid().ToString();

        GHLoginSuccessInfo tmpLoginInfo = GHLoginLocalData.GetLoginInfo();
        // GetLoginInfo returns "" rather than null for a missing key, so the length check decides.
        // An empty autokey leads to the dialog.
        if (tmpLoginInfo.autokey != null && tmpLoginInfo.autokey.Length > 0)
        {
            GHServerApi.AutoLogin(tmpLoginInfo.autokey, tmpLoginInfo.userid,
                (GHError error, GHLoginSuccessInfo da) =>
                {
                    if (error.code == 0)
                    {
                        GHLoginLocalData.SetLoginInfo(da);
                        gCallback?.Invoke((int)error.code, error.msg, da.ToDictionary());

                    }
                    else
                    {
                        // A failed auto-login clears the stored info, so the next StartLogin opens
                        // the dialog instead of retrying the same key. The callback gets an empty
                        // dictionary.
                        mLogindataMem.loginData = null;
                        GHLoginLocalData.SetLoginInfo(null);
                        gCallback?.Invoke((int)error.code, error.msg, new Dictionary<string, string>());
                    }
                });

        }
        else
        {
            // Prevents a second dialog while one exists. A destroyed page compares equal to null
            // in Unity, so a new dialog can open after the old one closes.
            if (mHomeLoginPage == null)
            {
                mHomeLoginPage = GHFlowManager.Instance.ShowHomeLoginDlg(
                    (code, msg, data) =>
                    {
                        if (code == 0)
                        {
                            GHLoginSuccessInfo dataInfo = new GHLoginSuccessInfo();
                            string strAuto = null;
                            // Only autokey and userid are copied; a missing key leaves its field
                            // null, which SetLoginInfo stores as "". The callback gets every code,
                            // with the data unchanged.
                            if (data.TryGetValue("autokey", out strAuto))
                            {
                                dataInfo.autokey = strAuto;
                            }

                            string strUserId = null;
                            if (data.TryGetValue("userid", out strUserId))
                            {
                                dataInfo.userid = strUserId;
                            }

                            mLogindataMem.loginData = dataInfo;
                            GHLoginLocalData.SetLoginInfo(mLogindataMem.loginData);
                        }
                        gCallback?.Invoke(code, msg, data);
                    }
                );
            }
        }

    }

}

public class GHLoginDataMem
{

    public GHLoginSuccessInfo loginData = null;

    /// <summary>
    /// Userid falls back to guestId when it is null or empty. For example, userid "" with guestId
    /// "g1" gives "g1". loginData must be set before this is called.
    /// </summary>
    public Dictionary<string, string> getLoginDoneData()
    {
        Dictionary<string, string> results = new Dictionary<string, string>()
        {
            {"ticket",loginData.ticket},
            {"userid",(loginData.userid != null && loginData.userid != "")? loginData.userid: loginData.guestId}
        };
        return results;
    }
}
