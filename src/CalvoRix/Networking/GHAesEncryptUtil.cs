/*
 * Wraps a value as a JSON object with cipherUserInfo, cipherTextType and hash. NormalCipherStr
 * keeps the text readable, sets the type to the string "1" and uses a HexMd5Str hash. AesCipherStr
 * stores the AES output under keyStr, sets the type to the number 2 and hashes with MD5Encrypt
 * instead.
 */
namespace CalvoRix.Networking
{
    public class GHAesEncryptUtil
    {
        /// <summary>
        /// 明文
        /// </summary>
        /// <param name="originStr"></param>
        /// <returns></returns>
        public static string NormalCipherStr(string originStr)
        {
            System.Collections.Generic.Dictionary<string, string> d = new System.Collections.Generic.Dictionary<string, string> {
                { "cipherUserInfo", originStr },
                { "cipherTextType", "1" },
                { "hash", GHEncrypt.HexMd5Str(originStr) }
            };
            
            return Newtonsoft.Json.JsonConvert.SerializeObject(d);
        }
        /// <summary>
        /// The hash is taken over the original text, not over the encrypted string.
        /// </summary>
        public static string AesCipherStr(string originStr, string keyStr)
        {
            string str = GHEncrypt.AESEncrypt(originStr, keyStr);
            System.Collections.Generic.Dictionary<string, object> d = new System.Collections.Generic.Dictionary<string, object> {
                { "cipherUserInfo", str },
                { "cipherTextType", 2 },
                { "hash", GHEncrypt.MD5Encrypt(originStr) }
            };
            
            return Newtonsoft.Json.JsonConvert.SerializeObject(d);
        }
    }
}
