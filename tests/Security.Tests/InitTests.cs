/*
 * Drives the SDK's start-up calls and checks them against the test server and global settings:
 * Init and its repeat, a rejected app id, language switching, domain overrides and the dataConfig
 * file, agreement URLs, area and product lists, the login area, call reports and device info. Each
 * test calls an SDK entry point and uses helpers inherited from SdkTest to advance frames until
 * the matching event or server record appears. It then asserts on that event, the server's records
 * or static fields of GHConfig and GHRequestConstants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalvoRix;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    /// <summary>Init, language, domains, agreement URLs, areas, products, login area, event reports and device info (jobs 1–3, 19–22, 24, 25).</summary>
    public class InitTests : SdkTest
    {
        /// <summary>
        /// Path prefix of the login dialog's instance in the hierarchy. The trailing slash lets
        /// child paths be appended directly.
        /// </summary>
        private const string Login = "FenreNixLogin(Clone)/";

        [Fact]
        public void InitSucceedsAndASecondInitAnswersAtOnce()
        {
            Init();
            Assert.Equal("Demo Game", GHConfig.APP_CONFIGUR_INFO.brand_name);

            // Counting events first lets Skip(before) isolate what the second Init raised.
            int before = Events.Count;
            FenreNixT.Init(AppId);

            // Raised before any frame runs: no request was made.
            FenreNixTBaseRet again = Assert.Single(Events.Skip(before));
            // Single also proves there is exactly one event, a successful BASE_INIT with code 0.
            Assert.Equal(FenreNixTMethodNameID.BASE_INIT, again.MethodNameId);
            Assert.Equal(0, again.RetCode);
        }

        [Fact]
        public void UnknownAppIdFailsWithTheServersMessageAndMayBeRetried()
        {
            // Code 3 and the server's message reach the caller unchanged. The plain Init that
            // follows shows a failed attempt does not block a retry.
            FenreNixTBaseRet ret = Await<FenreNixTBaseRet>(FenreNixTMethodNameID.BASE_INIT, () => FenreNixT.Init("123"));

            Assert.Equal(3, ret.RetCode);
            Assert.Equal("Unknown app id: 123", ret.RetMsg);
            Init();
        }

        [Fact]
        public void EachLanguageLoadsItsOwnFileAndAnUnknownOneFallsBackToEnglish()
        {
            var register = new Dictionary<string, string>
            {
                { FenreNixTLanguage.EN, "Register" }, { FenreNixTLanguage.ZH_CN, "注册" }, { FenreNixTLanguage.ZH_TW, "註冊" },
                { FenreNixTLanguage.KO, "회원가입" }, { FenreNixTLanguage.JA, "登録" }, { FenreNixTLanguage.TH, "ลงทะเบียน" },
                { FenreNixTLanguage.PT, "Cadastrar" }, { FenreNixTLanguage.ID, "Daftar" }, { FenreNixTLanguage.IT, "Registrati" },
                { FenreNixTLanguage.FR, "S'inscrire" }, { FenreNixTLanguage.DE, "Registrieren" },
            };
            // Each round switches language and reads the same key back, so every language must
            // yield its own translation.
            foreach (KeyValuePair<string, string> language in register)
            {
                FenreNixT.SetLanguage(language.Key);
                Assert.Equal(language.Key, FenreNixT.CurrentLang);
                Assert.Equal(language.Value, L("GH_register"));
            }

            // An unknown code is stored as "en", and English strings are used.
            FenreNixT.SetLanguage("xx");
            Assert.Equal("en", GHConfig.CURRENT_LANGUAGE);
            Assert.Equal("Register", L("GH_register"));

            // A second copy of the strings' singleton removes itself and leaves the first in use.
            new GameObject("Copy").AddComponent<GHLocalizationUtil>();
            // The frame lets the copy act before the lookup, and English must still come back.
            PlayerLoop.Step(1);
            Assert.Equal("Register", L("GH_register"));
        }

        [Fact]
        public void TheLoginDialogShowsTheChosenLanguage()
        {
            // The dialog opens after a Japanese Init, so its register label must show the Japanese
            // string, not English.
            Init(FenreNixTLanguage.JA);
            FenreNixTLogin.Login();
            PlayerLoop.Step(3);

            Assert.Equal("登録", TextOf(Login + "LoginContent/EmailLoginBgPanel/RegisterText/Text"));
        }

        [Fact]
        public void SetDomainOverridesOnlyTheGivenDomains()
        {
            // The empty pay domain and the omitted web-login domain both stay equal to
            // Server.BaseUrl.
            FenreNixT.SetDomain("http://base.example", "", "http://log.example");

            Assert.Equal("http://base.example", GHRequestConstants.GH_INTERNATIONAL_DOMAIN);
            Assert.Equal(Server.BaseUrl, GHRequestConstants.GH_INTERNATIONAL_PAY_DOMAIN);
            Assert.Equal("http://log.example", GHRequestConstants.GH_INTERNATIONAL_LOG_DOMAIN);
            Assert.Equal(Server.BaseUrl, GHRequestConstants.GH_INTERNATIONAL_WEB_LOGIN_DOMAIN);
        }

        [Fact]
        public void WithoutSetDomainInitReadsTheGamesDataConfig()
        {
            // Loopback port 1, where nothing is expected to listen. Every domain starts here, so
            // any domain the file fails to replace keeps this value and fails its assert.
            const string closed = "http://127.0.0.1:1";
            GHRequestConstants.GH_INTERNATIONAL_DOMAIN = GHRequestConstants.GH_INTERNATIONAL_PAY_DOMAIN = closed;
            GHRequestConstants.GH_INTERNATIONAL_LOG_DOMAIN = GHRequestConstants.GH_INTERNATIONAL_WEB_LOGIN_DOMAIN = closed;
            // Clearing the flag makes Init behave as if SetDomain had not been called.
            FenreNixT.ApiSetDomain = false;
            string log = Server.BaseUrl.Replace("127.0.0.1", "localhost");
            // The file sits under Resources/FenreNixInternationalConfigData/Data beside the test
            // binaries. The finally block deletes the whole folder so later tests, such as the
            // next one, run without it.
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "FenreNixInternationalConfigData");
            string file = Path.Combine(dir, "Data", "dataConfig.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            try
            {
                // Format as written here: a '#' comment line, then Key=value lines with CRLF
                // endings. PayURL and WebURL append /pay and /web so each key's value is
                // distinguishable.
                File.WriteAllText(file, "# domains\r\nBaseURL=" + Server.BaseUrl + "\r\nPayURL=" + Server.BaseUrl + "/pay\r\nLogURL=" + log
                    + "\r\nWebURL=" + Server.BaseUrl + "/web\r\n");

                Init();

                Assert.Equal(Server.BaseUrl, GHRequestConstants.GH_INTERNATIONAL_DOMAIN);
                Assert.Equal(Server.BaseUrl + "/pay", GHRequestConstants.GH_INTERNATIONAL_PAY_DOMAIN);
                Assert.Equal(log, GHRequestConstants.GH_INTERNATIONAL_LOG_DOMAIN);
                Assert.Equal(Server.BaseUrl + "/web", GHRequestConstants.GH_INTERNATIONAL_WEB_LOGIN_DOMAIN);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WithoutSetDomainOrDataConfigInitKeepsTheDomains()
        {
            // With neither SetDomain nor the file, every domain keeps the Server.BaseUrl it held
            // before Init.
            FenreNixT.ApiSetDomain = false;

            Init();

            Assert.Equal(Server.BaseUrl, GHRequestConstants.GH_INTERNATIONAL_DOMAIN);
            Assert.Equal(Server.BaseUrl, GHRequestConstants.GH_INTERNATIONAL_PAY_DOMAIN);
            Assert.Equal(Server.BaseUrl, GHRequestConstants.GH_INTERNATIONAL_LOG_DOMAIN);
            Assert.Equal(Server.BaseUrl, GHRequestConstants.GH_INTERNATIONAL_WEB_LOGIN_DOMAIN);
        }

        [Fact]
        public void GetAgreementUrlGivesBothUrls()
        {
            FenreNixTGetPrivacyRet ret = Await<FenreNixTGetPrivacyRet>(FenreNixTMethodNameID.GET_AGREEMENT_URL, FenreNixT.GetAgreementUrl);

            Assert.Equal(0, ret.RetCode);
            Assert.Equal(Server.BaseUrl + "/agreement/service", ret.serviceAgreementUrl);
            Assert.Equal(Server.BaseUrl + "/agreement/privacy", ret.privacyPolicyUrl);
        }

        [Fact]
        public void GetAreaConfigGivesTheAppsAreas()
        {
            Init();
            FenreNixTGetAreaConfigRet ret = Await<FenreNixTGetAreaConfigRet>(FenreNixTMethodNameID.GET_AREA_CONFIG_LIST, FenreNixT.GetAreaConfig);

            Assert.Equal(0, ret.RetCode);
            // Joining the four fields per area makes one assert cover order, count and every
            // field.
            Assert.Equal(Server.Settings.apps[AppId].areas.Select(a => a.area_code + "|" + a.name + "|" + a.group_id + "|" + a.group_name),
                ret.areaList.Select(a => a.area_code + "|" + a.name + "|" + a.group_id + "|" + a.group_name));
        }

        [Fact]
        public void GetProductConfigGivesTheAppsProducts()
        {
            Init();
            FenreNixTGetProductConfigRet ret = Await<FenreNixTGetProductConfigRet>(FenreNixTMethodNameID.GET_PRODUCT_CONFIG_LIST, FenreNixT.GetProductConfig);

            Assert.Equal(0, ret.RetCode);
            // The server's money is cast to float so both sides format the number the same way
            // when concatenated.
            Assert.Equal(Server.Settings.apps[AppId].products.Select(p => p.item_name + "|" + p.product_code + "|" + (float)p.money),
                ret.productList.Select(p => p.item_name + "|" + p.product_code + "|" + p.money));
        }

        [Fact]
        public void FailedAreaAndProductRequestsStillRaiseTheirEvents()
        {
            // After a failed Init with an unknown id, both later requests fail as well.
            Await<FenreNixTBaseRet>(FenreNixTMethodNameID.BASE_INIT, () => FenreNixT.Init("123"));

            FenreNixTGetAreaConfigRet areas = Await<FenreNixTGetAreaConfigRet>(FenreNixTMethodNameID.GET_AREA_CONFIG_LIST, FenreNixT.GetAreaConfig);
            FenreNixTGetProductConfigRet products = Await<FenreNixTGetProductConfigRet>(FenreNixTMethodNameID.GET_PRODUCT_CONFIG_LIST, FenreNixT.GetProductConfig);

            // Failure still raises each event, with a nonzero code and a null list rather than an
            // empty one.
            Assert.NotEqual(0, areas.RetCode);
            Assert.Null(areas.areaList);
            Assert.NotEqual(0, products.RetCode);
            Assert.Null(products.productList);
        }

        [Fact]
        public void SetLoginAreaIsRecordedForTheSignedInUser()
        {
            Init();
            string userId = SignUp("area@mail.example").userid;

            FenreNixT.SetLoginArea("2", "201");
            // Frames run until the server holds a login-area record for this user.
            RunUntil(() => Server.LoginArea(userId) != null);

            Assert.Equal(("2", "201"), Server.LoginArea(userId));
            // Besides the server record, the two IDs are also kept in GHConfig.
            Assert.Equal("2", GHConfig.AREA_ID);
            Assert.Equal("201", GHConfig.GROUP_ID);
        }

        [Fact]
        public void SdkCallsAreReportedToTheLogServer()
        {
            Init();
            FenreNixT.GetAreaConfig();
            // GetAreaConfig is reported under the method name GGetAreas, and frames run until that
            // report reaches the server.
            RunUntil(() => Server.Events.Any(e => (string)e["method"] == "GGetAreas"));

            var report = Server.Events.First(e => (string)e["method"] == "GGetAreas");
            Assert.Equal("UnityFenreNixApiCall", (string)report["event_name"]);
            Assert.Equal(AppId, (string)report["game_id"]);
            Assert.Equal(4, (int)report["platform"]);
            Assert.Equal("2.2.5.0", (string)report["sdk_version"]);
            // The trace id must be filled in, though its value is not fixed.
            Assert.NotEqual("", (string)report["app_trace_id"]);
        }

        [Fact]
        public void DeviceInfoHoldsEveryKeyWithThisMachinesValuesAndTheUserId()
        {
            string[] keys =
            {
                "app_trace_id", "app_trace_id_set_time", "app_run_start_id", "app_run_start_id_set_time", "app_version", "fenrenix_app_id",
                "calvorix_version", "fenrenix_userid", "network_type", "system_local_time", "system_language", "system_language_process",
                "system_version_release", "hardware_rom_size", "hardware_disk_size", "pc_device_model", "pc_device_name", "pc_device_type",
                "pc_device_unique_identifier", "pc_graphics_device_id", "pc_graphics_device_name", "pc_graphics_device_vendor",
                "pc_graphics_device_vendor_id", "pc_graphics_memory_size", "pc_graphics_multi_threaded", "pc_operating_system",
                "pc_processor_count", "pc_processor_frequency", "pc_processor_type",
            };
            Init();

            JObject before = JObject.Parse(FenreNixTDeviceInfo.GetDeviceInfo());
            // Both sides are sorted, so key order is free, but the set must match exactly, with no
            // key missing or extra.
            Assert.Equal(keys.OrderBy(k => k), before.Properties().Select(p => p.Name).OrderBy(k => k));
            Assert.Equal(Environment.ProcessorCount.ToString(), (string)before["pc_processor_count"]);
            Assert.Equal(Environment.MachineName, (string)before["pc_device_name"]);
            Assert.Equal(AppId, (string)before["fenrenix_app_id"]);
            // Before sign-up the user id is an empty string, and after SignUp the same call
            // carries the new id.
            Assert.Equal("", (string)before["fenrenix_userid"]);

            string userId = SignUp("device@mail.example").userid;
            Assert.Equal(userId, (string)JObject.Parse(FenreNixTDeviceInfo.GetDeviceInfo())["fenrenix_userid"]);
        }
    }
}
