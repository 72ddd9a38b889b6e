/*
 * Login result handed to the caller, with a text form for logs and a string dictionary form.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace CalvoRix
{
    [Serializable]
    public class GHLoginSuccessInfo
    {
        public string userid;
        public int loginType;
        public string ticket;
        public string autokey;
        public int activation;
        public int result;
        public string message;
        public string guestId;
        public bool isBind;
        public string nextAction;
        public string captchaParams;

        /// <summary>
        /// nextAction and captchaParams are left out of this text.
        /// </summary>
        public override string ToString()
        {
            return "GHLoginSuccessInfo{" + "userid='" + userid + '\'' + ", activation=" + activation + ", ticket='" + ticket + '\'' + ", autokey='"
                                         + autokey + '\'' + ", result=" + result + ", message='" + message + '\'' + ", guestId='" + guestId
                                         + '\'' + ", isBind=" + isBind + ", loginType=" + loginType + '}';
        }


        /// <summary>
        /// Round-trips through Newtonsoft JSON so every public field becomes a key; numbers and
        /// booleans come back as their string forms and null fields as null values.
        /// </summary>
        public Dictionary<String, String> ToDictionary()
        {
            return JsonConvert.DeserializeObject<Dictionary<String, String>>(JsonConvert.SerializeObject(this));
        }
    }
}
