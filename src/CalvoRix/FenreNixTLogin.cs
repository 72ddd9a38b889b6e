/*
 * Turns the GHSDK login, account-bind and ticket-refresh callbacks into FenreNixTLoginRet objects,
 * each tagged with a method ID, and raises them as static events. Login and ticket results go
 * through LoginRetEvent, so handlers tell them apart by MethodNameId. Bind results go through
 * BindRetEvent. Only a successful Login result is cached. GetLoginRet exposes that cache,
 * FenreNixTDeviceInfo uses it to decide whether a user ID exists, Logout clears it, and a
 * successful ticket refresh updates its ticket.
 */
using System.Collections.Generic;

namespace CalvoRix
{
    public class FenreNixTLogin : FenreNixTLoginApi
    {
        /// <summary>
        /// Holds the last successful Login result, or null. It is shared by every static method
        /// here.
        /// </summary>
        private static FenreNixTLoginRet m_CurrentLoginRet;

        private static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTLoginRet> m_LoginRetEvent;
        /// <summary>
        /// 登录接口服务器回调GHomeTLoginRet
        /// MethodNameId FenreNixTMethodNameID.LOGIN
        /// </summary>
        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTLoginRet> LoginRetEvent
        {
            add { m_LoginRetEvent += value; }
            remove { m_LoginRetEvent -= value; }
        }

        private static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTLoginRet> m_BindRetEvent;
        /// <summary>
        /// 绑定服务器回调GHomeTLoginRet
        /// MethodNameId FenreNixTMethodNameID.BINDACCT
        /// </summary>
        public static event FenreNixTEventHandler.OnFenreNixTRetEventHandler<FenreNixTLoginRet> BindRetEvent
        {
            add { m_BindRetEvent += value; }
            remove { m_BindRetEvent -= value; }
        }


        /// <summary>
        /// 登录接口：
        /// 1. 服务器会先判定是否已经登录，如果已经登录，则直接回调结果
        /// 2. 如果没有登录，则唤出登录界面，等候事件循环的处理
        /// 3. 服务器处理成功，则进入到详细逻辑处理，处理成功之后，回调LoginRetEvent
        /// </summary>
        public static void Login()
        {
            GHSDK.Instance.GLogin((code, msg, dicData) =>
            {
                DoLoginLogic(FenreNixWebManagerActionType.Login, code, msg, dicData);
            });
        }


        private static void DoLoginLogic(FenreNixWebManagerActionType callType, int code, string msg, Dictionary<string, string> dicData)
        {
            FenreNixTLoginRet ret = new FenreNixTLoginRet();

            // Any action type other than Login is tagged as BINDACCT.
            ret.MethodNameId = callType == FenreNixWebManagerActionType.Login ? FenreNixTMethodNameID.LOGIN : FenreNixTMethodNameID.BINDACCT;
            ret.RetCode = code;
            ret.RetMsg = msg;
            // When the code is non-zero or no data came back, the result carries only the method
            // ID, code and message, and the cache is left unchanged.
            if (code == 0 && dicData != null)
            {
                if (dicData.TryGetValue("userid", out string userId))
                {
                    ret.userid = userId;
                }

                // A loginType of "0" marks a guest. If the value is missing or not an integer,
                // loginType and isGuest keep their defaults.
                if (dicData.TryGetValue("loginType", out string loginType) && int.TryParse(loginType, out var loginTypeInt))
                {
                    ret.loginType = loginTypeInt;
                    ret.isGuest = loginTypeInt == 0;
                }

                if (dicData.TryGetValue("ticket", out string ticket))
                {
                    ret.ticket = ticket;
                }

                if (dicData.TryGetValue("autokey", out string autokey))
                {
                    ret.autokey = autokey;
                }

                if (dicData.TryGetValue("confirmChannel", out string confirmChannel))
                {
                    ret.confirmChannel = confirmChannel;
                }

                // bool.TryParse accepts "true" or "false" in any letter case but rejects "1",
                // which leaves isBind at its default.
                if (dicData.TryGetValue("isBind", out string isBind) && bool.TryParse(isBind, out var isBindBool))
                {
                    ret.isBind = isBindBool;
                }

                // A successful bind result is raised but does not replace the cached login result.
                if (callType == FenreNixWebManagerActionType.Login)
                {
                    m_CurrentLoginRet = ret;
                }
            }

            if (callType == FenreNixWebManagerActionType.Login )
            {
                // The event is raised on failure as well as success. The null-conditional skips it
                // when nobody has subscribed.
                m_LoginRetEvent?.Invoke(ret);
            }
            else
            {
                m_BindRetEvent?.Invoke(ret);
            }
        }


        /// <summary>
        /// 退出登录接口： 清除缓存
        /// </summary>
        public static void Logout()
        {
            // Clearing the cache first makes fenrenix_userid report empty right away.
            m_CurrentLoginRet = null;
            GHSDK.Instance.GLogout();
        }


        /// <summary>
        /// 绑定账号接口：
        /// 1. 服务器会先判定是否已经登录，如果没登录，则回调登录结果
        /// 2. 如果已经登录，则尝试做绑定，绑定成功之后，
        /// 3. 服务器处理成功，则进入到详细逻辑处理，处理成功之后，回调BindRetEvent
        /// </summary>
        public static void BindAcct()
        {
            GHSDK.Instance.GBindAcct((code, msg, dicData) =>
            {
                DoLoginLogic(FenreNixWebManagerActionType.Bind, code, msg, dicData);
            });
        }

        /// <summary>
        /// 获取登录票据信息
        /// </summary>
        public static FenreNixTLoginRet GetLoginRet()
        {
            return m_CurrentLoginRet;
        }

        /// <summary>
        /// 获取新的登录票据 ticket
        /// </summary>
        public static void GetNewLoginTicket()
        {
            GHSDK.Instance.GGetTicket((code, msg, data)=>
            {

                var ret = new FenreNixTLoginRet
                {
                    MethodNameId = FenreNixTMethodNameID.LOGIN_GET_TICKET,
                    RetCode = code,
                    RetMsg = msg,
                };
                // A failed refresh leaves the cached ticket unchanged but is still raised.
                if (code == 0 && data != null)
                {
                    if (data.TryGetValue("ticket", out string ticket))
                    {
                        ret.ticket = ticket;
                    }
                    // Updates the cached login result, if any; if the key is absent, ret.ticket is
                    // null and the cached ticket is overwritten with null.
                    if (m_CurrentLoginRet != null)
                    {
                        m_CurrentLoginRet.ticket = ret.ticket;
                    }
                }
                // Ticket results share LoginRetEvent with Login, tagged LOGIN_GET_TICKET.
                m_LoginRetEvent?.Invoke(ret);
            });
        }
    }
}
