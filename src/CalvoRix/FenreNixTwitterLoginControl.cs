/*
 * Handles Twitter login over the web. Attaching a callback sets the login page URL. ThirdLogin
 * sends the token, token secret and user ID from the page's result to GHServerApi.TwitterLogin and
 * passes the outcome to HandleResult.
 */
using CalvoRix.Networking;

namespace CalvoRix
{
    public class FenreNixTwitterLoginControl : FenreNixBaseWebLoginControl
    {
        public override void AddCallback(FenreNixWebLoginCallback callback)
        {
            base.AddCallback(callback);
            // The URL is used exactly as GetTwitterLoginWebUrl returns it; no client parameters
            // are appended here.
            CurrentUrl = GHRequestConstants.GetTwitterLoginWebUrl();
        }

        public override void ThirdLogin(FenreNixWebLoginResult loginResult)
        {
            FenreNixWebLoginInfo info = loginResult.data;
            string accessToken = info.accessToken;
            string accessTokenSecret = info.accessTokenSecret;
            string userId = info.userId;

            // The last argument is true only for the Bind action, so the same page flow serves
            // both login and account binding.
            GHServerApi.TwitterLogin(accessToken, accessTokenSecret, userId, (err,response) =>
            {
                HandleResult((int)err.code, err.msg, response);
            }, ManagerActionType == FenreNixWebManagerActionType.Bind);

        }
    }
}
