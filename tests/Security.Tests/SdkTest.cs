/*
 * Builds a fresh SDK environment for every sign-in test and gives tests ways to drive its UI. The
 * constructor resets the frame loop, points persistent data at a new temporary folder, clears the
 * SDK's static state, starts an in-process HTTP server on a free port and routes every SDK domain
 * to it, then makes a Canvas and records every result event into Events. Tests reach objects by
 * path with Find, Click and Type, and wait with RunUntil and Await, which pump PlayerLoop frames
 * until a condition or a matching event appears. Parallel runs are turned off for the assembly
 * because the fixture relies on process-wide statics and environment variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CalvoRix;
using CalvoRix.Networking;
using Security.Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Each test: the stand-in server in-process on a free port, the SDK pointed at it with SetDomain,
    /// a temporary PlayerPrefs folder, a fresh scene with a Canvas, and the SDK's static state cleared.
    /// </summary>
    public abstract class SdkTest : IDisposable
    {
        /// <summary>
        /// Application id passed to Init and used as the key into the server's per-app settings, so
        /// a test that edits Server.Settings.apps[AppId] changes the config the SDK loads.
        /// </summary>
        public const string AppId = "791000008";

        protected readonly StandInServer Server;
        protected readonly string PrefsDir;
        /// <summary>
        /// Every result raised through the subscribed events, in arrival order; Await and LastEvent
        /// search it, and tests count entries by type to prove that no extra result was raised.
        /// </summary>
        protected readonly List<FenreNixTBaseRet> Events = new List<FenreNixTBaseRet>();

        protected SdkTest()
        {
            PlayerLoop.Reset();
            // A GUID in the folder name keeps each test's saved prefs apart from every other run.
            PrefsDir = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(PrefsDir);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", PrefsDir);
            ClearStatics();
            // Port 0 lets the OS pick a free port; BaseUrl then holds the real one, which is why
            // SetDomain reads it only after Start.
            Server = StandInServer.Start("http://127.0.0.1:0");
            FenreNixT.SetDomain(Server.BaseUrl, Server.BaseUrl, Server.BaseUrl, Server.BaseUrl);
            // The Canvas has to exist before any dialog opens, because Find resolves every path
            // under Canvas/.
            new GameObject("Canvas").AddComponent<Canvas>();
            // ClearStatics has already nulled the delegate fields, so only these handlers are
            // attached and each appends to this test's Events.
            FenreNixT.InitRetEvent += Events.Add;
            FenreNixT.UrlRetEvent += Events.Add;
            FenreNixT.AreaListRetEvent += Events.Add;
            FenreNixT.ProductListRetEvent += Events.Add;
            FenreNixT.PayRetEvent += Events.Add;
            FenreNixTLogin.LoginRetEvent += Events.Add;
            FenreNixTLogin.BindRetEvent += Events.Add;
        }

        /// <summary>
        /// Stops the server, unsets the environment variables and deletes the temporary folder
        /// recursively, so the next constructor starts from unset values.
        /// </summary>
        public void Dispose()
        {
            PlayerLoop.Reset();
            Server.Dispose();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            Environment.SetEnvironmentVariable("SECURITY_DEMO_DOMAIN", null);
            Directory.Delete(PrefsDir, true);
        }

        /// <summary>
        /// Reflection nulls every static delegate field on the three SDK types, which includes the
        /// backing fields of field-like events, plus the fields named _instance and
        /// m_CurrentLoginRet; the config values are then reset directly.
        /// </summary>
        private static void ClearStatics()
        {
            foreach (Type type in new[] { typeof(FenreNixT), typeof(FenreNixTLogin), typeof(GHFlowManager) })
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) || field.Name == "_instance" || field.Name == "m_CurrentLoginRet")
                    {
                        field.SetValue(null, null);
                    }
                }
            }
            FenreNixT.ApiSetDomain = false;
            // The token sits on the GHShakeHand singleton, which the reflection loop does not
            // touch, so it is cleared separately.
            GHShakeHand.Instance.Token = null;
            GHConfig.APP_ID = "";
            GHConfig.AREA_ID = "";
            GHConfig.GROUP_ID = "";
            GHConfig.CURRENT_LANGUAGE = "en";
            GHConfig.APP_CONFIGUR_INFO = new FenreNixAppConfigurationDetail();
        }

        /// <summary>Runs frames until the condition holds; fails after the given stand-in seconds.</summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 5)
        {
            // PlayerLoop.RunUntil returns false when time runs out, and this turns that into a
            // failed assertion that names the limit.
            Assert.True(PlayerLoop.RunUntil(condition, seconds), "condition not reached in " + seconds + " s");
        }

        protected T LastEvent<T>(FenreNixTMethodNameID id) where T : FenreNixTBaseRet
        {
            // Returns the most recent recorded event of type T for that method id, or null when
            // none was raised.
            return Events.OfType<T>().LastOrDefault(e => e.MethodNameId == id);
        }

        /// <summary>Waits for the next event of that method, raised after the call.</summary>
        protected T Await<T>(FenreNixTMethodNameID id, Action call, float seconds = 5) where T : FenreNixTBaseRet
        {
            // Counting first and skipping that many entries ignores results raised before the
            // call, so a new LOGIN result is not mistaken for an earlier one.
            int before = Events.Count;
            call();
            RunUntil(() => Events.Skip(before).OfType<T>().Any(e => e.MethodNameId == id), seconds);
            // The wait above has already proved that a match exists, so First does not throw here.
            return Events.Skip(before).OfType<T>().First(e => e.MethodNameId == id);
        }

        protected void Init(string language = "en")
        {
            FenreNixT.SetLanguage(language);
            FenreNixTBaseRet ret = Await<FenreNixTBaseRet>(FenreNixTMethodNameID.BASE_INIT, () => FenreNixT.Init(AppId));
            // Any RetCode other than 0 stops the test before it reaches a UI step.
            Assert.Equal(0, ret.RetCode);
            PlayerLoop.Step(5);
        }

        /// <summary>
        /// Registers through the sign-in dialog's register view (opening the dialog and ticking the
        /// agreement when needed); check runs once the view is shown.
        /// </summary>
        protected FenreNixTLoginRet SignUp(string address, string password = "abc123", Action check = null)
        {
            // Path prefix of the register form, which sits directly under Canvas beside the
            // sign-in dialog, not inside it.
            const string Form = "FenreNixRegisterAccAndResetPwd(Clone)/";
            if (Find("FenreNixLogin(Clone)") == null)
            {
                FenreNixTLogin.Login();
                PlayerLoop.Step(3);
            }
            // The toggle is clicked only when it is off, because every click flips it and clicking
            // a ticked box would untick it.
            if (!Find("FenreNixLogin(Clone)/Agreement/AgreementToggle").GetComponent<Toggle>().isOn)
            {
                Click("FenreNixLogin(Clone)/Agreement/AgreementToggle");
            }
            Click("FenreNixLogin(Clone)/LoginContent/EmailLoginBgPanel/RegisterText");
            // check runs once the form is open but before any field is filled, for example to read
            // its title.
            check?.Invoke();
            Type(Form + "AccountInput", address);
            Click(Form + "SendCodeBtn");
            // The server keeps the last code sent to each address, so a non-null value means the
            // send request has been handled.
            RunUntil(() => Server.LastCode(address) != null);
            Type(Form + "VerCodeInput", Server.LastCode(address));
            Type(Form + "PwdInput", password);
            Type(Form + "ConfirmPwdInput", password);
            // Only the final click is wrapped in Await, so the returned result is the one caused
            // by submitting the form.
            return Await<FenreNixTLoginRet>(FenreNixTMethodNameID.LOGIN, () => Click(Form + "SureBtn"));
        }

        /// <summary>An active object under Canvas, by the path that the demo console uses.</summary>
        protected static GameObject Find(string path)
        {
            // GameObject.Find returns only active objects, so a hidden or destroyed view yields
            // null, and tests use that to assert a view closed.
            return GameObject.Find("Canvas/" + path);
        }

        protected static void Click(string path)
        {
            GameObject target = Find(path);
            Assert.True(target != null, "no active object " + path);
            // Execute returns false when the target has no pointer-click handler; the three frames
            // afterwards let the click's effects run.
            Assert.True(ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler), "nothing to click on " + path);
            PlayerLoop.Step(3);
        }

        protected static void Type(string path, string text)
        {
            GameObject target = Find(path);
            Assert.True(target != null, "no active object " + path);
            // Throws if the object has no InputField component.
            target.GetComponent<InputField>().text = text;
        }

        protected static string TextOf(string path)
        {
            // Unlike Find, a missing object makes this throw rather than return null.
            return Find(path).GetComponent<Text>().text;
        }

        /// <summary>The texts of the toasts on screen.</summary>
        internal static List<string> Toasts()
        {
            // Only direct children of Canvas whose names start with GHShowToast are scanned, and
            // each message is read from their GHShowToastTx child.
            GameObject canvas = GameObject.Find("Canvas");
            List<string> toasts = new List<string>();
            for (int i = 0; i < canvas.transform.childCount; i++)
            {
                Transform child = canvas.transform.GetChild(i);
                if (child.name.StartsWith("GHShowToast") && child.gameObject.activeSelf && child.gameObject)
                {
                    toasts.Add(child.Find("GHShowToastTx").GetComponent<Text>().text);
                }
            }
            return toasts;
        }

        protected static string L(string key)
        {
            // Expectations go through the localized table for the current language, so they follow
            // the language that Init set.
            return GHLocalizationUtil.GetLocalizedString(key);
        }
    }
}
