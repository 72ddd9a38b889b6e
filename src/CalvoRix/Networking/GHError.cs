/*
 * Error passed to request callbacks. The constructor sets only the code and message, so
 * isNetworkError stays false unless it is set afterwards.
 */
using System;

namespace CalvoRix.Networking
{
    [Serializable]
    public class GHError
    {
        public const long CODE_NONE = 0;

        public long code;
        public string msg;
        public bool isNetworkError = false;

        public GHError(long code, string msg)
        {
            this.code = code;
            this.msg = msg;
        }
    }
}
