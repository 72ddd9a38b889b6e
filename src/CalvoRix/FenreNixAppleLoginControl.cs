/*
 * Apple variant of the web login control. Registering a callback also builds the Apple
 * authorization page URL from the base login URL plus the configured client id and redirect URI.
 * ThirdLogin sends the user id, token and code from the page result to the server and forwards the
 * outcome to the callback.
 */
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using Newtonsoft.Json;
using CalvoRix.Networking;

namespace CalvoRix
{
    public class FenreNixAppleLoginControl : FenreNixBaseWebLoginControl
    {
        public override void AddCallback(FenreNixWebLoginCallback callback)
        {
            base.AddCallback(callback);
            CurrentUrl = GHRequestConstants.GetAppleLoginWebUrl() + "&client_id=" + GHConfig.APP_CONFIGUR_INFO.Apple_ClientId + "&redirect_uri=" + GHConfig.APP_CONFIGUR_INFO.Apple_RedirectUri;
        }

        public override void ThirdLogin(FenreNixWebLoginResult loginResult)
        {
            FenreNixWebLoginInfo thirdLoginResponse = loginResult.data;
            string appleUserId = thirdLoginResponse.appleUserId;
            string appleToken = thirdLoginResponse.appleToken;
            string appleCode = thirdLoginResponse.appleCode;

			string userId = ""; // 连接已有账号不需要填写uid
			string userPwd = "";

			// The trailing flag is true only when ManagerActionType is Bind, so one call covers
			// both action types; the error code, message and login info go back unchanged through
			// HandleResult.
			GHServerApi.AppleLogin(appleUserId, appleToken, appleCode, userId, userPwd, (GHError err, GHLoginSuccessInfo response) => {
                HandleResult((int)err.code, err.msg, response);
            }, ManagerActionType == FenreNixWebManagerActionType.Bind);
        }
    }
}
