/*
 * Runs a Unity login panel that offers email login (by password or by emailed code), QR-code login
 * and third-party web logins, and every login path first requires the agreement toggle. Start
 * picks a page mode from the app config and the last saved login type. It then shows the matching
 * email or QR area and third-party buttons, and shrinks the background RectTransform as sections
 * are hidden. The email password and email code flows each first get a flowId from the server and
 * may loop through web captcha dialogs, sharing m_FlowId, m_IsSendSms and m_CountDownTime. Every
 * successful login, and ClosePage, ends in HandleLoginResult, which saves the login type, invokes
 * Callback and destroys the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CalvoRix;
using CalvoRix.Networking;

namespace CalvoRix
{
	/// <summary>
	/// The panel root's own RectTransform is the background that gets resized. Of the public scene
	/// references, only AccountInput and SendCodeText are null-checked; the rest are used directly.
	/// </summary>
	public class FenreNixLogin : MonoBehaviour
	{
		/// <summary>
		/// Unkonwn is chosen when email login is unavailable and QR login is off. SetupLoginPageUI
		/// then hides the whole login content area, leaving only third-party buttons.
		/// </summary>
		private enum FenreNixLoginPageType
		{
			Unkonwn,//未知(只有第三方登录)
			Email,//邮箱登录模式
			QR,//二维码登录模式
		}

		/// <summary>
		/// Only matters in Email mode, but InitData may preset it on the QR path so a later switch
		/// to email opens the right sub-mode.
		/// </summary>
		private enum FenreNixEmailLoginType
		{
			Pwd,//邮箱密码
			VerCode,//邮箱验证码
		}
		private FenreNixLoginPageType m_LoginPageType = FenreNixLoginPageType.Unkonwn;
		private FenreNixEmailLoginType m_EmailLoginType = FenreNixEmailLoginType.Pwd;

		/// <summary>
		/// Blocks SendVerCode from starting again from the moment a request begins until the
		/// countdown ends or any step fails.
		/// </summary>
		private bool m_IsSendSms = false;
		/// <summary>
		/// Working background height. Without a logo it drops to 700, the Unkonwn mode subtracts
		/// the content and title heights, and SetupThirdLoginTypeUI applies the final value.
		/// </summary>
		private int m_BgHeight = 750;
		private int m_BgWidth = 710;

		public GameObject LogoPanelObject;
		public Image LogoImage;

		public GameObject SwitchScanLoginTypePanelObject;
		public Image SwitchScanLoginTypeImage;
		public Text SwitchScanLoginTypeText;

		public GameObject LoginContentObject;

		public FenreNixQRCodeManager QRCodeManager;

		public GameObject EmailLoginBgPanelObject;
		public InputField AccountInput;
		public GameObject PwdGameObject;
		public InputField PwdInput;
		public GameObject VerCodeGameObject;
		public InputField VerCodeInput;
		public Text SendCodeText;
		public GameObject RegisterText;
		public GameObject ResetPwdText;
		public Button SureBtn;

		public Text SwitchEmailTypeText;

		public GameObject MoreLoginTypeGameObject;
		public GameObject MoreLoginTypeTitlePanelGameObject;

		public Button LineBtn;
		public Button TwitterBtn;
		public Button AppleBtn;
		public Button GoogleBtn;
		public Button FacebookBtn;

		public Toggle AgreementToggle;

		//验证码倒计时
		private static int COUNTDOWN_DURATION = 60; //倒计时长
        /// <summary>
        /// Seconds left on the resend countdown, ticked down by CountDown and reset to
        /// COUNTDOWN_DURATION at zero.
        /// </summary>
        private int m_CountDownTime;
		/// <summary>
		/// Set by SendVerCode from the code-login init response, even when empty. EmailLogin in
		/// code mode refuses to continue while it is null or empty.
		/// </summary>
		private string m_FlowId;

		/// <summary>
		/// Receives the final code, message and response; HandleLoginResult invokes it once before
		/// destroying the panel.
		/// </summary>
		public GCallback Callback;

		/// <summary>
		/// Removes the lowercase listener that InitData attached.
		/// </summary>
		void OnDestroy()
		{
			GHDebug.Log("FenreNixLogin OnDestroy");
			if (AccountInput != null)
			{
                AccountInput.onValueChanged.RemoveAllListeners();
			}
		}

		// Start is called before the first frame update
		void Start()
		{
			InitData();
			// Order matters here. InitData sets m_LoginPageType and may shrink m_BgHeight,
			// SetupLoginPageUI reads both values, and SetupThirdLoginTypeUI sizes the background
			// last from the final m_BgHeight.
			SetupLoginPageUI();
			SetupThirdLoginTypeUI();
		}

		private void InitData()
        {
			GHDebug.Log("loginpage initData");
			GHSDK.Instance.GGetAgreementUrl(null);

			if (AccountInput != null)
			{
				AccountInput.onValueChanged.AddListener(OnAccountInputFieldValueChanged);
			}

            //界面初始化
            //登录方式，二维码|邮箱
            bool isEmailAndQRLogin = GHConfig.APP_CONFIGUR_INFO.LoginTypes.Contains(FenreNixLoginType.Email) && (GHConfig.APP_CONFIGUR_INFO.emailCodeLogin || GHConfig.APP_CONFIGUR_INFO.emailPwdLogin);
			// Email counts as available only when Email is in LoginTypes and at least one of code
			// or password email login is enabled. Example: Email listed, emailPwdLogin true,
			// qrCodeLogin true and last saved type QRCode gives the QR page with Pwd kept as the
			// email sub-mode.
			if (!isEmailAndQRLogin)
			{
				if (GHConfig.APP_CONFIGUR_INFO.qrCodeLogin)
				{
					m_LoginPageType = FenreNixLoginPageType.QR;
				}
				else
				{
					m_LoginPageType = FenreNixLoginPageType.Unkonwn;
				}
			}
			else
			{
				//是否支持二维码登录 并且 上次登录类型是二维码
				if (GHConfig.APP_CONFIGUR_INFO.qrCodeLogin && PlayerPrefs.GetInt(GHConfig.KEY_LAST_LOGIN_TYPE) == (int)FenreNixLoginType.QRCode)
				{
					// The email sub-mode is preset here too, because the user can still switch
					// from the QR page to email.
					m_LoginPageType = FenreNixLoginPageType.QR;
					if (!GHConfig.APP_CONFIGUR_INFO.emailPwdLogin)
					{
						m_EmailLoginType = FenreNixEmailLoginType.VerCode;
					}
				}
				else
				{
					m_LoginPageType = FenreNixLoginPageType.Email;
					//密码登录
					if (GHConfig.APP_CONFIGUR_INFO.emailPwdLogin)
					{
						m_EmailLoginType = FenreNixEmailLoginType.Pwd;

					}
					//验证码登录
					else
					{
						m_EmailLoginType = FenreNixEmailLoginType.VerCode;
					}
				}
			}

			GHDebug.Log("FenreNixLoginPageType ====  " + m_LoginPageType);

			//如果不支持二维码登录，隐藏切换登录方式
			if (!GHConfig.APP_CONFIGUR_INFO.qrCodeLogin || !isEmailAndQRLogin)
			{
				SwitchScanLoginTypePanelObject.SetActive(false);
			}

			//商家logo
			if (GHConfig.APP_CONFIGUR_INFO.brand_logo != null && GHConfig.APP_CONFIGUR_INFO.brand_logo.Length > 0)
			{
                CalvoRix.Networking.GHLoadImage.Instance.LoadImage(LogoImage, GHConfig.APP_CONFIGUR_INFO.brand_logo);
			}
			else
			{
				// With no logo the background shrinks to 700 and the content is re-anchored to y =
				// -height/2 - 50. Example: a content height of 400 gives y = -250.
				LogoImage.gameObject.SetActive(false);
				LogoImage.sprite = null;

				m_BgHeight = 700;
				RectTransform bgRect = gameObject.transform.GetComponent<RectTransform>();
				bgRect.sizeDelta = new Vector2(m_BgWidth, m_BgHeight);

				RectTransform loginContentRect = LoginContentObject.transform.GetComponent<RectTransform>();
				loginContentRect.anchoredPosition = new Vector3(0, -loginContentRect.sizeDelta.y / 2 - 50, 0);
			}

			// A successful QR login is recorded as QRCode, so the next launch opens on the QR
			// page. Failures only show a toast.
			QRCodeManager.Callback = (int code, string msg, Dictionary<string, string> response) =>
			{
				if (code == 0)
				{
					HandleLoginResult(code, msg, response, FenreNixLoginType.QRCode);
				}
				else
                {
					FenreNixUtils.ShowToastUI(msg);
				}
			};
		}

		/// <summary>
		/// The agreement is checked only when leaving Email for QR; going back to Email needs no
		/// check. Any non-Email mode, Unkonwn included, switches to Email.
		/// </summary>
		public void SwitchQRCodeOrEmailLogin()
		{
			if (m_LoginPageType == FenreNixLoginPageType.Email)
			{
				if (!AgreementToggle.isOn)
				{
					FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_check_privacy_service"));
					return;
				}

				m_LoginPageType = FenreNixLoginPageType.QR;
			}
			else
			{
				m_LoginPageType = FenreNixLoginPageType.Email;
			}
			SetupLoginPageUI();
		}

		/// <summary>
		/// The Unkonwn branch subtracts from m_BgHeight. It runs only from Start, because the
		/// switch method never sets Unkonwn, so the subtraction happens once. Example: 750 - 400 -
		/// 50 = 300.
		/// </summary>
		private void SetupLoginPageUI()
		{
			if (m_LoginPageType == FenreNixLoginPageType.Unkonwn)
			{
				//隐藏登录方式切换
				SwitchScanLoginTypePanelObject.SetActive(false);

				EmailLoginBgPanelObject.SetActive(false);
				QRCodeManager.gameObject.SetActive(false);
				LoginContentObject.SetActive(false);
				MoreLoginTypeTitlePanelGameObject.SetActive(false);

				RectTransform moreLoginTitleRect = MoreLoginTypeTitlePanelGameObject.gameObject.transform.GetComponent<RectTransform>();
				RectTransform loginContentRect = LoginContentObject.transform.GetComponent<RectTransform>();
				m_BgHeight = (int)(m_BgHeight - loginContentRect.sizeDelta.y - moreLoginTitleRect.sizeDelta.y);
				RectTransform bgRect = gameObject.transform.GetComponent<RectTransform>();
				bgRect.sizeDelta = new Vector2(m_BgWidth, m_BgHeight);
			}
			else if (m_LoginPageType == FenreNixLoginPageType.Email)
			{
				EmailLoginBgPanelObject.SetActive(true);
				QRCodeManager.gameObject.SetActive(false);

				SetupEmailLoginTypeUI();

				// The switch shows the mode it leads to: from Email it offers QR, and from QR it
				// offers email.
				SwitchScanLoginTypeImage.sprite = Resources.Load<Sprite>("FenreNixInternationalUnity/ghomeres/FenreNixQRLoginIcon");
				SwitchScanLoginTypeText.text = GHLocalizationUtil.GetLocalizedString("GH_QR_Login");
			}
			else
			{
				EmailLoginBgPanelObject.SetActive(false);
				QRCodeManager.gameObject.SetActive(true);

				SwitchScanLoginTypeImage.sprite = Resources.Load<Sprite>("FenreNixInternationalUnity/ghomeres/FenreNixEmailLoginIcon");
				SwitchScanLoginTypeText.text = GHLocalizationUtil.GetLocalizedString("GH_tip_email_login");
			}
		}

		/// <summary>
		/// Password mode shows the register and reset links as the config allows and places SureBtn
		/// at y -317. Code mode hides both links and places SureBtn at y -297.
		/// </summary>
		private void SetupEmailLoginTypeUI()
		{
			if (m_EmailLoginType == FenreNixEmailLoginType.Pwd)
			{
				VerCodeGameObject.SetActive(false);
				PwdGameObject.SetActive(true);
				SwitchEmailTypeText.text = GHLocalizationUtil.GetLocalizedString("GH_login_with_verification_code");
				RegisterText.SetActive(GHConfig.APP_CONFIGUR_INFO.emailRegister);
				ResetPwdText.SetActive(GHConfig.APP_CONFIGUR_INFO.emailResetPwd);

				RectTransform sureRect = SureBtn.gameObject.transform.GetComponent<RectTransform>();
				sureRect.anchoredPosition = new Vector3(0, -317, 0);
			}
			else
			{
				VerCodeGameObject.SetActive(true);
				PwdGameObject.SetActive(false);
				SwitchEmailTypeText.text = GHLocalizationUtil.GetLocalizedString("GH_password_login");
				RegisterText.gameObject.SetActive(false);
				ResetPwdText.gameObject.SetActive(false);

				RectTransform sureRect = SureBtn.gameObject.transform.GetComponent<RectTransform>();
				sureRect.anchoredPosition = new Vector3(0, -297, 0);
			}

			// The link for changing the sub-mode only makes sense when both email login kinds are
			// enabled.
			if (GHConfig.APP_CONFIGUR_INFO.emailCodeLogin && GHConfig.APP_CONFIGUR_INFO.emailPwdLogin)
			{
				SwitchEmailTypeText.gameObject.SetActive(true);
			}
			else
			{
				SwitchEmailTypeText.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Each provider button is shown only if its type is in LoginTypes.
		/// </summary>
		private void SetupThirdLoginTypeUI()
        {
			List<FenreNixLoginType> loginTypes = GHConfig.APP_CONFIGUR_INFO.LoginTypes;

			if (loginTypes.Contains(FenreNixLoginType.Line))
			{
				LineBtn.gameObject.SetActive(true);
			}
            else
            {
				LineBtn.gameObject.SetActive(false);
			}

			if (loginTypes.Contains(FenreNixLoginType.Twitter))
			{
				TwitterBtn.gameObject.SetActive(true);
			}
			else
			{
				TwitterBtn.gameObject.SetActive(false);
			}

			if (loginTypes.Contains(FenreNixLoginType.Apple))
			{
				AppleBtn.gameObject.SetActive(true);
			}
			else
			{
				AppleBtn.gameObject.SetActive(false);
			}

			if (loginTypes.Contains(FenreNixLoginType.Google))
			{
				GoogleBtn.gameObject.SetActive(true);
			}
			else
			{
				GoogleBtn.gameObject.SetActive(false);
			}

			if (loginTypes.Contains(FenreNixLoginType.Facebook))
			{
				FacebookBtn.gameObject.SetActive(true);
			}
			else
			{
				FacebookBtn.gameObject.SetActive(false);
			}

			// With no provider listed, the shown size drops by the MoreLoginTypeGameObject height
			// (for example 700 - 150 = 550), but m_BgHeight itself is left unchanged.
			if (!loginTypes.Contains(FenreNixLoginType.Line) &&
				!loginTypes.Contains(FenreNixLoginType.Twitter) &&
				!loginTypes.Contains(FenreNixLoginType.Apple) &&
				!loginTypes.Contains(FenreNixLoginType.Google) &&
				!loginTypes.Contains(FenreNixLoginType.Facebook))
			{
				RectTransform moreLoginTitleRect = MoreLoginTypeGameObject.transform.GetComponent<RectTransform>();
				RectTransform bgRect = gameObject.transform.GetComponent<RectTransform>();
				bgRect.sizeDelta = new Vector2(m_BgWidth, m_BgHeight - moreLoginTitleRect.sizeDelta.y);

				MoreLoginTypeGameObject.SetActive(false);
			}
			else
			{
				RectTransform bgRect = gameObject.transform.GetComponent<RectTransform>();
				bgRect.sizeDelta = new Vector2(m_BgWidth, m_BgHeight);

				MoreLoginTypeGameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Opens the register or reset dialog under the object named "Canvas"; a successful result
		/// there counts as an Email login.
		/// </summary>
		private void ShowRegisterAccAndResetPwdDlg(FenreNixRegisterAccAndResetPwdActionType actionType)
		{
            if (!AgreementToggle.isOn)
            {
				FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_check_privacy_service"));
				return;
			}

			GameObject registerAccAndResetPwdGameObject = UnityEngine.Object.Instantiate(Resources.Load("FenrenixInternationalUnity/ghomeprefab/FenreNixRegisterAccAndResetPwd", typeof(GameObject))) as GameObject;
			registerAccAndResetPwdGameObject.transform.SetParent(GameObject.Find("Canvas").transform, false);

			FenreNixRegisterAccAndResetPwd registerAccAndResetPwd = registerAccAndResetPwdGameObject.GetComponent<FenreNixRegisterAccAndResetPwd>();
			registerAccAndResetPwd.ActionType = actionType;

			registerAccAndResetPwd.Callback = (int code, string msg, Dictionary<string, string> response) =>
			{
				if (code == 0)
				{
					HandleLoginResult(code, msg, response, FenreNixLoginType.Email);
				}
				else
				{
					FenreNixUtils.ShowToastUI(msg);
				}
			};
		}

		/// <summary>
		/// Checks run in order: agreement, email format, then the sub-mode's own field. Code mode
		/// also needs the flowId that SendVerCode stores.
		/// </summary>
		public void EmailLogin()
        {
			if (!AgreementToggle.isOn)
			{
				FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_check_privacy_service"));
				return ;
			}

			string emailAccount = AccountInput.text;
			if (string.IsNullOrEmpty(emailAccount) || !FenreNixUtils.IsEmail(emailAccount))
			{
				FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_correct_format_email"));
				return;
			}

			if (m_EmailLoginType == FenreNixEmailLoginType.Pwd)
			{
				string pwd = PwdInput.text;
				if (string.IsNullOrEmpty(pwd))
				{
					FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_password"));
					return;
				}

				PwdLogin(emailAccount, pwd);
			}
			else
			{
				if (string.IsNullOrEmpty(m_FlowId))
				{
					FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_obtain_code_before_logging"));
					return;
				}

				string code = VerCodeInput.text;
				if (string.IsNullOrEmpty(code))
				{
					FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_correct_code"));
					return;
				}

				VerCodeLogin(emailAccount, code, m_FlowId);
			}
		}

		/// <summary>
		/// Two server steps: the init call returns a flowId, then the login call uses it. SureBtn
		/// stays disabled until a branch ends.
		/// </summary>
		private void PwdLogin(string acc, string pwd)
		{
			SureBtn.interactable = false;

			GHServerApi.EmailPwdLoginInit(acc, (GHError error, GHUEInitResponse responseData) =>
			{
				if (error.code == GHError.CODE_NONE)
				{
					string flowId = responseData.flowId;

                    if (string.IsNullOrEmpty(flowId))
                    {
						SureBtn.interactable = true;

						FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_system_error"));
						return;
					}

                    GHServerApi.EmailPwdLogin(flowId, acc, pwd, (GHError err, GHLoginSuccessInfo response) =>
                    {
						if (err.code == GHError.CODE_NONE)
						{
							//有图形验证
							if (!string.IsNullOrEmpty(response.nextAction))
							{
								if (response.nextAction == "8")
								{
									// SureBtn stays disabled while the captcha is open;
									// PicCheckPwdLogin re-enables it when it finishes.
									PicCheckPwdLogin(response.captchaParams, flowId);
									return;
                                }

								SureBtn.interactable = true;
								FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_system_error") + "(nextAction error)");
								return;
							}

							SureBtn.interactable = true;
							HandleLoginResult(0, err.msg, response.ToDictionary(), FenreNixLoginType.Email);
						}
                        else
                        {
							SureBtn.interactable = true;
							FenreNixUtils.ShowToastUI(err.msg);
						}
					});
				}
				else
				{
					SureBtn.interactable = true;
					FenreNixUtils.ShowToastUI(error.msg);
				}
			});
		}

		/// <summary>
		/// Submits the captcha output under the same flowId and repeats itself while the server
		/// keeps answering "8". A non-zero captcha result only re-enables SureBtn, with no toast.
		/// </summary>
		private void PicCheckPwdLogin(string captchaInfo, string flowId)
        {
			ShowWebCaptcha(captchaInfo, (int code, string msg, string outInfo) =>
			{
				if(code == 0)
                {
                    GHServerApi.EmailPicCheckPwdLogin(flowId, outInfo, (GHError err, GHLoginSuccessInfo response) =>
                    {
						if (err.code == GHError.CODE_NONE)
						{
							//有图形验证
							if (!string.IsNullOrEmpty(response.nextAction))
							{
								if (response.nextAction == "8")
								{
									PicCheckPwdLogin(response.captchaParams, flowId);
									return;
								}

								SureBtn.interactable = true;
								FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_system_error") + "(nextAction error)");
								return;
							}

							SureBtn.interactable = true;
							HandleLoginResult(0, err.msg, response.ToDictionary(), FenreNixLoginType.Email);
						}
                        else
                        {
							SureBtn.interactable = true;
							FenreNixUtils.ShowToastUI(err.msg);
						}
					});
                }
                else
                {
					SureBtn.interactable = true;
				}
			});
		}

		/// <summary>
		/// A single server call with the stored flowId; SureBtn is re-enabled before the result is
		/// handled.
		/// </summary>
		private void VerCodeLogin(string acc, string code,string flowId)
        {
			SureBtn.interactable = false;

			GHServerApi.EmailSMSCodeLogin(flowId, acc, code, (GHError err, GHLoginSuccessInfo response) =>
			{
				SureBtn.interactable = true;
				if (err.code == GHError.CODE_NONE)
				{
					HandleLoginResult(0, err.msg, response.ToDictionary(), FenreNixLoginType.Email);
				}
				else
                {
					FenreNixUtils.ShowToastUI(err.msg);
				}
			},true); //验证码登录时发送event 事件，目的是其他页面关闭此dlg
		}

		/// <summary>
		/// m_IsSendSms is set before any network call so repeated taps are ignored. Each failure
		/// branch clears it, while success keeps it set through the countdown.
		/// </summary>
		public void SendVerCode()
		{
			GHDebug.Log("CalvoRix: 发送验证码");
			if (m_IsSendSms)
				return;

			if (!AgreementToggle.isOn)
			{
				FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_check_privacy_service"));
				return;
			}

			string emailAccount = AccountInput.text;
			if (string.IsNullOrEmpty(emailAccount) || !FenreNixUtils.IsEmail(emailAccount))
			{
				FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_input_correct_format_email"));
				return;
			}

			m_IsSendSms = true;
			GHServerApi.EmailCodeLoginInit(emailAccount, (GHError error, GHUEInitResponse responseData) =>
			{
				if (error.code == GHError.CODE_NONE)
				{
					string flowId = responseData.flowId;

					m_FlowId = flowId;

					// m_FlowId has already been overwritten here, so a failed init also leaves
					// EmailLogin blocked in code mode.
					if (string.IsNullOrEmpty(flowId))
					{
						m_IsSendSms = false;
						FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_system_error"));
						return;
					}

					GHServerApi.EmailSendCode(emailAccount, flowId, (GHError err, GHGeneral response) =>
					{
						if (err.code == GHError.CODE_NONE)
						{
							//需要发送验证码
							if (string.IsNullOrEmpty(response.nextAction))
							{
							    m_CountDownTime = COUNTDOWN_DURATION;
								CountDown();
								return;
							}

							//有图形验证
							if (response.nextAction == "8")
							{
								// The send guard stays set while the captcha is open;
								// PicCheckSendVerCode clears it on failure or cancel.
								PicCheckSendVerCode(response.captchaParams, flowId);
								return;
							}

							//有呼叫验证 如果有获接口就刷新

							m_IsSendSms = false;
							FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_system_error") + "(nextAction error)");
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
			},"emailCodeLogin");
		}

		/// <summary>
		/// Mirrors the send step after a captcha: it retries with the same flowId while the server
		/// answers "8", and starts the countdown on an empty nextAction.
		/// </summary>
		public void PicCheckSendVerCode(string captchaInfo, string flowId)
		{
			ShowWebCaptcha(captchaInfo, (int code, string msg, string outInfo) =>
			{
				if (code == 0)
				{
					GHServerApi.PicCheckEmailSendCode(outInfo, flowId, (GHError err, GHGeneral response) =>
					{
						if (err.code == GHError.CODE_NONE)
						{
							//需要发送验证码
							if (string.IsNullOrEmpty(response.nextAction))
							{
								m_CountDownTime = COUNTDOWN_DURATION;
								CountDown();
								return;
							}

							//有图形验证
							if (response.nextAction == "8")
							{
								PicCheckSendVerCode(response.captchaParams, flowId);
								return;
							}

							//有呼叫验证 如果有获接口就刷新

							m_IsSendSms = false;
							FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_system_error") + "(nextAction error)");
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
				}
			});
		}

		/// <summary>
		/// Reschedules itself by method name through Invoke every second, so renaming it breaks the
		/// loop. Starting at 60 it shows "60s", then "59s" down to "01s". At zero it restores the
		/// send label and clears the guard, giving 60 visible ticks.
		/// </summary>
		private void CountDown()
		{
			if (m_CountDownTime > 0)
			{
				// Re-set on each tick so the guard holds for the whole countdown.
				m_IsSendSms = true;
				if (SendCodeText != null)
				{
					// The {0:00} format pads single digits, so 5 shows as "05s".
					SendCodeText.text = string.Format("{0:00}s", m_CountDownTime);
					SendCodeText.color = new Color32(153, 153, 153, 255);
				}

				m_CountDownTime--;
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
		/// Creates the captcha dialog under "Canvas". Its callback's third argument is what the
		/// callers forward to the server.
		/// </summary>
		private void ShowWebCaptcha(string captchaString, GCallback<string> callback)
		{
			GameObject webCaptchaGameObject = UnityEngine.Object.Instantiate(Resources.Load("FenrenixInternationalUnity/ghomeprefab/FenreNixWebCaptcha", typeof(GameObject))) as GameObject;
			webCaptchaGameObject.transform.SetParent(GameObject.Find("Canvas").transform, false);

			FenreNixWebCaptcha webCaptcha = webCaptchaGameObject.GetComponent<FenreNixWebCaptcha>();

			webCaptcha.CaptchaParString = captchaString;

			webCaptcha.Callback = callback;
		}

		public void RegisterAcc()
		{
			ShowRegisterAccAndResetPwdDlg(FenreNixRegisterAccAndResetPwdActionType.RegisterAcc);
		}

		public void ResetPwd()
		{
			ShowRegisterAccAndResetPwdDlg(FenreNixRegisterAccAndResetPwdActionType.ResetPwd);
		}

		/// <summary>
		/// Flips the sub-mode and redoes the layout; it leaves the inputs and m_FlowId as they are.
		/// </summary>
		public void SwitchEmailLoginType()
		{
			if (m_EmailLoginType == FenreNixEmailLoginType.Pwd)
			{
				m_EmailLoginType = FenreNixEmailLoginType.VerCode;
			}
			else
			{
				m_EmailLoginType = FenreNixEmailLoginType.Pwd;
			}
			SetupEmailLoginTypeUI();
		}

		/// <summary>
		/// Keeps the account field lowercase as the user types.
		/// </summary>
		void OnAccountInputFieldValueChanged(string inputInfo)
		{
			string lowerCaseString = inputInfo.ToLower();
			AccountInput.text = lowerCaseString;
		}

		public void GoogleLogin()
		{
			ShowThirdLoginDlg(FenreNixLoginType.Google);
		}

		public void AppleLogin()
		{
			ShowThirdLoginDlg(FenreNixLoginType.Apple);
		}

		public void FacebookLogin()
		{
			ShowThirdLoginDlg(FenreNixLoginType.Facebook);
		}

		public void TwitterLogin()
		{
			ShowThirdLoginDlg(FenreNixLoginType.Twitter);
		}

		public void LineLogin()
		{
			ShowThirdLoginDlg(FenreNixLoginType.Line);
		}

		/// <summary>
		/// The lambda captures loginType, so the saved last login type matches the provider that
		/// succeeded.
		/// </summary>
		private void ShowThirdLoginDlg(FenreNixLoginType loginType)
		{
			if (!AgreementToggle.isOn)
			{
				FenreNixUtils.ShowToastUI(GHLocalizationUtil.GetLocalizedString("GH_check_privacy_service"));
				return;
			}

			GameObject ghwebLoginGameObject = UnityEngine.Object.Instantiate(Resources.Load("FenrenixInternationalUnity/ghomeprefab/FenreNixWebLogin", typeof(GameObject))) as GameObject;
			ghwebLoginGameObject.transform.SetParent(GameObject.Find("Canvas").transform, false);

			FenreNixWebLoginManager ghwebViewLogin = ghwebLoginGameObject.GetComponent<FenreNixWebLoginManager>();
			ghwebViewLogin.LoginType = loginType;
			ghwebViewLogin.ManagerActionType = FenreNixWebManagerActionType.Login;

			ghwebViewLogin.Callback = (code, msg, response) =>
			{
				if (code == 0)
				{
					HandleLoginResult(code, msg, response, loginType);
				}
				else
				{
					FenreNixUtils.ShowToastUI(msg);
				}
			};
		}
		/// <summary>
		/// Unknown, used only by ClosePage, is not saved, so cancelling keeps the previous last
		/// login type for the next InitData.
		/// </summary>
		private void HandleLoginResult(int code, string msg, Dictionary<string, string> response, FenreNixLoginType loginType)
		{
			if (loginType != FenreNixLoginType.Unknown)
			{
				//保存登录类型
				PlayerPrefs.SetInt(GHConfig.KEY_LAST_LOGIN_TYPE, (int)loginType);
			}

			// Callback runs before Destroy so the receiver gets the result while the panel still
			// exists.
			if (Callback != null)
			{
				Callback(code, msg, response);
			}

			try
			{
				Destroy(gameObject);
			}
			catch
			{
                GHDebug.Log("Destroy exception HomeLogin ");
			}
		}

		public void ServiceAgreement()
		{
			// The URL comes from PlayerPrefs under the service-agreement key.
			GHFlowManager.Instance.ShowHtmlDlg(PlayerPrefs.GetString(GHConfig.KEY_AGREEMENT_URL_SERVICE), "", false, null, null, GHLocalizationUtil.GetLocalizedString("GH_User_Service_Agreement_no_sign"));
		}

		public void PrivacyAgreement()
		{
			// The URL comes from PlayerPrefs under the privacy-agreement key.
			GHFlowManager.Instance.ShowHtmlDlg(PlayerPrefs.GetString(GHConfig.KEY_AGREEMENT_URL_PRIVACY), "", false, null, null, GHLocalizationUtil.GetLocalizedString("GH_Privacy_Agreement_no_sign"));
		}

		public void ClosePage()
		{
			// Cancelling reports FenreNixTError.CODE_CANCEL with a null response and closes the
			// panel.
			HandleLoginResult(FenreNixTError.CODE_CANCEL, GHLocalizationUtil.GetLocalizedString("GH_cancel_login"), null, FenreNixLoginType.Unknown);
		}

		/// <summary>
		/// Only in Email mode, Tab moves focus from the account field to the password or code
		/// field. From either of those it returns to the account field. Update polls it every
		/// frame.
		/// </summary>
		void GetTabDown()
		{
			if (m_LoginPageType != FenreNixLoginPageType.Email) return;
			if (Input.GetKeyDown(KeyCode.Tab))
			{
				if (AccountInput.isFocused)
				{
					if (m_EmailLoginType == FenreNixEmailLoginType.Pwd)
					{
						PwdInput.Select();
					}
					else
					{
						VerCodeInput.Select();
					}
				}
				else if (PwdInput.isFocused || VerCodeInput.isFocused)
				{
					AccountInput.Select();
				}
			}
		}
		void Update()
		{
			GetTabDown();
		}
	}
}
