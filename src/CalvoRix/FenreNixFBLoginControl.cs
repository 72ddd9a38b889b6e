/*
 * Facebook variant of the web login control. AddCallback builds the Facebook authorization URL
 * from the configured key and redirect URI. ThirdLogin sends only the returned fbToken to the
 * server, passes true as the last argument in Bind mode, and forwards the result through
 * HandleResult.
 */
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using Newtonsoft.Json;
using CalvoRix.Networking;

namespace CalvoRix
{
    public class FenreNixFBLoginControl : FenreNixBaseWebLoginControl
    {
        public override void AddCallback(FenreNixWebLoginCallback callback)
        {
            base.AddCallback(callback);
            CurrentUrl = GHRequestConstants.GetFacebookLoginWebUrl() + "&client_id=" + GHConfig.APP_CONFIGUR_INFO.Facebook_Key + "&redirect_uri=" + GHConfig.APP_CONFIGUR_INFO.Facebook_RedirectUri;
        }

        public override void ThirdLogin(FenreNixWebLoginResult loginResult)
        {
            FenreNixWebLoginInfo thirdLoginResponse = loginResult.data;
            string fbToken = thirdLoginResponse.fbToken;

            GHServerApi.FbLogin(fbToken, (GHError err, GHLoginSuccessInfo response) => {
                HandleResult((int)err.code, err.msg, response);
            }, ManagerActionType == FenreNixWebManagerActionType.Bind);
        }
    }
}
