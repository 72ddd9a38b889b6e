/*
 * Exercises the SDK's sign-in flows end to end through its UI. Each test opens the login dialog
 * through Init and Login, fills fields and clicks buttons by object path, then checks the raised
 * login results, the saved session, PlayerPrefs and the toasts shown. Many tests first register
 * through SignUp and then call Relogin to return to the dialog logged out. The server's Settings
 * and providerAccounts shape its replies, and LastCode shows which codes it sent. Helpers at the
 * end build common states, and Cookies reads the embedded browser's static cookie store.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using CalvoRix;
using CalvoRix.Networking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace Security.Tests
{
    public class SignInTests : SdkTest
    {
        private const string Dialog = "FenreNixLogin(Clone)";
        private const string Email = Dialog + "/LoginContent/EmailLoginBgPanel/";
        /// <summary>
        /// Send-code button in the e-mail panel's VerCode group, which exists only in code mode;
        /// its child Text shows the countdown.
        /// </summary>
        private const string SendCode = Email + "VerCode/SendCodeBtn";
        private const string Form = "FenreNixRegisterAccAndResetPwd(Clone)/";
        /// <summary>
        /// Captcha view that tests expect after repeated wrong passwords or repeated code sends.
        /// </summary>
        private const string Captcha = "FenreNixWebCaptcha(Clone)";
        private const string Address = "aiko@mail.example";
        private const string Password = "abc123";

        // Job 4
        [Fact]
        public void DialogOpensOnTheEmailPasswordPageWithTheFiveProviders()
        {
            OpenDialog();

            Assert.NotNull(Find(Email + "Pwd/PwdInput"));
            // VerCode is absent in password mode, so a null here shows which mode the dialog
            // opened in.
            Assert.Null(Find(Email + "VerCode"));
            Assert.Null(Find(Dialog + "/LoginContent/FenreNixQRCodeManager"));
            foreach (string provider in new[] { "Line", "Twitter", "Apple", "Google", "Facebook" })
            {
                Assert.NotNull(Find(Dialog + "/MoreLoginType/" + provider + "Btn"));
            }
        }

        [Fact]
        public void DialogFollowsTheLastSignInTypeAndTheConfig()
        {
            // Settings are changed before Init so the SDK loads them on start; with this
            // login_type value the test expects only the Google button to remain.
            Server.Settings.apps[AppId].config["login_type"] = "10000100";
            Server.Settings.apps[AppId].config["emailPwdLogin"] = false;
            // A saved last type of QRCode makes the dialog open on the QR view instead of the
            // e-mail panel.
            PlayerPrefs.SetInt(GHConfig.KEY_LAST_LOGIN_TYPE, (int)FenreNixLoginType.QRCode);
            OpenDialog();

            Assert.NotNull(Find(Dialog + "/LoginContent/FenreNixQRCodeManager"));
            Assert.Null(Find(Email.TrimEnd('/')));
            Assert.NotNull(Find(Dialog + "/MoreLoginType/GoogleBtn"));
            Assert.All(new[] { "Line", "Twitter", "Apple", "Facebook" }, p => Assert.Null(Find(Dialog + "/MoreLoginType/" + p + "Btn")));

            // Password sign-in is off, so the e-mail page opens in code mode.
            Click(Dialog + "/SwitchScanLoginTypePanel");
            Assert.NotNull(Find(Email + "VerCode/VerCodeInput"));
            Assert.Null(Find(Email + "Pwd"));
        }

        // Job 5
        [Fact]
        public void PasswordSignInReturnsAndSavesTheSession()
        {
            OpenDialog();
            SignUp(Address, Password);
            Relogin();
            // The last type is set to Google first so that the later check proves a password
            // sign-in overwrites it with Email.
            PlayerPrefs.SetInt(GHConfig.KEY_LAST_LOGIN_TYPE, (int)FenreNixLoginType.Google);

            FenreNixTLoginRet ret = PasswordSignIn(Address, Password);

            Assert.Equal(0, ret.RetCode);
            Assert.False(string.IsNullOrEmpty(ret.userid) || string.IsNullOrEmpty(ret.ticket) || string.IsNullOrEmpty(ret.autokey));
            // The autokey in the result must match the one written to local login data.
            Assert.Equal(ret.autokey, GHLoginLocalData.GetLoginInfo().autokey);
            Assert.Equal((int)FenreNixLoginType.Email, PlayerPrefs.GetInt(GHConfig.KEY_LAST_LOGIN_TYPE));
            Assert.Null(Find(Dialog));
        }

        [Fact]
        public void PasswordSignInRefusesBadInputAndAWrongPassword()
        {
            OpenDialog();
            Type(Email + "AccountInput", Address);
            Type(Email + "Pwd/PwdInput", Password);
            // The agreement is not ticked yet, so the privacy check is the one that refuses this
            // first try.
            Click(Email + "SureBtn");
            Assert.Contains(L("GH_check_privacy_service"), Toasts());

            Click(Dialog + "/Agreement/AgreementToggle");
            // With the agreement now ticked, an address without an @ fails the format check.
            Type(Email + "AccountInput", "aiko.mail.example");
            Click(Email + "SureBtn");
            Assert.Contains(L("GH_input_correct_format_email"), Toasts());

            Type(Email + "AccountInput", Address);
            Type(Email + "Pwd/PwdInput", "");
            Click(Email + "SureBtn");
            Assert.Contains(L("GH_input_password"), Toasts());

            Type(Email + "Pwd/PwdInput", "wrong123");
            Click(Email + "SureBtn");
            // A wrong password reaches the server; its message appears as a toast, the button is
            // enabled again and no login result is raised.
            RunUntil(() => Toasts().Contains("Incorrect e-mail address or password"));
            Assert.True(Find(Email + "SureBtn").GetComponent<Button>().interactable);
            Assert.Empty(Events.OfType<FenreNixTLoginRet>());
        }

        // Job 6
        [Fact]
        public void ThirdTryAfterTwoWrongPasswordsPassesTheCaptchaAndSignsIn()
        {
            OpenDialog();
            SignUp(Address, Password);
            Relogin();
            WrongTwice();

            // agree is false because WrongTwice already ticked the agreement and another click
            // would untick it; the test expects the captcha to close by itself and the result to
            // arrive.
            FenreNixTLoginRet ret = PasswordSignIn(Address, Password, false);

            Assert.Equal(0, ret.RetCode);
            Assert.Null(Find(Captcha));
        }

        [Fact]
        public void ClosingTheCaptchaOnlyReenablesTheButton()
        {
            OpenDialog();
            SignUp(Address, Password);
            Relogin();
            WrongTwice();
            PlayerLoop.RunFor(2.1f);
            Type(Email + "Pwd/PwdInput", Password);
            // No frames after the click: the view is caught as it opens, closed once it has loaded its page.
            Find(Email + "SureBtn").GetComponent<Button>().onClick.Invoke();
            RunUntil(() => Find(Captcha) != null);
            PlayerLoop.Step();
            Click(Captcha + "/CloseBtn");
            PlayerLoop.Step(10);

            // The only result is the one from SignUp, so closing the captcha raised no login
            // result.
            Assert.Single(Events.OfType<FenreNixTLoginRet>());
            Assert.Null(Find(Captcha));
            Assert.True(Find(Email + "SureBtn").GetComponent<Button>().interactable);
            Assert.Empty(Toasts());
        }

        // Job 7
        [Fact]
        public void CodeSignInCountsDownAndSignsIn()
        {
            OpenCodeMode(Address);
            Click(SendCode);
            // The countdown starts at 60s once the send has been handled.
            RunUntil(() => TextOf(SendCode + "/Text") == "60s");
            string code = Server.LastCode(Address);
            // A click during the countdown sends nothing: one second later the label reads 59s and
            // the server still holds the same code.
            Click(SendCode);
            PlayerLoop.RunFor(1);
            Assert.Equal("59s", TextOf(SendCode + "/Text"));
            Assert.Equal(code, Server.LastCode(Address));
            // Up to 60 s of frame time to reach 01s, then about one more second for the label to
            // return to the send text.
            RunUntil(() => TextOf(SendCode + "/Text") == "01s", 60);
            RunUntil(() => TextOf(SendCode + "/Text") == L("GH_btn_send_smscode"), 1.1f);

            Type(Email + "VerCode/VerCodeInput", code);
            FenreNixTLoginRet ret = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN, () => Click(Email + "SureBtn"));

            Assert.Equal(0, ret.RetCode);
            Assert.Equal(ret.autokey, GHLoginLocalData.GetLoginInfo().autokey);
        }

        [Fact]
        public void CodeSignInNeedsASentCodeAndTheThirdSendPassesTheCaptcha()
        {
            OpenCodeMode(Address);
            Type(Email + "VerCode/VerCodeInput", "123456");
            Click(Email + "SureBtn");
            // Submitting a code before any send is refused with a toast.
            Assert.Contains(L("GH_obtain_code_before_logging"), Toasts());

            // Two full send cycles, each waiting out the 60 s countdown; the third send is the one
            // expected to raise the captcha.
            for (int send = 0; send < 2; send++)
            {
                Click(SendCode);
                RunUntil(() => TextOf(SendCode + "/Text") == "60s");
                RunUntil(() => TextOf(SendCode + "/Text") == L("GH_btn_send_smscode"), 61);
            }
            string second = Server.LastCode(Address);
            Click(SendCode);
            RunUntil(() => Find(Captcha) != null);
            // While the captcha is open no new code has been sent; once it passes, the countdown
            // restarts, a new code exists and the view is gone.
            Assert.Equal(second, Server.LastCode(Address));
            RunUntil(() => TextOf(SendCode + "/Text") == "60s");
            Assert.NotEqual(second, Server.LastCode(Address));
            Assert.Null(Find(Captcha));
        }

        // Job 8
        [Fact]
        public void RegisterOpensLocalisedMakesTheAccountAndSignsIn()
        {
            // Japanese is set so the form title must match the localized string for that language.
            Init("ja");
            FenreNixTLogin.Login();
            PlayerLoop.Step(3);
            Click(Email + "RegisterText");
            // Without the agreement, the register link only shows the privacy toast and the form
            // stays closed.
            Assert.Contains(L("GH_check_privacy_service"), Toasts());
            Assert.Null(Find(Form.TrimEnd('/')));

            // SignUp ticks the agreement itself, and the lambda checks the title once the form is
            // shown.
            FenreNixTLoginRet ret = SignUp(Address, Password, () => Assert.Equal(L("GH_register_email_account"), TextOf(Form + "TitleText")));

            Assert.Equal(0, ret.RetCode);
            Assert.False(string.IsNullOrEmpty(ret.userid));
            Assert.Null(Find(Dialog));
            Assert.Null(Find(Form.TrimEnd('/')));
        }

        [Fact]
        public void RegisterRefusesBadPasswordsAndAUsedAddress()
        {
            OpenDialog();
            SignUp(Address, Password);
            Relogin();
            Click(Dialog + "/Agreement/AgreementToggle");
            Click(Email + "RegisterText");
            Type(Form + "AccountInput", Address);
            Click(Form + "SendCodeBtn");
            // Asking for a code for an address that is already registered is refused with this
            // server message.
            RunUntil(() => Toasts().Contains("This e-mail address is already used"));

            Type(Form + "AccountInput", "mika@mail.example");
            Click(Form + "SendCodeBtn");
            RunUntil(() => Server.LastCode("mika@mail.example") != null);
            Type(Form + "VerCodeInput", Server.LastCode("mika@mail.example"));
            Type(Form + "PwdInput", "abc123");
            // A confirmation that differs from the password is refused with a toast.
            Type(Form + "ConfirmPwdInput", "abc124");
            Click(Form + "SureBtn");
            Assert.Contains(L("GH_input_not_same_password"), Toasts());
            // A letters-only password is refused as the wrong format, while abc123 is accepted
            // elsewhere.
            Type(Form + "PwdInput", "abcdef");
            Type(Form + "ConfirmPwdInput", "abcdef");
            Click(Form + "SureBtn");
            Assert.Contains(L("GH_input_correct_format_password"), Toasts());
            // The single result is the one from the earlier SignUp, so neither refused attempt
            // raised a login result.
            Assert.Single(Events.OfType<FenreNixTLoginRet>());
        }

        // Job 9
        [Fact]
        public void ResetPasswordSignsInAndOnlyTheNewPasswordWorksAfterwards()
        {
            OpenDialog();
            SignUp(Address, Password);
            Relogin();
            Click(Dialog + "/Agreement/AgreementToggle");
            Click(Email + "ResetPwdText");
            Assert.Equal(L("GH_reset_email_account_pwd"), TextOf(Form + "TitleText"));
            Type(Form + "AccountInput", Address);
            // The code left from registration is kept so the wait below can tell when a new one
            // has been sent.
            string old = Server.LastCode(Address);
            Click(Form + "SendCodeBtn");
            RunUntil(() => Server.LastCode(Address) != old);
            Type(Form + "VerCodeInput", Server.LastCode(Address));
            Type(Form + "PwdInput", "new456");
            Type(Form + "ConfirmPwdInput", "new456");
            Assert.Equal(0, Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN, () => Click(Form + "SureBtn")).RetCode);
            Assert.Null(Find(Dialog));

            Relogin();
            Type(Email + "AccountInput", Address);
            Type(Email + "Pwd/PwdInput", Password);
            Click(Dialog + "/Agreement/AgreementToggle");
            // After the reset, the old password is refused by the server; agree is then false
            // because the toggle was just ticked.
            Click(Email + "SureBtn");
            RunUntil(() => Toasts().Contains("Incorrect e-mail address or password"));
            Assert.Equal(0, PasswordSignIn(Address, "new456", false).RetCode);
        }

        // Job 10
        [Fact]
        public void EachProviderSignsInThroughTheWebLoginView()
        {
            OpenDialog();
            Click(Dialog + "/Agreement/AgreementToggle");
            // Each provider is paired with the loginType number that its result must carry.
            foreach ((string provider, int company) in new[] { ("Google", 502), ("Facebook", 503), ("Apple", 504), ("Twitter", 505), ("Line", 506) })
            {
                // A cookie is put in the browser store for the server's URL before each click;
                // after sign-in the store is expected to be empty.
                Cookies().Add(new Uri(Server.BaseUrl), new Cookie("sid", provider));
                FenreNixTLoginRet ret = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN, () => Click(Dialog + "/MoreLoginType/" + provider + "Btn"));

                Assert.Equal(0, ret.RetCode);
                Assert.Equal(company, ret.loginType);
                // One more frame before checking that the web view and the dialog are gone.
                PlayerLoop.Step();
                Assert.Null(Find("FenreNixWebLogin(Clone)"));
                Assert.Null(Find(Dialog));
                Assert.Equal(0, Cookies().Count);
                // Logs out, reopens the dialog and ticks the agreement again for the next
                // provider.
                Relogin();
                Click(Dialog + "/Agreement/AgreementToggle");
            }
        }

        [Fact]
        public void ProviderWithNoAccountShowsThePageMessage()
        {
            // With no Line account on the server, the test expects the page's message as a toast,
            // the web view closed, the dialog still open and no login result.
            Server.Settings.providerAccounts["line"] = null;
            OpenDialog();
            Click(Dialog + "/Agreement/AgreementToggle");
            Click(Dialog + "/MoreLoginType/LineBtn");
            RunUntil(() => Toasts().Contains("No Line account is signed in on this device"));

            Assert.Null(Find("FenreNixWebLogin(Clone)"));
            Assert.NotNull(Find(Dialog));
            Assert.Empty(Events.OfType<FenreNixTLoginRet>());
        }

        // Job 12
        [Fact]
        public void AgreementLinksShowTheStoredPagesAndClose()
        {
            OpenDialog();
            foreach ((string link, string key, string title) in new[]
            {
                ("ServiceLink", GHConfig.KEY_AGREEMENT_URL_SERVICE, "GH_User_Service_Agreement_no_sign"),
                ("PrivacyLink", GHConfig.KEY_AGREEMENT_URL_PRIVACY, "GH_Privacy_Agreement_no_sign"),
            })
            {
                Click(Dialog + "/Agreement/" + link);
                // The browser loads the URL saved in PlayerPrefs under that key, which must point
                // at the server's /agreement/ path, and the title is the link's localized name.
                Assert.Equal(PlayerPrefs.GetString(key), Find("GHWebShow(Clone)/GHBrowserGUI").GetComponent<Browser>().Url);
                Assert.StartsWith(Server.BaseUrl + "/agreement/", PlayerPrefs.GetString(key));
                Assert.Equal(L(title), TextOf("GHWebShow(Clone)/TitleText"));
                Click("GHWebShow(Clone)/GHCloseBtn");
                Assert.Null(Find("GHWebShow(Clone)"));
            }
        }

        // Job 13
        [Fact]
        public void CloseCancelsAndKeepsTheLastSignInType()
        {
            // The last type is set beforehand to prove that cancelling leaves it unchanged.
            PlayerPrefs.SetInt(GHConfig.KEY_LAST_LOGIN_TYPE, (int)FenreNixLoginType.Google);
            OpenDialog();

            FenreNixTLoginRet ret = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN, () => Click(Dialog + "/CloseBtn"));

            // Closing raises a LOGIN result with RetCode 1 and the localized cancel message.
            Assert.Equal(1, ret.RetCode);
            Assert.Equal(L("GH_cancel_login"), ret.RetMsg);
            Assert.Null(Find(Dialog));
            Assert.Equal((int)FenreNixLoginType.Google, PlayerPrefs.GetInt(GHConfig.KEY_LAST_LOGIN_TYPE));
        }

        // Job 14
        [Fact]
        public void NextStartSignsInWithTheSavedSession()
        {
            OpenDialog();
            string userid = SignUp(Address, Password).userid;
            // Resets the loop, the GHFlowManager singleton field and the token while keeping
            // PlayerPrefs, then makes a new Canvas and runs Init again; Login should return the
            // saved user without a dialog.
            PlayerLoop.Reset();
            typeof(GHFlowManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            GHShakeHand.Instance.Token = null;
            new GameObject("Canvas").AddComponent<Canvas>();
            Init();

            FenreNixTLoginRet ret = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN, FenreNixTLogin.Login);

            Assert.Equal(0, ret.RetCode);
            Assert.Equal(userid, ret.userid);
            Assert.Null(Find(Dialog));
        }

        [Fact]
        public void UnknownSavedKeyWipesTheSessionAndTheNextLoginOpensTheDialog()
        {
            // Saves a session whose key the server does not know; Login should fail with this code
            // and clear the stored autokey, and the next Login opens the dialog.
            PlayerPrefs.SetString("gl_userid", "10000001");
            PlayerPrefs.SetString("gl_autokey", "garbage");
            Init();

            FenreNixTLoginRet ret = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN, FenreNixTLogin.Login);

            Assert.Equal(-4101010, ret.RetCode);
            Assert.Equal("", GHLoginLocalData.GetLoginInfo().autokey);
            FenreNixTLogin.Login();
            PlayerLoop.Step(3);
            Assert.NotNull(Find(Dialog));
        }

        // Job 15
        [Fact]
        public void LogoutClearsTheSessionAndTheNextLoginOpensTheDialog()
        {
            OpenDialog();
            SignUp(Address, Password);

            // Checked right after the call: the cached result, the stored autokey and the token
            // are all cleared synchronously.
            FenreNixTLogin.Logout();

            Assert.Null(FenreNixTLogin.GetLoginRet());
            Assert.Equal("", GHLoginLocalData.GetLoginInfo().autokey);
            Assert.Null(GHShakeHand.Instance.Token);
            FenreNixTLogin.Login();
            PlayerLoop.Step(3);
            Assert.NotNull(Find(Dialog));
        }

        // Job 16
        [Fact]
        public void GetLoginRetIsNullBeforeSignInAndTheResultAfter()
        {
            OpenDialog();
            Assert.Null(FenreNixTLogin.GetLoginRet());

            FenreNixTLoginRet ret = SignUp(Address, Password);

            // Same compares references, so GetLoginRet returns the very object that was raised
            // with the event.
            Assert.Same(ret, FenreNixTLogin.GetLoginRet());
        }

        // Job 17
        [Fact]
        public void NewTicketNeedsASignInThenReplacesTheCachedTicket()
        {
            OpenDialog();
            // Without a session, a ticket request still raises a LOGIN_GET_TICKET result, but with
            // a non-zero code.
            Assert.NotEqual(0, Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN_GET_TICKET, FenreNixTLogin.GetNewLoginTicket).RetCode);
            string first = SignUp(Address, Password).ticket;

            FenreNixTLoginRet ret = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN_GET_TICKET, FenreNixTLogin.GetNewLoginTicket);

            Assert.Equal(0, ret.RetCode);
            Assert.False(string.IsNullOrEmpty(ret.ticket));
            Assert.NotEqual(first, ret.ticket);
            Assert.Equal(ret.ticket, FenreNixTLogin.GetLoginRet().ticket);

            // A ticket that arrives after Logout is still reported.
            FenreNixTLoginRet late = Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN_GET_TICKET, () =>
            {
                FenreNixTLogin.GetNewLoginTicket();
                FenreNixTLogin.Logout();
            });
            // The late result succeeds but is not cached again, so GetLoginRet stays null after
            // Logout.
            Assert.Equal(0, late.RetCode);
            Assert.Null(FenreNixTLogin.GetLoginRet());
        }

        /// <summary>
        /// Runs Init, then Login with three frames to build the dialog, and asserts it is shown so
        /// that later path lookups are valid.
        /// </summary>
        private void OpenDialog()
        {
            Init();
            FenreNixTLogin.Login();
            PlayerLoop.Step(3);
            Assert.NotNull(Find(Dialog));
        }

        /// <summary>Logs out and opens the dialog again.</summary>
        private void Relogin()
        {
            FenreNixTLogin.Logout();
            FenreNixTLogin.Login();
            PlayerLoop.Step(3);
            Assert.NotNull(Find(Dialog));
        }

        /// <summary>
        /// Ticks the agreement and switches the e-mail panel to code mode, so the VerCode group and
        /// the SendCode button exist.
        /// </summary>
        private void OpenCodeMode(string address)
        {
            OpenDialog();
            Click(Dialog + "/Agreement/AgreementToggle");
            Click(Email + "SwitchEmailType");
            Type(Email + "AccountInput", address);
        }

        /// <summary>
        /// agree defaults to true because each click flips the toggle; pass false when the
        /// agreement is already ticked.
        /// </summary>
        private FenreNixTLoginRet PasswordSignIn(string address, string password, bool agree = true)
        {
            if (agree)
            {
                Click(Dialog + "/Agreement/AgreementToggle");
            }
            Type(Email + "AccountInput", address);
            Type(Email + "Pwd/PwdInput", password);
            return Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN, () => Click(Email + "SureBtn"));
        }

        /// <summary>
        /// Leaves the agreement ticked and the address filled, after two refused passwords that
        /// differ from each other.
        /// </summary>
        private void WrongTwice()
        {
            Click(Dialog + "/Agreement/AgreementToggle");
            Type(Email + "AccountInput", Address);
            for (int i = 0; i < 2; i++)
            {
                Type(Email + "Pwd/PwdInput", "wrong" + i + "23");
                Click(Email + "SureBtn");
                // The button is enabled again only after the request has finished, so this waits
                // out each refusal.
                RunUntil(() => Find(Email + "SureBtn").GetComponent<Button>().interactable);
            }
        }

        private static CookieContainer Cookies()
        {
            // Reflection reads Browser's private static cookie container, the same store that the
            // provider test fills and later expects to be empty.
            return (CookieContainer)typeof(Browser).GetField("s_Cookies", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }
    }
}
