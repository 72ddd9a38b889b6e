/*
 * Reply shapes shared by several calls: GHGeneral for generic results that may carry captcha
 * details, a pay order reply, and the ticket reply with its nested data.
 */
using System;

namespace CalvoRix
{
    [Serializable]
    public class GHGeneral
    {
        /// <summary>
        /// result is text, not a number, so checks compare strings.
        /// </summary>
        public string result = "";

        public string message = "";
        public string existAppMid = "";
        public string checkCodeGuid = "";
        public string checkCodeUrl = "";
        public string nextAction = "";

        public int imagecodeType = 1; // 1,图形验证码 2,极验验证码
        /// <summary>
        /// The size values arrive as strings, like most fields here.
        /// </summary>
        public string sdg_height = "";
        public string sdg_width = "";
        public string captchaParams = "";

        public override string ToString()
        {
            return "GHGeneral{" + "result='" + result + '\'' + ", message='" + message + '\'' + ", existAppMid='" + existAppMid + '\''
                                + ", checkCodeGuid='" + checkCodeGuid + '\'' + ", checkCodeUrl='" + checkCodeUrl + '\'' + ", nextAction='"
                                + nextAction + '\'' + ", imagecodeType='" + imagecodeType + '\'' + ", sdg_height='" + sdg_height + '\''
                                + ", sdg_width='" + sdg_width + '\'' + ", captchaParams='" + captchaParams + '\'' + '}';
        }
    }

    [Serializable]
    public class GHGetPayOrderId
    {
        public string orderId;
        public string paymentUrl;
    }

    [Serializable]
    public class GetTicketResponse
    {
        public int code;
        public string msg;

        /// <summary>
        /// Null unless the reply includes a data object, so check it before reading ticket.
        /// </summary>
        public TicketInfoDetail data;
    }

    [Serializable]
    public class TicketInfoDetail
    {
        public string ticket;
    }
}
