/*
 * Email account panel used both to register and to reset a password, chosen by ActionType. Sending
 * a code first opens a server flow whose flowId every later request carries, then asks for an
 * email; the server may demand an image captcha (nextAction "8"), shown in a FenreNixWebCaptcha
 * page and retried until passed, cancelled or failed. Success starts a 60-second countdown on the
 * send button. m_IsSendSms blocks repeat sends from the click until the countdown ends and is
 * released on every failure path. SureBtnClicked validates the form and submits it with flowId;
 * success passes the login info to Callback and destroys the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Text = UnityEngine.UI.Text;
using CalvoRix.Networking;

namespace CalvoRix
{
    public class FenreNixRegisterAccAndResetPwd : MonoBehaviour
    {
        public Image LogoImage;
        public Text TitleText;
        public InputField AccountInput;
        public InputField VerCodeInput;
        public InputField PwdInput;
        public InputField ConfirmPwdInput;
        public Text SendCodeText;
        public Button PwdTipsBtn;
        public Button SureBtn;
        public FenreNixRegisterAccAndResetPwdActionType ActionType;

        /// <summary>
        /// Seconds left on the send-code button; CountDown reloads it from m_COUNTDOWN_DURATION
        /// when it finishes.
        /// </summary>
        private int m_CountDownTime;
        /// <summary>
        /// Static, so it is shared by every panel instance.
        /// </summary>
        private static int m_COUNTDOWN_DURATION = 60;
        /// <summary>
        /// True from a send click until the countdown ends or a step fails; SendVerCode returns at
        /// once while it is set.
        /// </summary>
        private bool m_IsSendSms = false;
        /// <summary>
        /// Set by the first send step; SureBtnClicked refuses to submit while it is null or empty,
        /// so a code must be requested first.
        /// </summary>
        private string m_FlowId;

        public GCallback Callback;

        void OnDestroy() {
            // Removes the lowercase listener added in Start.
            if (AccountInput != null) AccountInput.onValueChanged.RemoveAllListeners();
        }

        void Start()
        {

            // The button label and title depend on ActionType, which must be set before Start
            // runs.
            Text btnDesc = SureBtn.GetComponentInChildren<Text>();
            if (ActionType == FenreNixRegisterAccAndResetPwdActionType.RegisterAcc)
            {
                btnDesc.text = GHLocalizationUtil.GetLocalizedString("GH_register");
                TitleText.text = GHLocalizationUtil.GetLocalizedString("GH_register_email_account");
            } else {
                btnDesc.text = GHLocalizationUtil.GetLocalizedString("GH_reset_password");
                TitleText.text = GHLocalizationUtil.GetLocalizedString("GH_reset_email_account_pwd");
            }

            if (AccountInput != null) AccountInput.onValueChanged.AddListener(OnAccountInputFieldValueChanged);

            if (GHConfig.APP_CONFIGUR_INFO.brand_logo != null && GHConfig.APP_CONFIGUR_INFO.brand_logo.Length > 0)
            {
                GHLoadImage.Instance.LoadImage(LogoImage, GHConfig.APP_CONFIGUR_INFO.brand_logo, true);
            } else {
                LogoImage.gameObject.SetActive(false);
                LogoImage.sprite = null;

                // logo隐藏, 面板适当缩小
                RectTransform panelRectTransform = gameObject.transform.GetComponent<RectTransform>();
                panelRectTransform.sizeDelta = new Vector2(710, 700);
            }
        }

        public void SendVerCode()
        {
            GHDebug.Log("CalvoRix: 发送验证码");
            if (m_IsSendSms)
                return;

            string emailAccount = AccountInput.text;

            // The same email check as SureBtnClicked; failing it shows a toast and leaves
            // m_IsSendSms clear.
            if (string.IsNullOrEmpty(emailAccount) || !FenreNixUtils.IsEmail(emailAccount)) {
                FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_correct_format_email"));
                return;
            }

            // Set before the request so further clicks are ignored until a response releases it or
            // the countdown ends.
            m_IsSendSms = true;

            // ActionType is sent as its integer value, 1 for RegisterAcc and 2 for ResetPwd.
            GHServerApi.EmailRegisterInit(emailAccount, (int)ActionType, (GHError error, GHUEInitResponse responseData) => {
                if (error.code == 0)
                {
                    string flowId = responseData.flowId;
                    // Stored even when empty; SureBtnClicked then rejects the submit.
                    m_FlowId = flowId;
                    if (string.IsNullOrEmpty(flowId))
                    {
                        m_IsSendSms = false;
                        FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_system_error"));
                        return;
                    }
                    GHServerApi.EmailSendCode(emailAccount, flowId, (GHError err, GHGeneral response) =>
                    {
                        if (err.code == 0)
                        {
                            // An empty nextAction means the code was sent; "8" means a captcha
                            // must be passed first; any other value is treated as a system error.
                            if (string.IsNullOrEmpty(response.nextAction))
                            {
                                // 不需要图形验证码,直接倒计时
                                m_CountDownTime = m_COUNTDOWN_DURATION;
                                CountDown();
                            }
                            else
                            {
                                if (response.nextAction.Equals("8"))
                                {
                                    // 需要图形验证码
                                    PicCheckSendVerCode(response.captchaParams, flowId);
                                }
                                else
                                {
                                    m_IsSendSms = false;
                                    FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_system_error") + "(nextAction error)");
                                }                                
                            }
                        }
                        else
                        {
                            m_IsSendSms = false;
                            FenreNixUtils.ShowToastUI(err.msg);
                        }
                    });
                } else {
                    m_IsSendSms = false;
                    FenreNixUtils.ShowToastUI(error.msg);
                }
            });
        }

        public void PicCheckSendVerCode(string captchaInfo, string flowId){
            // 网页验证图形验证码
            ShowWebCaptcha(captchaInfo, (code, msg, outInfo) => {
                if (code == 0)
                {
                    // Resends with the captcha result and the same flowId; a further "8" opens
                    // another captcha, so this may repeat any number of times.
                    GHServerApi.PicCheckEmailSendCode(outInfo, flowId, (GHError err, GHGeneral response) =>
                    {
                        if (err.code == 0)
                        {
                            if (string.IsNullOrEmpty(response.nextAction))
                            {
                                // 不需要再次图形验证码,直接倒计时
                                m_CountDownTime = m_COUNTDOWN_DURATION;
                                CountDown();
                            }
                            else
                            {
                                if (response.nextAction.Equals("8"))
                                {
                                    // 需要图形验证码， 再次获取图形验证码
                                    PicCheckSendVerCode(response.captchaParams, flowId);
                                }
                                else
                                {
                                    m_IsSendSms = false;
                                    FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_system_error") + "(nextAction error)");
                                }
                            }
                        }
                        else
                        {
                            m_IsSendSms = false;
                            FenreNixUtils.ShowToastUI(err.msg);
                        }
                    });

                } else {
                    // A cancelled or failed captcha just releases the send lock, with no toast.
                    m_IsSendSms = false;
                }
            });
        }

        // 验证码倒计时
        private void CountDown()
        {
            // Starting from 60, it shows "60s", decrements and reschedules itself each second down
            // to "01s". The call after that finds 0, restores the label and colour, refills 60 and
            // unlocks sending. {0:00} pads single digits, so 5 becomes "05s".
            if (m_CountDownTime > 0)
            {
                m_IsSendSms = true;
                if (this.SendCodeText != null)
                {
                    SendCodeText.text = string.Format("{0:00}s", m_CountDownTime);
                    SendCodeText.color = new Color32(0x99, 0x99, 0x99, 0xff);
                }
                m_CountDownTime--;
                // Invoke looks the method up by name, so renaming CountDown breaks the loop;
                // pending calls do not fire once the panel is destroyed.
                Invoke("CountDown", 1f);
            }
            else
            {
                m_CountDownTime = m_COUNTDOWN_DURATION;
                if (this.SendCodeText != null)
                {
                    SendCodeText.text = GHLocalizationUtil.GetLocalizedString("GH_btn_send_smscode");
                    SendCodeText.color = new Color32(0x2d, 0x80, 0xf2, 0xff);
                }
                m_IsSendSms = false;
            }
        }

        /// <summary>
        /// 显示图形验证码
        /// </summary>
        /// <param name="captchaString">验证参数信息</param>
        /// <param name="callback">回调</param>
        private void ShowWebCaptcha(string captchaString, GCallback<string> callback){
            // The page is a new object under the scene's "Canvas"; GameObject.Find needs that
            // object present and active.
            GameObject prefab = GameObject.Instantiate(Resources.Load("FenrenixInternationalUnity/ghomeprefab/FenreNixWebCaptcha", typeof(UnityEngine.GameObject))) as GameObject;
            prefab.transform.SetParent(GameObject.Find("Canvas").transform, false);

            FenreNixWebCaptcha webCaptcha = prefab.GetComponent<FenreNixWebCaptcha>();
            // Set right after instantiation, before the captcha's Start runs on a later frame,
            // where CaptchaParString is read to build its URL.
            webCaptcha.CaptchaParString = captchaString;
            webCaptcha.Callback = callback;
        }

        public void ShowPwdRegulation()
        {
            GHDebug.Log("CalvoRix: 密码规则");

			FenreNixUtils.ShowToastUI (GHLocalizationUtil.GetLocalizedString ("GH_input_correct_password_format"));
        }

        public void SureBtnClicked()
        {
            GHDebug.Log("CalvoRix: 注册/重置密码");
            string accNameString = AccountInput.text;
            // The checks run in order and stop at the first failure with its own toast: email
            // format, flowId present, code, password, confirmation, equality, then the password
            // rule.
            if (string.IsNullOrEmpty(accNameString) || !FenreNixUtils.IsEmail(accNameString))
            {
                // 展示邮箱规则
				FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_correct_format_email"));
                return;
            }

            if (string.IsNullOrEmpty(m_FlowId)) {
                FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_get_code"));
                return;
            }
            string smsCodeString = VerCodeInput.text;
            if (string.IsNullOrEmpty(smsCodeString)) {
                FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_correct_code"));
                return;
            }
            string pwdString = PwdInput.text;
            if (string.IsNullOrEmpty(pwdString))
            {
                FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_password"));
                return;
            }

            string confirmPwdString = ConfirmPwdInput.text;
            if (string.IsNullOrEmpty(confirmPwdString))
            {
                FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_confirm_password"));
                return;
            }

            if (!pwdString.Equals(confirmPwdString))
            {
                FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_not_same_password"));
                return;
            }

            if (!FenreNixUtils.IsEmailPwd(pwdString))
            {
                FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_correct_format_password"));
                return;
            }

            // Disabled so the form cannot be submitted twice; HandleResult re-enables it for
            // either outcome.
            SureBtn.interactable = false;

            if (this.ActionType == FenreNixRegisterAccAndResetPwdActionType.RegisterAcc)
            {
                // Both calls take the same flowId, email, code and password; only the server
                // method differs by ActionType.
                GHServerApi.EmailRegisterLogin(this.m_FlowId, accNameString, smsCodeString, pwdString, (GHError err, GHLoginSuccessInfo response) => {
                    HandleResult(err, response);
                });
            } else {
                GHServerApi.EmailResetPwdLogin(this.m_FlowId, accNameString, smsCodeString, pwdString, (GHError err, GHLoginSuccessInfo response) => {
                    HandleResult(err, response);
                });
            }
        }

        private void HandleResult(GHError err, GHLoginSuccessInfo response){
            SureBtn.interactable = true;
            if (err.code == 0)
            {
                // On success the login info goes to Callback as a dictionary, and the panel closes
                // even without a listener.
                if (this.Callback != null)
                {
                    this.Callback((int)err.code, err.msg, response.ToDictionary());
                }
                this.CloseCurrentPage();
            } else {
                FenreNixUtils.ShowToastUI(err.msg);
            }
        }

        private void OnAccountInputFieldValueChanged(string inputInfo)
        {
            string lowerCaseString = inputInfo.ToLower();
            AccountInput.text = lowerCaseString;
        }

        public void CloseCurrentPage()
        {
            GameObject.Destroy(this.gameObject);
        }

        private void GetTabDown()
        {
            // Tab moves focus from account to code, password, confirmation and back to account;
            // nothing happens when none of them is focused.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                if (AccountInput.isFocused)
                {
                    VerCodeInput.Select();
                }
                else if (VerCodeInput.isFocused)
                {
                    PwdInput.Select();
                }
                else if (PwdInput.isFocused)
                {
                    ConfirmPwdInput.Select();
                }
                else if (ConfirmPwdInput.isFocused)
                {
                    AccountInput.Select();
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            GetTabDown();
        }
    }

    /// <summary>
    /// RegisterAcc is 1: GHServerApi.EmailRegisterInit sends "register" for 1, "resetPassword" else.
    /// </summary>
    public enum FenreNixRegisterAccAndResetPwdActionType
    {
        RegisterAcc = 1,
        ResetPwd,
    }
}
