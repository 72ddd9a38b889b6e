/*
 * Google variant of the web login control. AddCallback appends the configured client key and
 * redirect URI to the Google login URL. ThirdLogin submits only googleToken from the page result,
 * flags Bind mode in the last argument, and relays the server's code, message and login info to
 * the callback.
 */
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using Newtonsoft.Json;
using CalvoRix.Networking;

namespace CalvoRix
{
    public class FenreNixGoogleLoginControl : FenreNixBaseWebLoginControl
    {
        public override void AddCallback(FenreNixWebLoginCallback callback)
        {
            base.AddCallback(callback);
            CurrentUrl = GHRequestConstants.GetGoogleLoginWebUrl() + "&client_id=" + GHConfig.APP_CONFIGUR_INFO.GooglePlus_Key + "&redirect_uri=" + GHConfig.APP_CONFIGUR_INFO.GooglePlus_RedirectUri;
        }

        public override void ThirdLogin(FenreNixWebLoginResult loginResult)
        {
            FenreNixWebLoginInfo thirdLoginResponse = loginResult.data;
            string googleToken = thirdLoginResponse.googleToken;

            GHServerApi.GoogleLogin(googleToken, (GHError err, GHLoginSuccessInfo response) => {
                HandleResult((int)err.code, err.msg, response);
            }, ManagerActionType == FenreNixWebManagerActionType.Bind);
        }
    }
}
