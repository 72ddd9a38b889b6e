/*
 * Drives the home login screen. Start decides whether the recent-account dropdown is wanted,
 * creates a separate GHQRShowManager object, clears the handshake token and finds the scene's
 * views by name. ShowLoginType then shows the input and QR panels and requests a QR code.
 * RefreshQRCode loads the returned base64 image into a texture and polls its key. When a poll
 * result carries a token, polling ends and, after a two-second wait, login done is reported
 * through the callback from SetGCallback and the screen is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CalvoRix;
using CalvoRix.Networking;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class GHHomeLogin : MonoBehaviour
{
    private GameObject mRecentUI;
    private GameObject mInputUI;

    private GHDropDown mRecentLoginDd;

    private Image mLoginTypeIcon;
    private GameObject mQRCodeBg;
    private RawImage mQRCode;
    private RawImage mQRDisabledBg;
    private Image mQRScanState;
    private Text mQRTips;
    private GameObject mPwdInput;
    private GameObject mCodeInput;

    private Button mSmsGetCodeBt;
    private Text mCodeTimeText;
    private Text mSwitchText;

    private InputField mPhoneIF;
    private InputField mCodeIF;
    private InputField mPwdIF;
    private Text mVersionText;

    /// <summary>
    /// Receives the final result; it is invoked on QR success and when the user confirms closing.
    /// </summary>
    private LoginStatusCallback mCallback;
    private GHQRShowManager QRShowManager;
    private GameObject mLoginTypeFloatTip;

    private Button enterGameBt;

    private string TAG = "GHHomeLogin";
    /// <summary>
    /// Key of the QR code now shown. It is kept so its entry in the code-key table can be removed
    /// when a new code replaces it.
    /// </summary>
    private string mCurrentCodeKey;
    /// <summary>
    /// Kept so the previous QR texture is destroyed when replaced, because Unity textures are not
    /// freed by garbage collection alone.
    /// </summary>
    private Texture2D mQRTexture;
    private bool mShowRecentUI = true;
    private bool mIsPwdLogin = false;
    private const int MAX_SMS_TIME = 60;
    /// <summary>
    /// Seconds left on the code timer; ShowCount counts it down from MAX_SMS_TIME, e.g. 60 becomes
    /// 59 and shows "59S".
    /// </summary>
    private int STAY_TIME = MAX_SMS_TIME;

    private void Start()
    {
        // The recent-account UI is wanted only when stored accounts exist. This must come before
        // InitHomeLoginViews, which reads mShowRecentUI.
        SetHasRecentLogin(GHQuickLoginManager.Instance.GetAccounts().Count != 0);

        // The QR poller gets its own new GameObject, not this one, so OnDestroy has to remove it
        // separately.
        GameObject managerObj = new GameObject("GHQRShowManager");
        QRShowManager = managerObj.AddComponent<GHQRShowManager>();
        //初始化token
        GHShakeHand.Instance.Token = null;

        InitHomeLoginViews();
    }

    private void Update()
    {
        // The hover hint is handled only when more than one login type is configured, and it is
        // checked every frame against the mouse position.
        if(GHConfig.LOGIN_TYPES !=null &&  GHConfig.LOGIN_TYPES.Length > 1)
        {
            if (IsTouchInUi(mLoginTypeIcon.gameObject))
            {
                mLoginTypeFloatTip.SetActive(true);
            }
            else
            {
                mLoginTypeFloatTip.SetActive(false);
            }
        }
    }

    public void SetGCallback(LoginStatusCallback gCallback)
    {
        mCallback = gCallback;
    }

    public void SetHasRecentLogin(bool showRecentUI)
    {
        mShowRecentUI = showRecentUI;
    }

    public void ChangeRecentLoginUI()
    {
        ShowLoginType();
    }

    private void InitHomeLoginViews()
    {
        Debug.Log("call InitHomeLoginViews");

        mRecentUI = GameObject.Find("GHRecentLginUI");
        mRecentLoginDd = GameObject.Find("GHRecentLogins").GetComponent<GHDropDown>();
        mRecentLoginDd.deleteAction = DeleteQuickItemAction;
        // Options are cleared and then filled from the stored accounts only when the recent UI is
        // wanted.
        mRecentLoginDd.ClearOptions();
        if (mShowRecentUI)
        {
            mRecentLoginDd.options = GHQuickLoginManager.Instance.GetAccountOptionData();

        }

        mInputUI = GameObject.Find("GHInputLoginUI");
        mLoginTypeIcon = GameObject.Find("GHLoginType").GetComponent<Image>();
        mLoginTypeFloatTip = GameObject.Find("GHTypeTip");
        mLoginTypeIcon.gameObject.SetActive(true);
        mLoginTypeFloatTip.gameObject.SetActive(true);
        mLoginTypeFloatTip.GetComponentInChildren<Text>().text = "扫码登录";

        mQRCodeBg = GameObject.Find("GHQRCodeBg");
        mQRCode = GameObject.Find("GHQRCode").GetComponent<RawImage>();
        mQRDisabledBg = GameObject.Find("GHDisabledBg").GetComponent<RawImage>();
        mQRScanState = GameObject.Find("QRScanState").GetComponent<Image>();
        mQRTips = GameObject.Find("GHQRTips").GetComponent<Text>();
        mQRScanState.gameObject.SetActive(false);
        mQRDisabledBg.gameObject.SetActive(false);
        mQRCodeBg.SetActive(false);

        mPwdInput = GameObject.Find("GHPwd");
        mCodeInput = GameObject.Find("GHCode");
        mSwitchText = GameObject.Find("GHSwitchLogin/Text").GetComponent<Text>();
        mSmsGetCodeBt = GameObject.Find("GHGetCode").GetComponent<Button>();
        mCodeTimeText = GameObject.Find("GHGetCode/Text").GetComponent<Text>();

        mPhoneIF = GameObject.Find("GHTelephone").GetComponent<InputField>();
        mCodeIF = GameObject.Find("GHCodeInput").GetComponent<InputField>();
        mPwdIF = GameObject.Find("GHPwdInput").GetComponent<InputField>();

        mVersionText = GameObject.Find("GHVersion").GetComponent<Text>();
        mVersionText.text = GHConfig.GH_VERSION;
        enterGameBt = GameObject.Find("GHEnter").GetComponent<Button>();

        for (int i = 0; i < GUnityConstants.countryCodes.Length; i++)
        {
            Dropdown.OptionData item = new Dropdown.OptionData();
            item.text = GUnityConstants.countryCodes[i];
        }
        FenreNixUtils.AddClickListener(mLoginTypeIcon.gameObject, SwitchQRLogin);

        mPwdInput.SetActive(false);
        mCodeInput.SetActive(true);

        // These set the recent and input panels as exclusive, but ShowLoginType below shows the
        // input panel and hides the recent panel anyway.
        mRecentUI.SetActive(mShowRecentUI);
        mInputUI.SetActive(!mShowRecentUI);

        InputField[] smsFields = { this.mPhoneIF, this.mCodeIF };
        // SMS mode is the default, so the enter button is tied to the phone and code fields.
        FenreNixUtils.ButtonEnableWithText(smsFields, enterGameBt);

        ShowLoginType();
    }

    /// <summary>
    /// Puts the screen in QR mode: input and QR panels visible, recent panel hidden, icon sprite
    /// and hint set to their QR-mode values. It then requests a fresh QR code.
    /// </summary>
    private void ShowLoginType()
    {

        mInputUI.SetActive(true);
        mQRCodeBg.SetActive(true);
        mRecentUI.SetActive(false);
        mLoginTypeIcon.gameObject.SetActive(true);
        mLoginTypeFloatTip.SetActive(true);

        mLoginTypeIcon.sprite = Resources.Load("FenrenixInternationalUnity/ghomeres/ghdiann", typeof(Sprite)) as Sprite;
        mLoginTypeFloatTip.GetComponentInChildren<Text>().text = "邮箱登录";
        RefreshQRCode();
    }

    public void GoLogin()
    {
        // Both branches call AccountLogin; the recent branch first shows a toast with the selected
        // account's caption.
        if (mRecentUI.activeSelf == true)
        {
            FenreNixUtils.ShowToastUI("recent Login Account: " + mRecentLoginDd.captionText.text);
            AccountLogin();
        }
        else
        {
            AccountLogin();
        }
    }

    public void DeleteQuickItemAction(long index)
    {
        // The index comes from the item button's tag, so it must match the account's position in
        // GetAccounts. The account is deleted from storage and its option removed from the list.
        GHQuickLoginAccount quickLoginData = GHQuickLoginManager.Instance.GetAccounts()[(int)index];
        GHQuickLoginManager.Instance.DeleteAccount(quickLoginData);
        mRecentLoginDd.options.RemoveAt((int)index);
        mRecentLoginDd.Hide();
        
        // Removing the last option falls back to the input panel. Otherwise the options are
        // rebuilt from storage so the remaining items match the stored order.
        if (mRecentLoginDd.options.Count == 0)
        {
            mRecentUI.SetActive(false);
            mInputUI.SetActive(true);
        }
        else
        {
            mRecentLoginDd.options = GHQuickLoginManager.Instance.GetAccountOptionData();
        }

    }

    public void SwitchQRLogin(BaseEventData baseEventData)
    {
        Debug.Log("SwitchQRLogin bg activeSelf: " + mQRCodeBg.activeInHierarchy.ToString());
        // The QR panel's active state picks the direction: hiding it stops polling, and showing it
        // requests a new code, which restarts polling.
        if (mQRCodeBg.activeInHierarchy == true)
        {
            mQRCodeBg.SetActive(false);

            QRShowManager.EndLoop();
            mLoginTypeIcon.sprite = Resources.Load("FenrenixInternationalUnity/ghomeres/gherweima", typeof(Sprite)) as Sprite;
            mLoginTypeFloatTip.GetComponentInChildren<Text>().text = "扫码登录";
        }
        else
        {
            mQRCodeBg.SetActive(true);
            RefreshQRCode();
            mLoginTypeIcon.sprite = Resources.Load("FenrenixInternationalUnity/ghomeres/ghdiann", typeof(Sprite)) as Sprite;
            mLoginTypeFloatTip.GetComponentInChildren<Text>().text = "邮箱登录";
        }
        
    }

    private void QRScanSuccess(GHLoopQRCodeResponse data)
    {
        mQRScanState.gameObject.SetActive(true);
        mQRScanState.sprite = Resources.Load("FenrenixInternationalUnity/ghomeres/ghduihuao", typeof(Sprite)) as Sprite;
        mQRTips.text = "授权成功，登录中";

        // Userid and ticket are saved before the callback, with null stored as an empty string.
        PlayerPrefs.SetString(GHLoginLocalData.KEY_LOGIN_USERID, data.userid ?? "");
        PlayerPrefs.SetString(GHLoginLocalData.KEY_LOGIN_TICKET, data.ticket ?? "");

        Dictionary<string, string> results = new Dictionary<string, string>()
            {
                {"userid",data.userid},
                {"token",data.token},
                {"ticket",data.ticket},
                {"platform",Convert.ToString(data.platform)},
                {"status",Convert.ToString(data.status)},
                {"descr",data.descr},
                {"extend",data.extend}
            };

        // Mod 这里需要加延时,否则提示账户未登录,无法进入到游戏中
        StartCoroutine(QRLoginSuccessCallback(results));

    }

    private IEnumerator QRLoginSuccessCallback(Dictionary<string, string> resultData)
    {
        yield return new WaitForSeconds(2f);
        // The result is reported with LOGIN_SMS as the type and LOGIN_DONE as the status.
        // Destroying the screen then runs OnDestroy, which ends polling and removes the poller.
        mCallback(0, "扫码登录成功", GHLoginStatus.LOGIN_SMS, GHLoginStatus.LOGIN_DONE, resultData);
        Destroy(gameObject);
    }

    private void ShowRefreshQRIcon()
    {
        Debug.Log(TAG + " ShowRefreshQRIcon");
        // Each view is checked for null before its icon or overlay is shown over the stale code.
        if(mQRScanState != null)
        {
            mQRScanState.gameObject.SetActive(true);
            mQRScanState.sprite = Resources.Load("FenrenixInternationalUnity/ghomeres/ghrefresh_qrcode", typeof(Sprite)) as Sprite;
        }

        if(mQRDisabledBg != null)
        {
            mQRDisabledBg.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// isRefreshButton only changes the tip text. Polling is started before the request, and a
    /// failed request or an empty image leaves the refresh icon showing.
    /// </summary>
    public void RefreshQRCode(bool isRefreshButton = false)
    {

        QRShowManager.StartLoop();
        QRShowManager.GetLoginQRCode((GHError error, GHLoginQRCodeResponse resp) =>
        {
            if (error.code != 0)
                FenreNixUtils.ShowToastUI(error.msg);

            // A missing or empty image shows the refresh icon; with an image present, a nonzero
            // error code does the same.
            if (resp == null || resp.picData == null || resp.picData.Length == 0)
            {
                ShowRefreshQRIcon();
                
            }
            else if (error.code != 0 || resp.picData.Length == 0)
            {
                
                ShowRefreshQRIcon();
            }
            else
            {
                // The previous key's entry is removed before the new key is added, so this screen
                // leaves at most one entry: its current key.
                if(FenreNixUtils.IsStrEmpty(mCurrentCodeKey) == false
                    && GHQRShowManager.GetCodeKeyEnable().ContainsKey(mCurrentCodeKey) == true)
                {
                    GHQRShowManager.GetCodeKeyEnable().Remove(mCurrentCodeKey);
                }

                mCurrentCodeKey = resp.codeKey;

                GHQRShowManager.GetCodeKeyEnable().Add(resp.codeKey, true);
                if (isRefreshButton == true)
                {
                    mQRTips.text = "请重新使用游戏移动端扫码登录";
                }
                else
                {
                    mQRTips.text = "请使用游戏移动端扫码登录";
                }
                mQRDisabledBg.gameObject.SetActive(false);
                mQRScanState.gameObject.SetActive(false);

                Texture2D texture = new Texture2D(290, 290);
                // picData is a data URI; the payload starts 7 characters after the index of
                // "base64,". For example, "data:image/png;base64,iVBO..." yields the text from
                // "iVBO".
                int index = resp.picData.IndexOf("base64,");
                string codeData = resp.picData.Substring(index + 7);
                byte[] curCodeBytes = System.Convert.FromBase64String(codeData);
                // LoadImage replaces the 290x290 starting size with the decoded image's own size.
                texture.LoadImage(curCodeBytes);
                if (mQRTexture != null)
                {
                    Destroy(mQRTexture);
                }
                mQRTexture = texture;
                mQRCode.texture = texture;

                // For each poll result: a token ends polling and completes login. Status 1 while
                // still polling shows the server text and the refresh icon. Any other nonzero
                // error code ends polling and shows the refresh icon. In all other cases nothing
                // changes and polling continues.
                QRShowManager.LoopLoginQRCode(resp.codeKey,
                (GHError e, GHLoopQRCodeResponse r) =>
                {

                    if (r != null)
                    {
                        Debug.Log(resp.codeKey + ",GHHomeLogin: " + e.code + ", userid: " + r.userid + ", status: " + r.status);
                    }

                    if (r != null && !string.IsNullOrEmpty(r.token))
                    {

                        QRShowManager.EndLoop();
                        QRScanSuccess(r);
                    }
                    else if (QRShowManager.isInLoop() == true && r != null && r.status == 1)
                    {
                        mQRTips.text = r.descr;
                        ShowRefreshQRIcon();

                    }
                    else if (e.code != 0)
                    {
                        QRShowManager.EndLoop();

                        ShowRefreshQRIcon();
                    }
                });

            }
        });
    }

    private void AccountLogin()
    {

        // AccountLogin only checks that the email field is non-empty and shows a toast when it is
        // empty.
        if (mPhoneIF.text == "")
        {
            CalvoRix.FenreNixUtils.ShowToastUI("请输入邮箱地址");
            return;
        }
    }

    public void SmsGetCode()
    {
        if (mPhoneIF.text == "")
        {
            CalvoRix.FenreNixUtils.ShowToastUI("请输入邮箱地址");
            return;
        }
    }

    /// <summary>
    /// Each call counts STAY_TIME down by one and writes the seconds left to the button text. At
    /// zero it cancels every Invoke on this component, restores the label and re-enables the
    /// button; starting from 60, the 61st call does this reset. The log always prints MAX_SMS_TIME,
    /// not the time left.
    /// </summary>
    private void ShowCount()
    {
        Debug.Log("Sms Code Timer: " + MAX_SMS_TIME + "s");
        if (STAY_TIME > 0)
        {
            STAY_TIME--;
            mCodeTimeText.text = STAY_TIME + "S";
        }
        else
        {
            CancelInvoke();
            mCodeTimeText.text = "发送验证码";
            mSmsGetCodeBt.enabled = true;
        }


    }

    public void SmsNoCodeClick()
    {
        if (mPhoneIF.text == "")
        {
            CalvoRix.FenreNixUtils.ShowToastUI("请输入邮箱地址");
            return;
        }
        
    }

    public void AreaCodeSelect(int indexSelected)
    {
    }

    public void SwitchLogin()
    {
        // The switch label picks the mode. When it offers password login, the enter button moves
        // from the phone and code pair to the phone and password pair, the password input is
        // shown, the code input is hidden and the label changes. The other branch reverses each
        // step, passing null for the pair it leaves.
        if (mSwitchText.text == "密码登录")
        {
            mPwdInput.SetActive(true);
            mCodeInput.SetActive(true);

            InputField[] smsFields = { this.mPhoneIF, this.mCodeIF };
            FenreNixUtils.ButtonEnableWithText(smsFields, null);
            InputField[] passwordFields = { this.mPhoneIF, this.mPwdIF };
            FenreNixUtils.ButtonEnableWithText(passwordFields, enterGameBt);

            this.mIsPwdLogin = true;
            mPwdInput.SetActive(true);
            mCodeInput.SetActive(false);

            mSwitchText.text = "短信登录";
        }
        else
        {
            mPwdInput.SetActive(true);
            mCodeInput.SetActive(true);

            InputField[] passwordFields = { this.mPhoneIF, this.mPwdIF };
            FenreNixUtils.ButtonEnableWithText(passwordFields, null);
            InputField[] smsFields = { this.mPhoneIF, this.mCodeIF };
            FenreNixUtils.ButtonEnableWithText(smsFields, enterGameBt);

            this.mIsPwdLogin = false;
            mPwdInput.SetActive(false);
            mCodeInput.SetActive(true);

            mSwitchText.text = "密码登录";
        }
    }

    public void ShowServicePage()
    {
    }

    public void ShowPrivacyPage()
    {
        Debug.Log("ShowHomePrivacyPage in");
    }

    public void RecentOtherLogin()
    {
        // Clears the recent flag and goes straight to QR mode.
        SetHasRecentLogin(false);
        ShowLoginType();
    }

    public void RegisterAccount()
    {
        GHFlowManager.Instance.ShowRegisterAccAndResetPwdDlg(FenreNixRegisterAccAndResetPwdActionType.RegisterAcc);
    }

    public void HomeLoginClose()
    {

        // Closing asks for confirmation first. Confirming reports LOGIN_CANCEL with code 0, only
        // if a callback is set, and then destroys the screen; the catch just logs.
        FenreNixUtils.showRemindDlg("是否确认退出登录",
            () =>
            {
                mCallback?.Invoke(0, "登录取消", GHLoginStatus.LOGIN_SMS, GHLoginStatus.LOGIN_CANCEL, null);
                try
                {
                    Destroy(gameObject);
                }
                catch
                {
                    Debug.Log(TAG + " HomeLoginClose multidestroy");
                }
            },
            () => { },
            "确认退出",
            "取消");
        //返回并关闭界面
    }

    private void OnDestroy()
    {
        Debug.Log(TAG + " OnDestroy");
        // The polling manager lives on its own GameObject, so the loop is stopped and the object
        // destroyed here, or they outlive the screen.
        QRShowManager.EndLoop();
        Destroy(QRShowManager.gameObject);
    }

    /// <summary>
    /// 鼠标是否在指定UI上
    /// </summary>
    /// <param name="gameObject">指定UI节点</param>
    /// <returns></returns>
    private bool IsTouchInUi(GameObject gameObject)
    {
        var curRect = gameObject.GetComponent<RectTransform>();
        // A null camera is what RectangleContainsScreenPoint expects for screen-space overlay
        // canvases.
        return RectTransformUtility.RectangleContainsScreenPoint(curRect, Input.mousePosition, null);
    }
}
