/*
 * Sets up a Line login over the web and completes it on the server. Attaching a callback builds
 * the Line login URL from the app's Line settings. ThirdLogin takes the token and user ID from the
 * page's result, sends them through GHServerApi.LineLogin, and passes the outcome to HandleResult.
 */
using CalvoRix.Networking;

namespace CalvoRix
{
    public class FenreNixLineLoginControl : FenreNixBaseWebLoginControl
    {
        public override void AddCallback(FenreNixWebLoginCallback callback)
        {
            base.AddCallback(callback);
            // The appended parameters begin with "&", so the URL from GetLineLoginWebUrl is
            // expected to already hold a query string; the values are appended as they are,
            // without URL encoding.
            CurrentUrl = GHRequestConstants.GetLineLoginWebUrl() + "&client_id=" + GHConfig.APP_CONFIGUR_INFO.Line_Key + "&redirect_uri=" + GHConfig.APP_CONFIGUR_INFO.Line_RedirectUri;
        }

        public override void ThirdLogin(FenreNixWebLoginResult loginResult)
        {
            FenreNixWebLoginInfo info = loginResult.data;
            string lineToken = info.lineToken;
            string userId = info.userId;
            // The last argument is true only when the manager's action is Bind, which marks this
            // server call as an account bind rather than a plain login.
            GHServerApi.LineLogin(lineToken, userId, (err,response)=>
            {
                HandleResult((int)err.code, err.msg, response);

            }, ManagerActionType == FenreNixWebManagerActionType.Bind);
        }
    }
}
