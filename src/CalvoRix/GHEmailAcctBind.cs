/*
 * A Unity dialog that binds an e-mail account through a verification-code flow. SendVerCode checks
 * the address, asks the server for a flow id and then asks it to send a code; when the server
 * answers with nextAction "8", a web captcha is shown and the send is retried through
 * PicCheckSendVerCode. The flow id is stored in m_FlowId, and DoEmailBind submits address, code
 * and flow id through VerCodeLogin only once that id exists. m_IsSendSms blocks repeated sends
 * while a request or the resend countdown runs, and each failure branch clears it again. On a
 * successful bind, Callback receives the result and the dialog destroys itself.
 */
using CalvoRix.Networking;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

namespace CalvoRix
{
    public class GHEmailAcctBind : MonoBehaviour
    {
        /// <summary>
        /// Receives code, message and response dictionary after a successful bind; when null, the
        /// result is dropped because it is called with ?.Invoke.
        /// </summary>
        public GCallback Callback;

        public InputField AccountInput;
        public InputField VerCodeInput;
        public Text SendCodeText;
        public Button SureBtn;

        /// <summary>
        /// Seconds left on the resend countdown; CountDown decrements it once per tick and resets
        /// it to COUNTDOWN_DURATION at zero.
        /// </summary>
        private int m_CountDownTime;
        /// <summary>
        /// Resend lock length in seconds; static, so every instance of this component shares the
        /// value.
        /// </summary>
        private static int COUNTDOWN_DURATION = 60;
        /// <summary>
        /// True from the moment a send starts until it fails or the countdown ends; SendVerCode
        /// returns at once while it is set, which stops duplicate code requests.
        /// </summary>
        private bool m_IsSendSms = false;
        /// <summary>
        /// Holds the id from EmailCodeLoginInit and stays null until a code has been requested; the
        /// same id links the send, the captcha retry and the final login.
        /// </summary>
        private string m_FlowId;
        
        void OnDestroy()
        {
            // Removes the lowercase listener that Start added, so the field no longer calls into
            // this component once it is destroyed.
            if (AccountInput != null) { AccountInput.onValueChanged.RemoveAllListeners(); }
        }

        void Start()
        {
            // 邮箱输入框赋值监听
            if (AccountInput != null) AccountInput.onValueChanged.AddListener(OnAccountInputFieldValueChanged);
        }

        void Update()
        {

        }
        
        /// <summary>
        /// Checks the address format, then that a flow id exists, then that the code is non-empty,
        /// in that order; it shows a localized toast and stops at the first check that fails.
        /// </summary>
        public void DoEmailBind()
        {
            var account = AccountInput.text;
            
            if (string.IsNullOrEmpty(account) || !FenreNixUtils.IsEmail(account))
            {
                FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_correct_format_email"));
                return;
            }

            // A flow id exists only after SendVerCode's init request has succeeded, so this stops
            // a bind before any code was requested.
            if (string.IsNullOrEmpty(m_FlowId))
            {
                FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_obtain_code_before_binding"));
                return;
            }

            var verifyCode = VerCodeInput.text;

            if (string.IsNullOrEmpty(verifyCode))
            {
                FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_correct_code"));
            }
            else
            {
                VerCodeLogin(account, verifyCode, m_FlowId);
            }
        }

        /// <summary>
        /// 验证码登录
        /// </summary>
        /// <param name="acc"></param>
        /// <param name="code"></param>
        /// <param name="flowId"></param>
        private void VerCodeLogin(string acc, string code, string flowId)
        {
            // Disabled while the request runs so the button cannot submit twice; the callback
            // re-enables it first, whatever the outcome.
            SureBtn.interactable = false;
            GHServerApi.EmailSMSCodeLogin(flowId, acc, code, (GHError err, GHLoginSuccessInfo response) =>
            {
                SureBtn.interactable = true;

                // A network error and an e-mail already in use keep the page open so the user can
                // retry; any other error closes the page.
                if (err.code == 0)
                {
                    // HandleLoginResult passes the login info to Callback as a string dictionary
                    // and then closes the dialog.
                    HandleLoginResult(GHLoginResultCode.LOGIN_SUCCESS, err.msg, response.ToDictionary());
                }
                else if (err.code == FenreNixTError.CODE_NET_ERROR || err.code == FenreNixTError.CODE_EMAIL_ERROR)
                {
                    FenreNixUtils.ShowToastUI(err.msg);
                }
                else
                {
                    FenreNixUtils.ShowToastUI(err.msg);
                    ClosePage();
                }
            }, false);

        }
        
        /// <summary>
        /// 初始化，并获取验证码
        /// </summary>
        public void SendVerCode()
        {
            GHDebug.Log("CalvoRix: 发送验证码");
            if (m_IsSendSms)
                return;

            var emailAccount = AccountInput.text;
            if (string.IsNullOrEmpty(emailAccount) || !FenreNixUtils.IsEmail(emailAccount))
            {
                FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_correct_format_email"));
                return;
            }
            // Set before the asynchronous call, so a second tap during the request returns early.
            m_IsSendSms = true;

            GHServerApi.EmailCodeLoginInit(emailAccount, (GHError error, GHUEInitResponse responseData) =>
            {
                if (error.code == 0)
                {
                    var flowId = responseData.flowId;
                    // Stored before the empty check, so an empty id is also kept, and DoEmailBind
                    // still rejects it through IsNullOrEmpty.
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
                            // An empty nextAction means the code went out; the countdown then
                            // keeps m_IsSendSms set for COUNTDOWN_DURATION seconds.
                            if (string.IsNullOrEmpty(response.nextAction))
                            {
                                m_CountDownTime = COUNTDOWN_DURATION;
                                CountDown();
                            }
                            else
                            {

                                // nextAction "8" leads to the captcha path with the same flow id;
                                // any other value is treated as an error and unlocks sending.
                                if (response.nextAction == "8")
                                {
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
                }
                else
                {
                    m_IsSendSms = false;
                    FenreNixUtils.ShowToastUI(error.msg);
                }
            }, "acctBind");
        }

        /// <summary>
        /// Shows a captcha and sends its result (outInfo) with the flow id to
        /// PicCheckEmailSendCode. The reply is handled like EmailSendCode's reply, so another "8"
        /// recurses and shows a new captcha, with m_IsSendSms staying set throughout.
        /// </summary>
        public void PicCheckSendVerCode(string captchaInfo, string flowId)
        {
            ShowWebCaptcha(captchaInfo, (code, msg, outInfo) =>
            {
                if (code == 0)
                {
                    GHServerApi.PicCheckEmailSendCode(outInfo, flowId, (err, response) =>
                    {
                        if (err.code == 0)
                        {

                            if (string.IsNullOrEmpty(response.nextAction))
                            {
                                m_CountDownTime = COUNTDOWN_DURATION;
                                CountDown();
                            }
                            else
                            {
                                if (response.nextAction == "8")
                                {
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
                }
                else
                {
                    // A captcha that returns a non-zero code only unlocks sending; no toast is
                    // shown.
                    m_IsSendSms = false;
                }
            });
        }

        /// <summary>
        /// Each call shows the remaining seconds in grey, decrements them and schedules itself
        /// again one second later. Starting from 60, it shows "60s" down to "01s" ({0:00} pads 5 to
        /// "05s"); on the call that finds 0 it restores the localized label in blue and clears the
        /// lock.
        /// </summary>
        private void CountDown()
        {
            if (m_CountDownTime > 0)
            {
                m_IsSendSms = true;
                if (SendCodeText != null)
                {
                    SendCodeText.text = string.Format("{0:00}s", m_CountDownTime);
                    SendCodeText.color = new Color32(153, 153, 153, 255);

                }
                m_CountDownTime--;
                // Invoke finds the method by its name string, so renaming CountDown would stop the
                // timer without a compile error.
                Invoke("CountDown", 1.0f);
            }
            else
            {
                m_CountDownTime = COUNTDOWN_DURATION;
                if (SendCodeText != null)
                {
                    SendCodeText.text = GHLocalizationUtil.GetLocalizedString("GH_btn_send_smscode");
                    SendCodeText.color = new Color32(45, 128, 242, 255);
                }
                m_IsSendSms = false;
            }
        }

        /// <summary>
        /// Instantiates the captcha prefab from Resources as a child of the object named "Canvas",
        /// then hands it the captcha parameters and the callback, which later receives code,
        /// message and outInfo. If no object is named "Canvas", GameObject.Find returns null and
        /// the .transform access throws.
        /// </summary>
        private void ShowWebCaptcha(string captchaString, GCallback<string> callback)
        {

            var captchaObj = GameObject.Instantiate(Resources.Load("FenrenixInternationalUnity/ghomeprefab/FenreNixWebCaptcha", typeof(GameObject)) as GameObject);
            captchaObj.transform.SetParent(GameObject.Find("Canvas").transform, false);
            FenreNixWebCaptcha captchaDialog = captchaObj.GetComponent<FenreNixWebCaptcha>();
            captchaDialog.CaptchaParString = captchaString;
            captchaDialog.Callback = callback;
        }
        
        /// <summary>
        /// 邮箱输入框赋值监听
        /// </summary>
        /// <param name="inputInfo"></param>
        private void OnAccountInputFieldValueChanged(string inputInfo)
        {
            // Lowercases the address as it is typed, so the format check and the server requests
            // see the lowercase form.
            var newInfo = inputInfo.ToLower();
            AccountInput.text = newInfo;
        }
        
        /// <summary>
        /// Destroys the whole dialog object; a thrown exception is only logged. VerCodeLogin calls
        /// it for errors other than network and e-mail-in-use.
        /// </summary>
        public void ClosePage()
        {
            try
            {
                Destroy(this.gameObject);
            }
            catch
            {
                GHDebug.Log("Destroy exception EmailAcctBindDialog ");
            }
        }
        
        private void HandleLoginResult(int code, string msg, Dictionary<string, string> response)
        {
            // Callback runs before the dialog is destroyed.
            Callback?.Invoke(code, msg, response);

            try
            {
                Destroy(this.gameObject);
            }
            catch
            {
                GHDebug.Log("Destroy exception EmailAcctBindDialog ");
            }
        }
    }
}
