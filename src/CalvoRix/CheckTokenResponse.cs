/*
 * Token check reply with two integer status fields, both 0 unless set.
 */
using System;

namespace CalvoRix
{
    [Serializable]
    public class CheckTokenResponse
    {
        public int login_status;
        public int status;
    }
}
