/*
 * Payment check reply: integer result and status plus string message and identifiers.
 */
using System;

namespace CalvoRix
{
    [Serializable]
    public class GHCheckPayResult
    {
        public int result;
        public string message;
        public int status;
        public string deviceid;
        public string logid;
        public string productid;
    }
}
