/*
 * Drives QR sign-in, account binding, web payment and the SDK's other dialogs through the UI as a
 * player would. Tests find objects by hierarchy path, click them and step frames, using SdkTest
 * helpers and a test server whose settings and records they read and change. Direct HTTP form
 * posts play the phone's part in QR sign-in. Each flow ends on the event raised for its method id
 * and checks that its dialog is gone. Private helpers open the login, bind and pay views, press
 * within the current frame, read the shown QR key and post phone actions.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using CalvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace Security.Tests
{
    /// <summary>Jobs 11 (QR sign-in), 18 (bind), 23 (pay), 28 (other dialogs) and the remind dialog of 26.</summary>
    public class QrBindPayTests : SdkTest
    {
        /// <summary>
        /// Unity names instantiated prefab copies with a (Clone) suffix, and the constants below
        /// build child paths from these roots.
        /// </summary>
        private const string Login = "FenreNixLogin(Clone)";
        private const string Switch = Login + "/SwitchScanLoginTypePanel";
        private const string Qr = Login + "/LoginContent/FenreNixQRCodeManager";
        private const string Status = Qr + "/QRCodeScanStatusText";
        private const string Bind = "GHBindPlatformsDialog(Clone)";
        private const string EmailBind = "FenreNixEmailBindDialog(Clone)/";
        private const string PayPage = "GHPayPage(Clone)";
        private const string Address = "mio@mail.example";
        /// <summary>
        /// Bound in this order, so round i expects the buttons from index i onward to still be
        /// shown.
        /// </summary>
        private static readonly string[] Providers = { "Google", "Facebook", "Apple", "Twitter", "Line" };

        [Fact]
        public void QrCodeConfirmedOnThePhoneSignsIn()
        {
            Init();
            string userid = SignUp(Address).userid;
            FenreNixTLogin.Logout();
            OpenLogin();
            // Before the agreement toggle is ticked, switching only shows the privacy toast, and
            // no QR panel appears.
            Click(Switch);
            Assert.Contains(L("GH_check_privacy_service"), Toasts());
            Assert.Null(Find(Qr));

            Click(Login + "/Agreement/AgreementToggle");
            Click(Switch);
            string key = ShownCode();
            // After the phone's scan, the status still reads the authorization prompt at 1.5 s and
            // must then change to scanned.
            Phone("scan", key);
            PlayerLoop.RunFor(1.5f);
            Assert.Equal(L("GH_QR_scan_authorization"), TextOf(Status));
            RunUntil(() => TextOf(Status) == L("GH_QR_scanned"), 1);

            // The phone's confirm with the user id completes the login: the event carries that id
            // and a ticket, and the dialog closes.
            FenreNixTLoginRet ret = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN, () => Phone("confirm", key, userid), 3);
            Assert.Equal(0, ret.RetCode);
            Assert.Equal(userid, ret.userid);
            Assert.False(string.IsNullOrEmpty(ret.ticket));
            Assert.Null(Find(Login));
        }

        [Fact]
        public void ExpiredCodeRefreshesAndRepliesForAReplacedCodeAreDropped()
        {
            Init();
            OpenLogin();
            // With zero expiry the first code is expired at once, so the refresh image and the
            // expired text appear.
            Server.Settings.qrExpirySeconds = 0;
            Click(Login + "/Agreement/AgreementToggle");
            Click(Switch);
            Assert.NotNull(Find(Qr + "/QRCodeScanStatusImage"));
            Assert.Equal(L("GH_QR_code_expired"), TextOf(Status));
            string expired = ShownCode();

            Server.Settings.qrExpirySeconds = 120;
            // Clicking the status image asks for a new code, which must differ from the expired
            // key.
            Click(Qr + "/QRCodeScanStatusImage");
            string key = ShownCode();
            Assert.NotEqual(expired, key);
            Phone("scan", key);
            RunUntil(() => TextOf(Status) == L("GH_QR_scanned"), 3);

            // 2 s (40 frames) later the next poll of this code is sent; in that same frame the
            // page goes to e-mail and back, so a new code is asked while that poll is pending.
            PlayerLoop.Step(40);
            Press(Switch);
            Press(Switch);
            // The replaced code's scanned state must not return: the old poll's reply is dropped,
            // a different key is shown, and the status is back to its first text.
            Assert.False(PlayerLoop.RunUntil(() => TextOf(Status) == L("GH_QR_scanned"), 5));
            Assert.NotEqual(key, ShownCode());
            Assert.Equal(L("GH_QR_scan_authorization"), TextOf(Status));
        }

        [Fact]
        public void BindAcctBindsEachProviderUntilAllAreBound()
        {
            Init();
            SignUp(Address);
            for (int i = 0; i < Providers.Length; i++)
            {
                OpenBindView();
                Assert.Null(Find(Bind + "/BindPlatforms/EmailBtn"));
                // Round i: the first i providers are bound and hidden. For example, i = 2 hides
                // Google and Facebook and leaves Apple, Twitter and Line. Email never shows for
                // this account, which signed up by e-mail.
                for (int j = 0; j < Providers.Length; j++)
                {
                    Assert.Equal(j >= i, Find(Bind + "/BindPlatforms/" + Providers[j] + "Btn") != null);
                }
                FenreNixTLoginRet ret = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.BINDACCT, () => Click(Bind + "/BindPlatforms/" + Providers[i] + "Btn"));
                Assert.Equal(0, ret.RetCode);
                // One frame after the event, both the bind dialog and the web sign-in view must be
                // gone.
                PlayerLoop.Step(1);
                Assert.Null(Find(Bind));
                Assert.Null(Find("FenreNixWebLogin(Clone)"));
            }

            // With all five bound, BindAcct answers CODE_BIND_ALL and opens no dialog.
            FenreNixTLoginRet all = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.BINDACCT, FenreNixTLogin.BindAcct);
            Assert.Equal(FenreNixTError.CODE_BIND_ALL, all.RetCode);
            Assert.Equal(L("GH_bind_all"), all.RetMsg);
            Assert.Null(Find(Bind));
        }

        [Fact]
        public void EmailBindWithItsCodeAfterAProviderSignIn()
        {
            Init();
            OpenLogin();
            Click(Login + "/Agreement/AgreementToggle");
            // Signing in through Google first means the bind view hides Google and offers Email
            // instead.
            Assert.Equal(0, Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN, () => Click(Login + "/MoreLoginType/GoogleBtn")).RetCode);

            OpenBindView();
            Assert.Null(Find(Bind + "/BindPlatforms/GoogleBtn"));
            Click(Bind + "/BindPlatforms/EmailBtn");
            Type(EmailBind + "AccountInput", Address);
            Click(EmailBind + "SendCodeBtn");
            // Frames run until the server has issued a code to this address, which is then typed
            // in.
            RunUntil(() => Server.LastCode(Address) != null);
            Type(EmailBind + "VerCodeInput", Server.LastCode(Address));
            FenreNixTLoginRet ret = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.BINDACCT, () => Click(EmailBind + "SureBtn"));

            Assert.Equal(0, ret.RetCode);
            // EmailBind ends in a slash for child paths, so it is trimmed to check the dialog
            // itself.
            Assert.Null(Find(EmailBind.TrimEnd('/')));
            Assert.Null(Find(Bind));
        }

        [Fact]
        public void BindAcctSignedOutFailsAndCloseCancels()
        {
            Init();
            // Signed out, BindAcct fails with a nonzero code, and no dialog appears.
            FenreNixTLoginRet signedOut = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.BINDACCT, FenreNixTLogin.BindAcct);
            Assert.NotEqual(0, signedOut.RetCode);
            Assert.Null(Find(Bind));

            SignUp(Address);
            OpenBindView();
            // Closing the open dialog raises CODE_CANCEL with the cancel text.
            FenreNixTLoginRet closed = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.BINDACCT, () => Click(Bind + "/CloseBtn"));
            Assert.Equal(FenreNixTError.CODE_CANCEL, closed.RetCode);
            Assert.Equal(L("GH_cancel_bind"), closed.RetMsg);
            Assert.Null(Find(Bind));
        }

        [Fact]
        public void PayShowsTheOrderPageAndReportsUnpaidOnClose()
        {
            Init();
            SignUp(Address);
            OpenPayPage();
            // Closing the page while the server has not marked the order paid reports
            // CODE_PAY_FAILED.
            FenreNixTBaseRet ret = Await<FenreNixTBaseRet>(FenreNixTMethodNameID.PAY_WEB_PAY, () => Click(PayPage + "/GHCloseWebShow"));
            Assert.Equal(FenreNixTError.CODE_PAY_FAILED, ret.RetCode);
            Assert.Equal("The order has not been paid", ret.RetMsg);
            Assert.Null(Find(PayPage));
        }

        [Fact]
        public void PaySucceedsForAnOrderMarkedPaidOrShipped()
        {
            Init();
            SignUp(Address);
            // Statuses 1 and 4 both count as paid, and MarkPaid must return true for the order id
            // read from the page URL.
            foreach (int status in new[] { 1, 4 })
            {
                Assert.True(Server.MarkPaid(OpenPayPage(), status));
                FenreNixTBaseRet ret = Await<FenreNixTBaseRet>(FenreNixTMethodNameID.PAY_WEB_PAY, () => Click(PayPage + "/GHCloseWebShow"));
                Assert.Equal(0, ret.RetCode);
                Assert.Equal(L("GH_pay_success"), ret.RetMsg);
            }
        }

        [Fact]
        public void PayFailsSignedOutOrForAnUnknownProduct()
        {
            Init();
            FenreNixTBaseRet signedOut = Await<FenreNixTBaseRet>(FenreNixTMethodNameID.PAY_WEB_PAY, () => FenreNixT.Pay("trace1", "g1", "1", "gem_60", "ext"));
            Assert.Equal(FenreNixTError.CODE_USER_NOT_LOGIN, signedOut.RetCode);

            SignUp(Address);
            FenreNixTBaseRet unknown = Await<FenreNixTBaseRet>(FenreNixTMethodNameID.PAY_WEB_PAY, () => FenreNixT.Pay("trace1", "g1", "1", "gem_0", "ext"));
            Assert.NotEqual(0, unknown.RetCode);
            // The message is a fixed prefix followed by the text Unknown product, and no pay page
            // opens.
            Assert.Equal("下单失败：Unknown product", unknown.RetMsg);
            Assert.Null(Find(PayPage));
        }

        [Fact]
        public void RegisterAcctDialogOpensAndCloses()
        {
            // Needs no Init: the dialog opens directly, and its close button removes it.
            GHFlowManager.Instance.ShowRegisterAcctDlg();
            Assert.NotNull(Find("GHRegisterAcct(Clone)"));
            Click("GHRegisterAcct(Clone)/CloseBtn");
            Assert.Null(Find("GHRegisterAcct(Clone)"));
        }

        [Fact]
        public void FacebookWebDialogLoadsTheFacebookPage()
        {
            Init();
            var codes = new List<int>();
            // The URL argument is not what loads, because the browser goes to the server's
            // Facebook webview path. The dialog then closes itself, and the five extra frames
            // check the callback ran exactly once with code 0.
            GHFlowManager.Instance.ShowFBLoginWebDlg("https://unused.example/", (code, msg) => codes.Add(code));
            PlayerLoop.Step(1);
            string url = Find("FenreNixWebLogin(Clone)/GHBrowserGUI").GetComponent<Browser>().Url;
            Assert.StartsWith(Server.BaseUrl + "/login/webview/facebook?", url);
            RunUntil(() => Find("FenreNixWebLogin(Clone)") == null);
            PlayerLoop.Step(5);
            Assert.Equal(new[] { 0 }, codes);
        }

        [Fact]
        public void HtmlDialogAgreesOrRefusesAndCloses()
        {
            const string html = "<html><body><p>Terms</p></body></html>";
            int agreed = 0, refused = 0;
            // Run twice, with a null URL and then an empty one, the HTML is shown as given. With
            // the flag set, the agree and refuse buttons replace the close button, and each choice
            // runs its callback once and closes the dialog.
            GHFlowManager.Instance.ShowHtmlDlg(null, html, true, () => agreed++, () => refused++, "title");
            PlayerLoop.Step(1);
            Assert.Equal("title", TextOf("GHWebShow(Clone)/TitleText"));
            Assert.Equal(html, Find("GHWebShow(Clone)/GHBrowserGUI").GetComponent<Browser>().PageText);
            Assert.NotNull(Find("GHWebShow(Clone)/GHActionButton"));
            Assert.Null(Find("GHWebShow(Clone)/GHCloseBtn"));
            Click("GHWebShow(Clone)/GHActionButton/AgreeBtn");
            Assert.Equal((1, 0), (agreed, refused));
            Assert.Null(Find("GHWebShow(Clone)"));

            GHFlowManager.Instance.ShowHtmlDlg("", html, true, () => agreed++, () => refused++, "title");
            PlayerLoop.Step(1);
            Click("GHWebShow(Clone)/GHActionButton/RefuseBtn");
            Assert.Equal((1, 1), (agreed, refused));
            Assert.Null(Find("GHWebShow(Clone)"));
        }

        [Fact]
        public void RemindDialogRunsItsCallbackThenCloses()
        {
            int ensured = 0, cancelled = 0;
            // Counts are cumulative across rounds, so the second round expects one ensure and one
            // cancel.
            foreach ((string button, int ensures, int cancels) in new[] { ("GHEnsure", 1, 0), ("GHCancel", 1, 1) })
            {
                FenreNixUtils.showRemindDlg("msg", () => ensured++, () => cancelled++, "OK", "Cancel");
                Assert.Equal("msg", TextOf("GHRemindDlg(Clone)/GHRemindText"));
                Assert.Equal("OK", TextOf("GHRemindDlg(Clone)/GHEnsure/Text"));
                Assert.Equal("Cancel", TextOf("GHRemindDlg(Clone)/GHCancel/Text"));
                Click("GHRemindDlg(Clone)/" + button);
                Assert.Equal((ensures, cancels), (ensured, cancelled));
                Assert.Null(Find("GHRemindDlg(Clone)"));
            }
        }

        private void OpenLogin()
        {
            FenreNixTLogin.Login();
            // Three frames pass before the login dialog is required to exist.
            PlayerLoop.Step(3);
            Assert.NotNull(Find(Login));
        }

        private void OpenBindView()
        {
            FenreNixTLogin.BindAcct();
            // Waits for the bind dialog to appear, then lets one more frame pass before its
            // buttons are inspected.
            RunUntil(() => Find(Bind) != null);
            PlayerLoop.Step(1);
        }

        /// <summary>Opens the pay view for gem_60; checks its URL and gives the order id in it.</summary>
        private string OpenPayPage()
        {
            FenreNixT.Pay("trace1", "g1", "1", "gem_60", "ext");
            RunUntil(() => Find(PayPage) != null);
            PlayerLoop.Step(1);
            Browser browser = Find(PayPage + "/GHPayBrowserGUI").GetComponent<Browser>();
            // The URL must be exactly the server's /pay/page with a word-character orderId and
            // lang=en. The captured id is checked against the page text and returned.
            Match url = Regex.Match(browser.Url, "^" + Regex.Escape(Server.BaseUrl) + @"/pay/page\?orderId=(\w+)&lang=en$");
            Assert.True(url.Success, browser.Url);
            Assert.Contains("Order " + url.Groups[1].Value, browser.PageText);
            return url.Groups[1].Value;
        }

        /// <summary>A click within the current frame (Click also runs frames).</summary>
        private static void Press(string path)
        {
            // Runs the click handler immediately without stepping frames, so two calls in a row
            // act within one frame.
            ExecuteEvents.Execute(Find(path), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>The code on screen: a picture is shown, and its key is the one the server issued last.</summary>
        private string ShownCode()
        {
            Assert.NotNull(Find(Qr + "/QRCodeImage").GetComponent<Image>().sprite);
            // The sprite only proves that a picture is shown. The key comes from the server's last
            // issued code, so the picture itself is never decoded.
            return Server.LastQrCode;
        }

        /// <summary>The phone app's part: a form post to /web/qrcode/{action} that must succeed.</summary>
        private void Phone(string action, string codeKey, string userid = null)
        {
            var form = new Dictionary<string, string> { { "codeKey", codeKey } };
            if (userid != null)
            {
                form["userid"] = userid;
            }
            using var http = new HttpClient();
            // Blocks on .Result, and the reply must contain "code":0 written with no space.
            string reply = http.PostAsync(Server.BaseUrl + "/web/qrcode/" + action, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("\"code\":0", reply);
        }
    }
}
