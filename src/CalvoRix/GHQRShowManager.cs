/*
 * Fetches a login QR code and polls the server with its code key until a reply carries a token, an
 * error arrives, or polling is stopped. Polling runs only for keys registered in the static
 * dictionary from GetCodeKeyEnable. Each error-free, tokenless reply with status 0 or 1 schedules
 * the next request two seconds later through a coroutine on this component. EndLoop clears an
 * instance flag that the next such reply notices, ending the chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalvoRix.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace CalvoRix
{
    public class GHQRShowManager : MonoBehaviour
    {
        /// <summary>
        /// 轮询接口
        /// </summary>
        private const string loopLoginUrl = "https://mgame.example/v1/gqrcode/looplogin";
        

        /// <summary>
        /// 获取登录二维码
        /// </summary>
        public void GetLoginQRCode(Action<GHError, GHLoginQRCodeResponse> getQRCodeAction)
        {
            var url = "https://mgame.example/v1/gqrcode/get";
            // Sends an empty parameter set and passes the error and reply straight to the caller.
            GHNetworkManager.Instance.Post<GHLoginQRCodeResponse>(url, new Dictionary<string, string>(), (error, response) =>
            {
                getQRCodeAction.Invoke(error, response);
            });
        }

        /// <summary>
        /// Static, so registered keys are shared by every instance; only a key's presence is
        /// checked, not its bool value, and nothing in this class adds keys.
        /// </summary>
        private static Dictionary<string, bool> codeKeyEnable = new Dictionary<string, bool>();

        /// <summary>
        /// 是否在轮询
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, bool> GetCodeKeyEnable()
        {
            return codeKeyEnable;
        }

        /// <summary>
        /// 轮询登录二维码
        /// </summary>
        public void LoopLoginQRCode(string codeKey, Action<GHError, GHLoopQRCodeResponse> loopQRCodeAction)
        {
            // An unregistered key ends the poll with no callback at all.
            if (!codeKeyEnable.ContainsKey(codeKey))
            {
                return;
            }

            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic.Add("codeKey", codeKey);
            
            GHNetworkManager.Instance.Post<GHLoopQRCodeResponse>(loopLoginUrl, paramDic, (error, response) =>
            {
                if (error.code == 0 && response != null && !string.IsNullOrEmpty(response.token))
                {
                    Debug.Log("GHQRShowManager: " + error.code
                                                  + ", userid: " + response.userid);
                    // Stores the token on GHShakeHand before notifying the caller, so the callback
                    // can rely on it.
                    GHShakeHand.Instance.Token = response.token;
                    loopQRCodeAction.Invoke(error, response);
                }
                else if (error.code != 0)
                {
                    loopQRCodeAction.Invoke(error, response);
                }
                else if (response != null && response.status is 0 or 1) // 扫码完成，取消操作完成
                {
                    // While polling is allowed, status 1 is reported to the caller on each such
                    // reply and status 0 polls silently; either way the next request follows two
                    // seconds later.
                    if (enableLoop)
                    {
                        if (response.status == 1) // 取消操作完成
                        {
                            loopQRCodeAction.Invoke(error, response);
                        }

                        StartCoroutine(DelayToInvokeDo(() =>
                        {
                            LoopLoginQRCode(codeKey, loopQRCodeAction);
                        }, 2f));
                    }
                    else
                    {
                        // EndLoop was called: report code -1 and re-arm the flag, so the next poll
                        // chain started on this instance runs normally.
                        loopQRCodeAction.Invoke(new GHError(-1, "结束轮训"), null);
                        enableLoop = true;
                    }
                }
                else
                {
                    // Any other status, or a null reply, goes to the caller with a null error.
                    loopQRCodeAction.Invoke(null, response);
                }
            });
        }

        private bool enableLoop = true;

        /// <summary>
        /// 结束轮询
        /// </summary>
        public void EndLoop()
        {
            enableLoop = false;
        }

        public void StartLoop()
        {
            enableLoop = true;
        }

        public bool isInLoop()
        {
            return enableLoop;
        }

        /// <summary>
        /// 延时执行
        /// </summary>
        /// <param name="action"></param>
        /// <param name="delaySeconds"></param>
        /// <returns></returns>
        public static IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
        {
            yield return new WaitForSeconds(delaySeconds);
            action.Invoke();
        }
    }

    [Serializable]
    public class GHLoginQRCodeResponse
    {
        public string codeKey;
        public string contentType;
        public string picData;
    }

    [Serializable]
    public class GHLoopQRCodeResponse
    {
        public string descr;
        public string extend;
        public long platform;
        public long status;
        public string ticket;
        public string token;
        public string userid;
    }

}
