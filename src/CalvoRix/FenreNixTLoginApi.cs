using UnityEngine;

namespace CalvoRix
{
    /// <summary>
    /// Static signatures for login, logout and binding; these bodies do nothing, and GetLoginRet
    /// returns null.
    /// </summary>
    public abstract class FenreNixTLoginApi
    {
        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTLoginRet> LoginRetEvent;
        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTLoginRet> BindRetEvent;
        /// <summary>
        /// Login
        /// </summary>
        public static void Login()
        {
        }

        /// <summary>
        /// Logout
        /// </summary>
        public static void Logout()
        {
        }

        /// <summary>
        /// BindAccount
        /// </summary>
        public static void BindAcct()
        {
        }

        /// <summary>
        /// Get login ret data
        /// </summary>
        public static FenreNixTLoginRet GetLoginRet()
        {
            return null;
        }

        /// <summary>
        /// Get new login ticket
        /// </summary>
        public static void GetNewLoginTicket()
        {
        }
    }
}
