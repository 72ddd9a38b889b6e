using System;
using System.Security.Cryptography;
using System.Text;

namespace CalvoRix.Networking
{
    public class GHEncrypt
    {
        /// <summary>
        /// Lowercase hex MD5 of the UTF-8 text.
        /// </summary>
        public static string HexMd5Str(string str)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str))).ToLowerInvariant();
        }

        public static string MD5Encrypt(string str)
        {
            return HexMd5Str(str);
        }

        /// <summary>
        /// Triple DES, ECB, PKCS7, as Base64; the key is the UTF-8 bytes of a 24-character string.
        /// </summary>
        public static string DesEncrypt(string str, string key)
        {
            using (TripleDES des = TripleDES.Create())
            {
                des.Key = Encoding.UTF8.GetBytes(key);
                return Convert.ToBase64String(des.EncryptEcb(Encoding.UTF8.GetBytes(str), PaddingMode.PKCS7));
            }
        }

        /// <summary>
        /// AES, ECB, PKCS7, as Base64; the key is the UTF-8 bytes of a 16, 24 or 32-character string.
        /// </summary>
        public static string AESEncrypt(string str, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                return Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(str), PaddingMode.PKCS7));
            }
        }
    }
}
