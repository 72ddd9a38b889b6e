/*
 * Shows the user which third-party platforms their account has not yet bound and opens a bind
 * dialog for the one they pick. Start shows each platform button only when that platform's company
 * ID is in DataResponse.unbindCompanyIds, so DataResponse must be assigned before Start runs.
 * Platform buttons open a web login prefab set to bind mode, and the email button opens a separate
 * email dialog. A successful result from either dialog, or closing the page, goes out through
 * Callback, and then this panel destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CalvoRix
{

    public class FenreNixBindAcct : MonoBehaviour
    {
        /// <summary>
        /// Receives the final result as code, message and data. If it is null, the result is
        /// dropped, but the panel is still destroyed.
        /// </summary>
        public GCallback Callback;

        public GameObject EmptyTips;

        public GameObject BindPlatfromsGameObject;

        //未绑定平台列表
        public Button LineBtn;
        public Button TwitterBtn;
        public Button AppleBtn;
        public Button GoogleBtn;
        public Button FacebookBtn;
        public Button EmailBtn;

        // sdk第三方平台
        public GHNotBindPlatformsResponse DataResponse;

        void Start()
        {
            // Each button is toggled on its own, so any mix of platforms can appear. Buttons for
            // platforms that are already bound stay hidden.
            AppleBtn.gameObject.SetActive(DataResponse.unbindCompanyIds.Contains(LoginConstants.COMPANY_ID_APPLE));
            GoogleBtn.gameObject.SetActive(DataResponse.unbindCompanyIds.Contains(LoginConstants.COMPANY_ID_GOOGLE));
            LineBtn.gameObject.SetActive(DataResponse.unbindCompanyIds.Contains(LoginConstants.COMPANY_ID_LINE));
            TwitterBtn.gameObject.SetActive(DataResponse.unbindCompanyIds.Contains(LoginConstants.COMPANY_ID_TWITTER));
            FacebookBtn.gameObject.SetActive(DataResponse.unbindCompanyIds.Contains(LoginConstants.COMPANY_ID_FACEBOOK));
            EmailBtn.gameObject.SetActive(DataResponse.unbindCompanyIds.Contains(LoginConstants.COMPANY_ID_EMAIL));
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// 谷歌账号绑定
        /// </summary>
        public void GoogleBind()
        {
            ShowThirdBindDlg(FenreNixLoginType.Google);
        }

        /// <summary>
        /// 苹果账号绑定
        /// </summary>
        public void AppleBind()
        {
            ShowThirdBindDlg(FenreNixLoginType.Apple);
        }

        /// <summary>
        /// Facebook账号绑定
        /// </summary>
        public void FacebookBind()
        {
            ShowThirdBindDlg(FenreNixLoginType.Facebook);
        }

        /// <summary>
        /// 推特账号绑定
        /// </summary>
        public void TwitterBind()
        {

            ShowThirdBindDlg(FenreNixLoginType.Twitter);
        }

        /// <summary>
        /// Line账号绑定
        /// </summary>
        public void LineBind()
        {
            ShowThirdBindDlg(FenreNixLoginType.Line);
        }

        public void EmailBind()
        {
            ShowEmailBindDialog();
        }

        private void ShowEmailBindDialog()
        {
            Object dialogPrefab = Resources.Load("FenrenixInternationalUnity/ghomeprefab/FenreNixEmailBindDialog", typeof(GameObject));
            GameObject dialogObject = Instantiate(dialogPrefab as GameObject);
            // GameObject.Find returns the first active object named "Canvas". If there is none,
            // reading transform throws. Passing false keeps the prefab's own local layout under
            // the canvas.
            dialogObject.transform.SetParent(GameObject.Find("Canvas").transform, false);
            var acctBindManager = dialogObject.GetComponent<GHEmailAcctBind>();
            acctBindManager.Callback = (code, msg, response) =>
            {
                // Only code 0 closes this panel. Any other code just shows msg as a toast, leaving
                // the panel open for another try.
                if (code == 0)
                {
                    HandleBindAcctResult(code, msg, response);

                }
                else
                {
                    FenreNixUtils.ShowToastUI(msg);
                }
            };
        }

        private void ShowThirdBindDlg(FenreNixLoginType bindType)
        {

            Object res = Resources.Load("FenrenixInternationalUnity/ghomeprefab/FenreNixWebLogin", typeof(GameObject));
            GameObject webLoginObject = Instantiate(res as GameObject);
            webLoginObject.transform.SetParent(GameObject.Find("Canvas").transform, false);
            var webLoginManager = webLoginObject.GetComponent<FenreNixWebLoginManager>();
            // These fields are set right after Instantiate returns, which is before the new
            // component's Start method runs.
            webLoginManager.LoginType = bindType;
            webLoginManager.ManagerActionType = FenreNixWebManagerActionType.Bind;
            webLoginManager.Callback = (code, msg, response) =>
            {
                if (code == 0)
                {
                    HandleBindAcctResult(code, msg, response);
                }
                else
                {
                    FenreNixUtils.ShowToastUI(msg);
                }
            };
        }

        private void HandleBindAcctResult(int code, string msg, Dictionary<string, string> data)
        {
            // Callback runs before Destroy, so the receiver gets the result while this panel still
            // exists. Unity destroys the object only at the end of the frame.
            Callback?.Invoke(code, msg, data);

            try
            {
                Destroy(gameObject);
            }
            catch
            {
                GHDebug.Log("Destroy exception FenreNixBindAcct ");
            }
        }

        public void ClosePage()
        {
            // Cancelling goes through the same path as success, with CODE_CANCEL and null data.
            // Callback receivers must therefore accept a null dictionary.
            HandleBindAcctResult(FenreNixTError.CODE_CANCEL, GHLocalizationUtil.GetLocalizedString("GH_cancel_bind"), null);
        }
    }
}
