/*
 * Displays a server-issued login QR code whenever the panel is enabled and polls its status until
 * it is logged in, expired or failed. GetLoginQRCode fetches a code and starts a poll chain for
 * its key. Each poll answer goes through RefreshQRCodeStatus, which updates icon, text and shadow
 * and, on Logined, hands user id, ticket, login type and confirm channel to Callback. m_HasEnable
 * gates every UI update and reschedule, so answers arriving after disable are ignored. Update
 * keeps the agreement panel visible while the agreement toggle is off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;
using CalvoRix.Networking;

namespace CalvoRix
{

    public class FenreNixQRCodeManager : MonoBehaviour
    {
        public Image QRCodeImage;
        public Text QRCodeScanStatusText;
        public GameObject QRCodeShadowImage;
        public Image QRCodeScanStatusImage;
        public Toggle AgreementToggle;
        public GameObject AgreementPanelObject;
        public GCallback Callback;

        /// <summary>
        /// True between OnEnable and OnDisable or OnDestroy; checked before touching the UI or
        /// scheduling another poll.
        /// </summary>
        private bool m_HasEnable = false;
        /// <summary>
        /// Set while a fetch is in flight so a second GetLoginQRCode does not start a parallel
        /// request; cleared first thing in the fetch callback.
        /// </summary>
        private bool m_IsGettingCode = false;

        private FenreNixQRCodeLoginResponse m_QRCodeLoginResponse;
        // 二维码的KEY
        private string m_CurrentCodeKey;
        /// <summary>
        /// Keys of codes replaced by a newer fetch; a poll answer for any of these is dropped,
        /// which ends that key's poll chain.
        /// </summary>
        private List<string> m_DisabledCodeKeys = new List<string>();
        // The sprite of the code shown last; destroyed with its texture when the next one loads.
        private Sprite m_QRCodeSprite;

        void OnDestroy() {
            m_HasEnable = false;
            GHDebug.Log("=FenreNixQRCodeManager=OnDestroy===");
        }
        // Use this for initialization
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            CheckAgreementStatus();
        }

        // 当控件显示时, 刷新二维码
        void OnEnable() {
            Debug.Log("FenreNixQRCodeManager OnEnable");
            m_HasEnable = true;
            // Every time the panel is shown it fetches a fresh code instead of reusing the
            // previous one.
            GetLoginQRCode();
        }

        private void OnDisable()
        {
            m_HasEnable = false;
            Debug.Log("FenreNixQRCodeManager OnDisable");
        }

        // 检查隐私协议,
        private void CheckAgreementStatus()
        {
            // Runs every frame from Update; the activeSelf checks make SetActive and the log fire
            // only when the state actually changes.
            if (AgreementToggle.isOn)
            {
                if (AgreementPanelObject.activeSelf) {
                    GHDebug.Log("AgreementPanelObject 隐藏");
                    AgreementPanelObject.SetActive(false);
                }
            }
            else
            {
                if (!AgreementPanelObject.activeSelf)
                {
                    GHDebug.Log("AgreementPanelObject 显示");
                    AgreementPanelObject.SetActive(true);
                }
            }
        }

        void ShowQRCode(string picData)
        {
            // Skipped when hidden, so a late server answer does not draw into an inactive panel.
            if (!m_HasEnable || this.gameObject == null || !this.gameObject.activeSelf) {
                return;
            }
            QRCodeScanStatusImage.gameObject.SetActive(false);
            QRCodeScanStatusImage.sprite = null;
            QRCodeScanStatusText.text = GHLocalizationUtil.GetLocalizedString("GH_QR_scan_authorization");
            Texture2D returnTexture = new Texture2D(250, 250);
            // Strips a data-URI prefix: for "data:image/png;base64,iVBO" the index is 15, and
            // adding the 7 characters of "base64," starts the payload at 22.
            var startIndex = picData.IndexOf("base64,");
            string imageString = picData.Substring(startIndex + 7);
            byte[] imageBytes = Convert.FromBase64String(imageString);
            // LoadImage replaces the 250x250 placeholder with the decoded image's own size, so the
            // sprite rect below uses the real dimensions.
            returnTexture.LoadImage(imageBytes);
            Sprite imageSprite = Sprite.Create(returnTexture, new Rect(0, 0, returnTexture.width, returnTexture.height), new Vector2(0.5f, 0.5f), 100);
            // The previous sprite and its texture are destroyed so each refresh does not leave an
            // old texture behind.
            if (m_QRCodeSprite != null)
            {
                Destroy(m_QRCodeSprite.texture);
                Destroy(m_QRCodeSprite);
            }
            m_QRCodeSprite = imageSprite;
            QRCodeImage.sprite = imageSprite;
        }

        void RefreshQRCodeStatus(FenreNixQRCodeLoginResponse data)
        {
            if (!m_HasEnable || this.gameObject == null || !this.gameObject.activeSelf) {
                return;
            }
            // Stored so RefreshQRCode can tell whether a new code is needed; a status matching
            // none of the branches below only syncs the shadow with the icon.
            m_QRCodeLoginResponse = data;
            // A null response means the fetch or a poll failed, so the image is cleared under the
            // refresh icon; an expired code keeps its image with the expired text.
            if (data == null || data.codeStatus == FenreNixQRCodeStatus.Expire)
            {
                QRCodeScanStatusImage.gameObject.SetActive(true);
                QRCodeScanStatusImage.sprite = Resources.Load<Sprite>("FenreNixInternationalUnity/ghomeres/ghrefresh_qrcode");

                if (data == null)
                {
                    QRCodeScanStatusText.text = GHLocalizationUtil.GetLocalizedString("GH_QR_code_loading_failed");
                    QRCodeImage.sprite = null;
                }
                else
                {
                    QRCodeScanStatusText.text = GHLocalizationUtil.GetLocalizedString("GH_QR_code_expired");
                }
                
            } else if ( data.codeStatus == FenreNixQRCodeStatus.NoScanned || data.codeStatus == FenreNixQRCodeStatus.Scanned) {

                if (data.codeStatus == FenreNixQRCodeStatus.NoScanned)
                {
                    // 不显示 扫描状态
                    QRCodeScanStatusImage.gameObject.SetActive(false);
                    QRCodeScanStatusImage.sprite = null;
                    QRCodeScanStatusText.text = GHLocalizationUtil.GetLocalizedString("GH_QR_scan_authorization");
                }
                else
                {
                    QRCodeScanStatusImage.gameObject.SetActive(true);
                    QRCodeScanStatusImage.sprite = Resources.Load<Sprite>("FenreNixInternationalUnity/ghomeres/ghduihuao");
                    QRCodeScanStatusText.text = GHLocalizationUtil.GetLocalizedString("GH_QR_scanned");
                }

            } else if (data.codeStatus == FenreNixQRCodeStatus.Logined) {
                QRCodeScanStatusImage.gameObject.SetActive(true);
                QRCodeScanStatusImage.sprite = Resources.Load<Sprite>("FenreNixInternationalUnity/ghomeres/ghduihuao");
                QRCodeScanStatusText.text = GHLocalizationUtil.GetLocalizedString("GH_QR_logging_in");

                // 构造 dic
                Dictionary<string, string> callbackDic = new Dictionary<string, string>();
                callbackDic.Add("userid", data.userid);
                callbackDic.Add("ticket", data.ticket);
                callbackDic.Add("loginType", data.loginType.ToString());
                callbackDic.Add("confirmChannel", data.confirmChannel);
                
                // The ticket goes out with code 0 and "success"; without a Callback it is not
                // passed anywhere, and polling stops either way because Logined ends the chain.
                if (this.Callback != null)
                {
                    this.Callback(0, "success", callbackDic);
                }
            }

            // 遮罩与扫描状态图标同步显示
            QRCodeShadowImage.SetActive(QRCodeScanStatusImage.gameObject.activeSelf);
        }

        /// <summary>
        /// 重置二维码,为刷新(点击刷新按钮)做准备
        /// </summary>
        void ResetQRCode()
        {
            if (!m_HasEnable || this.gameObject == null || !this.gameObject.activeSelf) {
                return;
            }
            // Clearing the stored response lets RefreshQRCode fetch again if the new fetch never
            // arrives.
            m_QRCodeLoginResponse = null;
            QRCodeScanStatusImage.gameObject.SetActive(false);
            QRCodeScanStatusImage.sprite = null;
            QRCodeScanStatusText.text = GHLocalizationUtil.GetLocalizedString("GH_QR_getting_code");
            QRCodeImage.sprite = null;
            QRCodeShadowImage.SetActive(QRCodeScanStatusImage.gameObject.activeSelf);
        }

        public void RefreshQRCode()
        {
            // Refresh only replaces a missing or expired code; clicks while a code is waiting,
            // scanned or logging in do nothing.
            if (m_QRCodeLoginResponse == null || m_QRCodeLoginResponse.codeStatus == FenreNixQRCodeStatus.Expire)
            {
                GetLoginQRCode();
            }
        }

        private void GetLoginQRCode()
        {
            // Reset runs before the in-flight check, so a repeated call still clears the display
            // while the first request's answer is awaited.
            ResetQRCode();
            if (m_IsGettingCode)
            {
                GHDebug.Log("正在获取二维码");
                return;
            }
            m_IsGettingCode = true;
            GHServerApi.GetQRLoginCode((GHError error, FenreNixQRCodeResponse response) => {
                m_IsGettingCode = false;
                // A non-zero error, a missing response or empty picData all count as failure and
                // show the load-failed state.
                if (error.code != 0 || response == null || response.picData == null || response.picData.Length == 0)
                {
                    // 二维码获取失败, 提示刷新
                    RefreshQRCodeStatus(null);
                }
                else
                {
                    // 展示二维码
                    if (m_CurrentCodeKey != null)
                    {
                        // The previous key is retired before switching, so its pending poll answer
                        // is ignored when it arrives.
                        m_DisabledCodeKeys.Add(m_CurrentCodeKey);
                    }
                    m_CurrentCodeKey = response.codeKey;
                    ShowQRCode(response.picData);
                    // Starts a new poll chain for this key; earlier chains end when their key is
                    // found in m_DisabledCodeKeys.
                    LoopLoginQRCode(response.codeKey);

                }
            });
        }

        /// <summary>
        /// 扫码状态检测
        /// 轮询：不断远端服务器查询扫码状态,如果返回正确则构造Dictionary 请求 GCallback回调 ,进入下一轮轮询;否则提示刷新
        /// </summary>
        /// <param name="codeKey">Code key.</param>
        void LoopLoginQRCode(string codeKey)
        {
            GHDebug.Log("LoopLoginQRCode");
            // One poll per call; the chain continues only through the rescheduling below.
            if (!m_HasEnable || this.gameObject == null || !this.gameObject.activeSelf) {
                return;
            }
            GHServerApi.LoopQRLoginCodeStatus(codeKey, (GHError error, FenreNixQRCodeLoginResponse response) =>
            {
                // A late answer for a replaced key is dropped without touching the UI and without
                // rescheduling.
                if (m_DisabledCodeKeys.Contains(codeKey)) {
                    GHDebug.Log("上一个codekey过期了：" + codeKey);
                    return;
                }
                if (error.code != 0 || response == null)
                {
                    // 二维码获取失败, 提示刷新
                    RefreshQRCodeStatus(null);
                }
                else
                {
                    RefreshQRCodeStatus(response);

                    // Only NoScanned and Scanned are waiting states; Logined, Expire or any other
                    // status ends the chain.
                    if (response.codeStatus == FenreNixQRCodeStatus.NoScanned ||
                    response.codeStatus == FenreNixQRCodeStatus.Scanned)
                    {
                        if (m_HasEnable && this.gameObject != null && this.gameObject.activeSelf) {
                            // The next poll runs 2 seconds later; the coroutine belongs to this
                            // component, and Unity stops it if the GameObject is deactivated.
                            StartCoroutine(DelayToInvokeDo(() => { LoopLoginQRCode(codeKey); }, 2));
                        }
                    }
                }
            });
        }


        private IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
        {
            // After the wait the panel state is checked again, since it may have been hidden
            // during the delay.
            yield return new WaitForSeconds(delaySeconds);
            ///二维码显示的时候才去循环查询，不再进行下一步了
            if (m_HasEnable && this.gameObject != null && this.gameObject.activeSelf) {
                action();
            }
        }
    }
}
