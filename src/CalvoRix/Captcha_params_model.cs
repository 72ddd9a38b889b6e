/*
 * Holds captcha data passed between the server, a web verification page and the client.
 * GHCaptchaParams carries a picture URL or Geetest setup values, and GHGeetestResult takes what
 * the web page returns. toGeetestData turns that result into the GHOutInfoGeetestData that
 * GHOutInfo holds next to any picture code.
 */
using System;

namespace CalvoRix
{
    // 图形验证
    [Serializable]
    public class GHCaptchaParams
    {
        public string picUrl = "";
        public GHGeetestData gtData;

        public override string ToString()
        {
            // gtData is printed through its own ToString; a null gtData leaves the quotes empty.
            return "GHCaptchaParams{" + "picUrl='" + picUrl + '\'' + ", gtData='" + gtData + '\'' + '}';
        }
    }

    [Serializable]
    public class GHGeetestData
    {
        public int success = 0;
        public int new_captcha = 0;
        public string challenge = "";
        public string gt = "";
        public string gt_url = "";
        public string width = "";
        public string height = "";

        public override string ToString()
        {
            return "GHGeetestData{" + "success='" + success + '\'' + ", new_captcha='" + new_captcha + '\'' + ", challenge='" + challenge
                                    + '\'' + ", gt='" + gt + '\'' + ", gt_url='" + gt_url + '\'' + ", width='" + width + '\'' + ", height='"
                                    + height + '\'' + '}';
        }
    }

    // web验证页返回的结果数据
    [Serializable]
    public class GHGeetestResult
    {
        public string geetest_challenge = "";
        public string geetest_validate = "";
        public string geetest_seccode = "";

        public override string ToString()
        {
            return "GHGeetestResult{" + "geetest_challenge='" + geetest_challenge + '\'' + ", geetest_validate='" + geetest_validate + '\''
                                      + ", geetest_seccode='" + geetest_seccode + '\'' + '}';
        }

        /// <summary>
        /// Builds a new object on each call, renaming the geetest_ prefixed fields to challenge,
        /// validate and seccode; the same string instances are shared.
        /// </summary>
        public GHOutInfoGeetestData toGeetestData()
        {
            GHOutInfoGeetestData gtData = new GHOutInfoGeetestData();
            gtData.challenge = this.geetest_challenge;
            gtData.validate = this.geetest_validate;
            gtData.seccode = this.geetest_seccode;
            return gtData;
        }
    }

    // 图形验证的判定结果数据
    [Serializable]
    public class GHOutInfo
    {
        /// <summary>
        /// gtData has no initializer, so it is null unless set, while picCode starts as an empty
        /// string.
        /// </summary>
        public GHOutInfoGeetestData gtData;
        public string picCode = "";

        public override string ToString()
        {
            return "GHOutInfo{" + "picCode='" + picCode + '\'' + ", gtData='" + gtData + '\'' + '}';
        }
    }

    [Serializable]
    public class GHOutInfoGeetestData
    {
        public string challenge = "";
        public string validate = "";
        public string seccode = "";

        public override string ToString()
        {
            return "GHOutInfoGeetestData{" + "challenge='" + challenge + '\'' + ", validate='" + validate + '\'' + ", seccode='" + seccode
                                           + '\'' + '}';
        }
    }
}
