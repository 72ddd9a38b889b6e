/*
 * Tests the SDK's standalone helpers by calling them directly and checking what they return:
 * toasts, QR textures, button enabling, e-mail and password checks, string and phone utilities,
 * file appending, both user-info cipher formats, the quick-login store, guest names and login-type
 * flags. xUnit builds a new instance for each test, so the constructor and Dispose wrap every
 * test. They make a fresh temporary directory named in UNITY_PERSISTENT_DATA_PATH, reset
 * PlayerLoop on both sides and create a Canvas object. Timed behaviour is checked by advancing
 * PlayerLoop explicitly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CalvoRix;
using CalvoRix.Networking;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Security.Tests
{
    /// <summary>The helpers offered to callers (job 26 without the dialogs) and the quick-login store (job 27).</summary>
    public class HelperTests : IDisposable
    {
        /// <summary>
        /// Unique per test (a Guid in "N" form, 32 hex digits without dashes), and deleted
        /// recursively in Dispose together with anything written into it.
        /// </summary>
        private readonly string m_Dir;

        public HelperTests()
        {
            PlayerLoop.Reset();
            m_Dir = Path.Combine(Path.GetTempPath(), "security-helpers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_Dir);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_Dir);
            new GameObject("Canvas").AddComponent<Canvas>();
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            // Passing null removes the variable from the process environment, so it does not
            // outlive the directory deleted on the next line.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            Directory.Delete(m_Dir, true);
        }

        [Fact]
        public void ToastShowsItsTextAndIsGoneAfterTwoSeconds()
        {
            // The empty toast adds nothing visible, since only "Saved" is listed. The two RunFor
            // calls bound its life: it is still shown after 1.9 s of simulated time and gone by
            // 2.05 s.
            FenreNixUtils.ShowToastUI("");
            FenreNixUtils.ShowToastUI("Saved");
            Assert.Equal(new[] { "Saved" }, SdkTest.Toasts());

            PlayerLoop.RunFor(1.9f);
            Assert.Equal(new[] { "Saved" }, SdkTest.Toasts());
            PlayerLoop.RunFor(0.15f);
            Assert.Empty(SdkTest.Toasts());
        }

        [Fact]
        public void QrTextureReadsBackAsTheText()
        {
            // Mixes an ASCII URL with Japanese characters, so the round trip fails unless
            // multibyte UTF-8 survives both encoding and decoding.
            const string text = "https://login.example/qr?codeKey=9f2c&名前=テスト";
            RawImage image = new GameObject("QR").AddComponent<RawImage>();

            FenreNixUtils.SetQRTexture(image, text);

            Texture2D tex = (Texture2D)image.texture;
            Color32[] pixels = tex.GetPixels32();
            byte[] rgb = new byte[tex.width * tex.height * 3];
            for (int y = 0; y < tex.height; y++)
            {
                for (int x = 0; x < tex.width; x++)
                {
                    // Texture rows run bottom-up; the reader wants them top-down.
                    Color32 c = pixels[(tex.height - 1 - y) * tex.width + x];
                    // Row-major offset in the top-down RGB24 buffer, three bytes per pixel. For
                    // example, x=2, y=1 on a 256-wide texture lands at (256 + 2) * 3 = 774.
                    int i = (y * tex.width + x) * 3;
                    rgb[i] = c.r;
                    rgb[i + 1] = c.g;
                    rgb[i + 2] = c.b;
                }
            }
            var source = new ZXing.RGBLuminanceSource(rgb, tex.width, tex.height, ZXing.RGBLuminanceSource.BitmapFormat.RGB24);
            // Decode gives null when no code is found, and result?.Text turns that into a failed
            // Equal rather than a NullReferenceException.
            ZXing.Result result = new ZXing.BarcodeReaderGeneric().Decode(source);

            Assert.Equal(256, tex.width);
            Assert.Equal(text, result?.Text);
        }

        [Fact]
        public void ButtonIsEnabledOnlyWhileEveryFieldHasText()
        {
            InputField account = new GameObject("Account").AddComponent<InputField>();
            InputField password = new GameObject("Password").AddComponent<InputField>();
            account.text = "a@mail.example";
            Button button = new GameObject("Sure").AddComponent<Button>();

            // The button takes its state at once (account filled, password empty, so false) and
            // then follows each later text change, as the next asserts show.
            FenreNixUtils.ButtonEnableWithText(new[] { account, password }, button);
            Assert.False(button.interactable);

            password.text = "abc123";
            Assert.True(button.interactable);
            account.text = "";
            Assert.False(button.interactable);
        }

        [Fact]
        public void EmailAndPasswordRules()
        {
            Assert.True(FenreNixUtils.IsEmail("a@mail.example"));
            Assert.False(FenreNixUtils.IsEmail("mail.example"));
            Assert.False(FenreNixUtils.IsEmail(null));

            // Together these cases pin the accepted length to 6 through 15 characters and reject
            // all-digit, all-letter and symbol-bearing passwords.
            Assert.True(FenreNixUtils.IsEmailPwd("abc123"));
            Assert.True(FenreNixUtils.IsEmailPwd("Abcdefghij12345"));
            Assert.False(FenreNixUtils.IsEmailPwd("abc12"));
            Assert.False(FenreNixUtils.IsEmailPwd("Abcdefghij123456"));
            Assert.False(FenreNixUtils.IsEmailPwd("123456"));
            Assert.False(FenreNixUtils.IsEmailPwd("abcdef"));
            Assert.False(FenreNixUtils.IsEmailPwd("abc12!"));
        }

        [Fact]
        public void DicToStringAndGetSubString()
        {
            // Pairs come out as key=value joined by commas, in the dictionary's enumeration order,
            // and null gives an empty string.
            Assert.Equal("a=1,b=2", FenreNixUtils.DicToString(new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }));
            Assert.Equal("", FenreNixUtils.DicToString(null));

            // Takes the first n characters. A shorter input is returned whole, and null passes
            // through as null.
            Assert.Equal("abc", FenreNixUtils.GetSubString("abcdef", 3));
            Assert.Equal("ab", FenreNixUtils.GetSubString("ab", 3));
            Assert.Null(FenreNixUtils.GetSubString(null, 3));
        }

        [Fact]
        public void CurrentTimeIsUnixMilliseconds()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Assert.InRange(FenreNixUtils.GetCurrentTimeLong(), now - 1000, now + 1000);
        }

        [Fact]
        public void PhoneStringsSplitAndJoin()
        {
            // A +86 code is dropped from the result, while other codes are prefixed directly with
            // no separator.
            Assert.Equal("13800000000", PhoneStrUtil.getPhone("+86", "13800000000"));
            Assert.Equal("+819012345678", PhoneStrUtil.getPhone("+81", "9012345678"));

            // Both parts are trimmed and joined with '-', and the two getters split that form back
            // apart.
            string joined = PhoneStrUtil.getPhoneStr(" +81 ", " 9012345678 ");
            Assert.Equal("+81-9012345678", joined);
            Assert.Equal("+81", PhoneStrUtil.getPhoneCountryCode(joined));
            Assert.Equal("9012345678", PhoneStrUtil.getPhoneNum(joined));

            // An empty or missing country part falls back to +86, as "-90-1" shows with its empty
            // first part. A missing number gives an empty string, as "+81" with no dash does.
            Assert.Equal("+86", PhoneStrUtil.getPhoneCountryCode(""));
            Assert.Equal("", PhoneStrUtil.getPhoneNum(null));
            Assert.Equal("+86", PhoneStrUtil.getPhoneCountryCode("-90-1"));
            Assert.Equal("", PhoneStrUtil.getPhoneNum("+81"));
        }

        [Fact]
        public void WriteFileByLineCreatesThenAppends()
        {
            // The first call creates log.txt, and the second adds a new line instead of
            // overwriting it.
            GHAgreementUtil.WriteFileByLine(m_Dir, "log.txt", "first");
            GHAgreementUtil.WriteFileByLine(m_Dir, "log.txt", "second");

            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(Path.Combine(m_Dir, "log.txt")));
        }

        [Fact]
        public void CiphersDecryptBackToThePlainText()
        {
            const string plain = "{\"email\":\"aiko@mail.example\",\"名\":\"愛子\"}";
            // Lowercase hex MD5 of the UTF-8 bytes. Both formats must carry this hash of the plain
            // text, not of the ciphertext.
            string md5 = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(plain)));

            JObject normal = JObject.Parse(GHAesEncryptUtil.NormalCipherStr(plain));
            Assert.Equal(plain, (string)normal["cipherUserInfo"]);
            Assert.Equal("1", (string)normal["cipherTextType"]);
            Assert.Equal(md5, (string)normal["hash"]);

            const string aesKey = "0123456789abcdef";
            // The 16-character ASCII key gives a 16-byte AES-128 key. The Base64 ciphertext must
            // open with ECB and PKCS7 padding.
            JObject aes = JObject.Parse(GHAesEncryptUtil.AesCipherStr(plain, aesKey));
            using (Aes cipher = Aes.Create())
            {
                cipher.Key = Encoding.UTF8.GetBytes(aesKey);
                byte[] clear = cipher.DecryptEcb(Convert.FromBase64String((string)aes["cipherUserInfo"]), PaddingMode.PKCS7);
                Assert.Equal(plain, Encoding.UTF8.GetString(clear));
            }
            Assert.Equal(2, (int)aes["cipherTextType"]);
            Assert.Equal(md5, (string)aes["hash"]);
        }

        [Fact]
        public void QuickLoginStoreKeepsTheFiveNewestFirst()
        {
            GHQuickLoginManager store = GHQuickLoginManager.Instance;
            for (int i = 1; i <= 6; i++)
            {
                // Trace: user1 to user6 are added, and the store keeps the five newest with the
                // newest first, so user1 falls off. The entry with an empty id leaves the list
                // unchanged.
                store.SetAccount(new GHQuickLoginAccount("user" + i, "key" + i));
            }
            store.SetAccount(new GHQuickLoginAccount("", "key7"));
            Assert.Equal(new[] { "user6", "user5", "user4", "user3", "user2" }, store.GetAccounts().Select(a => a.accountId));

            // Re-adding an existing id moves it to the front and replaces its key rather than
            // adding a duplicate.
            store.SetAccount(new GHQuickLoginAccount("user4", "key4b"));
            Assert.Equal(new[] { "user4", "user6", "user5", "user3", "user2" }, store.GetAccounts().Select(a => a.accountId));
            Assert.Equal("key4b", store.GetAccount("user4").autokey);
            // Each entry's date equals today's local date in yyyy-MM-dd form.
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            Assert.All(store.GetAccounts(), a => Assert.Equal(today, a.date));

            // Removal works by account, here given with an empty key, and by autokey alone, where
            // key3 belonged to user3.
            store.DeleteAccount(new GHQuickLoginAccount("user5", ""));
            store.DeleteAccount("key3");
            Assert.Equal(new[] { "user4", "user6", "user2" }, store.GetAccounts().Select(a => a.accountId));

            // One option per stored account in list order, and each option's text holds the
            // account id and its date.
            List<Dropdown.OptionData> options = store.GetAccountOptionData();
            Assert.Equal(3, options.Count);
            Assert.Contains("user6", options[1].text);
            Assert.Contains(today, options[1].text);
        }

        [Fact]
        public void GuestNamesShowTheLastFourCharacters()
        {
            // A guest account shows the prefix, then "sd", then the id's last four characters,
            // while a non-guest shows the id unchanged.
            Assert.Equal("游客sd5678", GHQuickLoginAccount.GetUserName(new GHQuickLoginAccount("12345678", "k", true)));
            Assert.Equal("12345678", GHQuickLoginAccount.GetUserName(new GHQuickLoginAccount("12345678", "k")));
        }

        [Fact]
        public void LoginTypeFlagsGiveTheEnabledTypes()
        {
            // The eight characters act as flags. The seven-character string yields no types at all
            // rather than a partial list.
            Assert.Equal(new[] { FenreNixLoginType.Email, FenreNixLoginType.Line, FenreNixLoginType.Twitter, FenreNixLoginType.Apple,
                FenreNixLoginType.Google, FenreNixLoginType.Facebook }, new FenreNixAppConfigurationDetail { login_type = "11101110" }.LoginTypes);
            Assert.Equal(new[] { FenreNixLoginType.Guest }, new FenreNixAppConfigurationDetail { login_type = "00010001" }.LoginTypes);
            Assert.Empty(new FenreNixAppConfigurationDetail { login_type = "1110111" }.LoginTypes);
        }
    }
}
