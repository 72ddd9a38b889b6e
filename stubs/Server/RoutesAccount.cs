// Stands in for the SDK's backend (app config, agreements, outside-account sign-in and binds, auto
// sign-in, tickets, areas, products), the web-login site and the sign-in providers' pages.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Security.Server
{
    public sealed partial class StandInServer
    {
        // Provider page names in company id order: google 502, facebook 503, apple 504, twitter 505, line 506.
        private static readonly string[] Providers = { "google", "facebook", "apple", "twitter", "line" };

        // login_type flag index → company id (index 3 and the guest flag have none).
        private static readonly (int index, string company)[] LoginTypeCompanies =
        {
            (0, "588"), (1, "506"), (2, "505"), (4, "504"), (5, "502"), (6, "503"),
        };

        private readonly Dictionary<string, Grant> m_Grants = new();

        // What a provider page issued: a token (single use) for one provider account.
        private sealed class Grant
        {
            public string Company, AccountId, Secret, Code;
        }

        private void MapAccountRoutes()
        {
            Map("POST", "/fh/basic/getClientConfig", r =>
            {
                var config = (JsonObject)AppOf(r).config.DeepClone();
                string logo = (string)config["brand_logo"];
                if (logo != null && logo.StartsWith('/'))
                {
                    config["brand_logo"] = r.Base + logo;
                }
                return new { config = config.ToJsonString(), message = "ok", result = "0" };
            });

            Map("POST", "/agreement/user", r => new
            {
                privacyAgreementUrl = r.Base + "/agreement/privacy", userServiceAgreementUrl = r.Base + "/agreement/service", status = 0, version = 1,
                agreements = new[] { new { type = 1, url = r.Base + "/agreement/service", content = "" }, new { type = 2, url = r.Base + "/agreement/privacy", content = "" } },
            });
            Map("GET", "/agreement/service", r => Html("User Service Agreement",
                "<h1>User Service Agreement</h1><p>By signing in you agree to play fair and keep your account to yourself.</p>"));
            Map("GET", "/agreement/privacy", r => Html("Privacy Policy",
                "<h1>Privacy Policy</h1><p>We keep your e-mail address and sign-in records only to run your account.</p>"));

            // Unlike a provider's real sign-in page, no credentials are asked for. The page at
            // once issues a token for the account preset in Settings.providerAccounts for that
            // provider, or reports that none is signed in.
            Map("GET", "/login/webview/{provider}", r =>
            {
                string name = r.Http.Request.RouteValues["provider"]?.ToString().ToLowerInvariant();
                int index = Array.IndexOf(Providers, name);
                if (index < 0)
                {
                    return Results.NotFound();
                }
                var account = Settings.providerAccounts.GetValueOrDefault(name);
                if (string.IsNullOrEmpty(account?.id))
                {
                    return CallbackPage(-1, "No " + ProviderName(index + 502) + " account is signed in on this device", null);
                }
                string token = Rand();
                var grant = new Grant { Company = (index + 502).ToString(), AccountId = account.id, Secret = Rand(), Code = Rand(16) };
                m_Grants[token] = grant;
                object data = name switch
                {
                    "google" => new { googleToken = token },
                    "facebook" => new { fbToken = token },
                    "apple" => new { appleUserId = account.id, appleToken = token, appleCode = grant.Code },
                    "line" => new { lineToken = token, userId = account.id },
                    _ => new { accessToken = token, accessTokenSecret = grant.Secret, userId = account.id },
                };
                return CallbackPage(0, "", data);
            });

            Map("POST", "/nation/account/nationlogin", r =>
            {
                string company = r["companyId"];
                Check(company == "502" || company == "503", -1003, "Unknown company id: " + company);
                return ProviderSignIn(r, company);
            });
            Map("POST", "/nation/account/twitterlogin", r => ProviderSignIn(r, "505"));
            Map("POST", "/nation/account/appleidlogin", r => ProviderSignIn(r, "504"));
            Map("POST", "/nation/account/linelogin", r => ProviderSignIn(r, "506"));
            Map("POST", "/nation/account/nationgooglebind", r => ProviderBind(r, "502"));
            Map("POST", "/nation/account/nationfacebookbind", r => ProviderBind(r, "503"));
            Map("POST", "/nation/account/appleIdBind", r => ProviderBind(r, "504"));
            Map("POST", "/nation/account/twitterBind", r => ProviderBind(r, "505"));
            Map("POST", "/nation/account/lineBind", r => ProviderBind(r, "506"));

            Map("POST", "/nation/account/queryUnbindCompanyIds", r =>
            {
                var user = m_Accounts[SessionOf(r).UserId];
                string flags = (string)AppOf(r).config["login_type"] ?? "";
                var unbound = LoginTypeCompanies
                    .Where(t => t.index < flags.Length && flags[t.index] == '1' && !user.Bound.ContainsKey(t.company))
                    .Select(t => t.company).ToList();
                return new { unbindCompanyIds = unbound };
            });

            Map("POST", "/fh/account/loginauto", r =>
            {
                var account = m_Accounts.GetValueOrDefault(r["user_id"]);
                Check(account != null && account.AutoKeys.Contains(r["autokey"]), CodeTokenTimeOut, "Login has expired, please sign in again");
                return SignIn(r, account, account.LastLoginType, r["autokey"]);
            });

            Map("GET", "/fh/open/getticket", r =>
            {
                // Escaped once by the client; the query decoding gives the Base64 text back.
                string plain;
                try
                {
                    var des = TripleDES.Create();
                    des.Key = Encoding.UTF8.GetBytes(Settings.des3Key);
                    plain = Encoding.UTF8.GetString(des.DecryptEcb(Convert.FromBase64String(r["cipher"]), PaddingMode.PKCS7));
                }
                catch (Exception)
                {
                    throw new ApiError(-5001, "The ticket request cannot be read");
                }
                Check(Md5((plain + Settings.des3Key).ToLower()) == r["sign"].ToLowerInvariant(), -5002, "The ticket request's signature is wrong");
                string token = plain.Split('&').Select(p => p.Split('=', 2)).Where(p => p[0] == "token").Select(p => p.Length > 1 ? p[1] : "").LastOrDefault();
                var session = m_Sessions.GetValueOrDefault(token ?? "");
                Check(session != null && token == r["token"], -2001, "Not signed in");
                session.Ticket = Rand();
                return new { ticket = session.Ticket };
            });

            Map("POST", "/fh/basic/getarealist", r => new { message = AppOf(r).areas });
            Map("POST", "/fh/basic/getProductList", r => new { message = AppOf(r).products });
            Map("POST", "/fh/basic/loginarea", r =>
            {
                var app = AppOf(r);
                var account = m_Accounts.GetValueOrDefault(r["userid"]);
                Check(account != null, -2002, "Unknown user: " + r["userid"]);
                Check(app.areas.Any(a => a.area_code == r["area"]), -1002, "Unknown area: " + r["area"]);
                account.Area = r["area"];
                account.Group = r["group"];
                return new { };
            });
        }

        // Takes the grant that a provider page issued for that company; ids and secrets sent with it must match.
        private Grant TakeGrant(Req r, string company)
        {
            var (token, userId, secret, code) = company switch
            {
                "502" => (r["googleToken"], null, null, null),
                "503" => (r["facebookToken"], null, null, null),
                "504" => (r["appleToken"], r["userId"], null, r["code"]),
                "505" => (r["accessToken"], r["thirdUserId"], r["accessTokenSecret"], null),
                _ => (r["lineToken"], r["thirdUserId"], (string)null, (string)null),
            };
            Check(m_Grants.Remove(token, out var grant) && grant.Company == company && (secret == null || secret == grant.Secret)
                && (code == null || code == grant.Code), -4001, "The " + ProviderName(company) + " sign-in is not valid, please try again");
            Check(userId == null || userId == grant.AccountId, -4002, "The " + ProviderName(company) + " user id does not match the sign-in");
            return grant;
        }

        private static string ProviderName(object company)
        {
            string name = Providers[int.Parse(company.ToString()) - 502];
            return char.ToUpperInvariant(name[0]) + name[1..];
        }

        private Account AccountByIdentity(string company, string id) =>
            m_Accounts.Values.FirstOrDefault(a => a.Bound.GetValueOrDefault(company) == id);

        private object ProviderSignIn(Req r, string company)
        {
            var grant = TakeGrant(r, company);
            return SignIn(r, AccountByIdentity(company, grant.AccountId) ?? NewAccount(company, grant.AccountId), int.Parse(company));
        }

        private object ProviderBind(Req r, string company)
        {
            var session = SessionOf(r);
            var user = m_Accounts[session.UserId];
            var grant = TakeGrant(r, company);
            string name = ProviderName(company);
            var owner = AccountByIdentity(company, grant.AccountId);
            Check(owner == null || owner == user, -2003, "This " + name + " account is already bound to another account");
            Check(!user.Bound.ContainsKey(company), -2004, "This account already has a " + name + " account bound");
            user.Bound[company] = grant.AccountId;
            return LoginInfo(user, session);
        }
    }
}
