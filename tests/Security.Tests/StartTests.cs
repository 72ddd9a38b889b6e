/*
 * Builds a minimal scene with a Main component and an inactive login button, and points the demo
 * at the test server through an environment variable. It then waits for the base-init event and
 * checks the return code, button state, language, toast and stored privacy URL.
 */
using System;
using CalvoRix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Security.Tests
{
    public class StartTests : SdkTest
    {
        [Fact]
        public void MainInitialisesAgainstTheServerAndShowsTheLoginButton()
        {
            // Set before Main is attached, so the value is already present when the component
            // begins running.
            Environment.SetEnvironmentVariable("SECURITY_DEMO_DOMAIN", Server.BaseUrl);
            GameObject mainObject = new GameObject("Main");
            mainObject.transform.SetParent(GameObject.Find("Canvas").transform, false);
            GameObject loginBtn = new GameObject("LoginBtn");
            loginBtn.transform.SetParent(mainObject.transform, false);
            // Starting inactive means the later activeSelf check proves something turned the
            // button on.
            loginBtn.SetActive(false);
            Main main = mainObject.AddComponent<Main>();
            main.LoginBtn = loginBtn.AddComponent<Button>();

            RunUntil(() => LastEvent<FenreNixTBaseRet>(FenreNixTMethodNameID.BASE_INIT) != null);

            Assert.Equal(0, LastEvent<FenreNixTBaseRet>(FenreNixTMethodNameID.BASE_INIT).RetCode);
            Assert.True(loginBtn.activeSelf);
            Assert.Equal("ja", GHConfig.CURRENT_LANGUAGE);
            Assert.Contains("初始化成功", Toasts());
            // This is a separate wait, because the privacy URL is read only after the service URL
            // key holds a non-empty string.
            RunUntil(() => PlayerPrefs.GetString(GHConfig.KEY_AGREEMENT_URL_SERVICE) != "");
            Assert.Equal(Server.BaseUrl + "/agreement/privacy", PlayerPrefs.GetString(GHConfig.KEY_AGREEMENT_URL_PRIVACY));
        }
    }
}
