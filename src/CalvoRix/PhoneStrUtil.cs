/*
 * String helpers that join a country code and a number, and split "code-number" text back apart,
 * with "+86" as the default country code.
 */
using System;
using UnityEngine;

namespace CalvoRix
{
    public class PhoneStrUtil
    {
        /// <summary>
        /// A "+86" number is returned bare; other codes are prefixed directly, e.g. ("+1",
        /// "5550100") gives "+15550100".
        /// </summary>
        public static string getPhone(string countryCode, string phone)
        {
            string phoneSt = "";
            if (countryCode.Equals("+86"))
            {
                phoneSt = phone;
            }
            else
            {
                phoneSt = countryCode + phone;
            }
            return phoneSt;
        }

        /// <summary>
        /// Both parts are trimmed and joined with a dash, e.g. ("+81 ", " 9012") gives "+81-9012".
        /// </summary>
        public static string getPhoneStr(string countryCode, string phone)
        {
            return countryCode.Trim() + "-" + phone.Trim();
        }

        /// <summary>
        /// With exactly one dash, this returns the part before it. Otherwise a leading dash yields
        /// "+86", and any other text returns its first part, e.g. "12345" comes back whole.
        /// </summary>
        public static string getPhoneCountryCode(string phoneStr)
        {
            if (string.IsNullOrEmpty(phoneStr))
            {
                return "+86";
            }
            else
            {
                string[] split = phoneStr.Split('-');

                if (2 != split.Length)
                {
                    if (phoneStr.Substring(0, 1) == "-")
                    {
                        return "+86";
                    }

                    return split[0];
                }
                else
                {
                    return split[0];
                }
            }
        }

        /// <summary>
        /// With exactly one dash, this returns the part after it. Any other count of parts gives
        /// "", because with a leading dash the first split part is itself empty.
        /// </summary>
        public static string getPhoneNum(string phoneStr)
        {
            if (string.IsNullOrEmpty(phoneStr))
            {
                return "";
            }
            else
            {
                string[] split = phoneStr.Split('-');

                if (2 != split.Length)
                {
                    if (phoneStr.Substring(0, 1) == "-")
                    {
                        return split[0];
                    }

                    return "";
                }
                else
                {
                    return split[1];
                }
            }
        }
    }
}
