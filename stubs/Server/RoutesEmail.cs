// Stands in for the SDK's backend e-mail accounts (flows, codes, register, reset, code and password
// sign-in, e-mail bind), the mail service (prints `mail to <address>: <code>`) and the captcha page.
using System.Text.Json.Nodes;

namespace Security.Server
{
    public sealed partial class StandInServer
    {
        private static readonly string[] FlowTypes = { "emailCodeLogin", "emailStaticLogin", "register", "resetPassword", "acctBind" };

        private readonly Dictionary<string, Flow> m_Flows = new();
        private readonly Dictionary<string, string> m_Challenges = new();
        private readonly Dictionary<string, string[]> m_CaptchaTickets = new();
        private readonly Dictionary<string, string> m_LastCodes = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<DateTime>> m_Sends = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> m_WrongPasswords = new(StringComparer.OrdinalIgnoreCase);

        private sealed class Flow
        {
            public string Id, Type, Hash, Email, Code, Challenge, KeptPassword;
        }

        private void MapEmailRoutes()
        {
            Map("POST", "/basic/email/init", r =>
            {
                string hash = r["hash"].ToLowerInvariant();
                string type = r["type"];
                Check(hash.Length == 32, -1003, "Missing e-mail address");
                Check(FlowTypes.Contains(type), -1003, "Unknown e-mail request type: " + type);
                var account = AccountByEmailHash(hash);
                Check(type != "register" || account == null, CodeEmailUsed, "This e-mail address is already used");
                Check(type != "resetPassword" || account != null, -3005, "No account uses this e-mail address");
                var flow = new Flow { Id = Rand(), Type = type, Hash = hash };
                m_Flows[flow.Id] = flow;
                return new { flowId = flow.Id, key = Rand(16), operationModel = 0 };
            });

            Map("POST", "/basic/email/sendCode", r =>
            {
                var flow = FlowOf(r, null);
                string email = FlowEmail(r, flow);
                var sent = m_Sends.TryGetValue(email, out var list) ? list : (m_Sends[email] = new());
                sent.RemoveAll(t => DateTime.UtcNow - t > TimeSpan.FromMinutes(10));
                if (sent.Count >= 2)
                {
                    return General("8", NewChallenge(flow));
                }
                return SendCode(flow);
            });

            Map("POST", "/basic/email/picCheckSendCode", r =>
            {
                var flow = FlowOf(r, null);
                PassCaptcha(flow, r["outInfo"]);
                return SendCode(flow);
            });

            Map("POST", "/nation/account/register", r =>
            {
                Check(r["password"].Length > 0, -1003, "Missing password");
                var flow = CodeFlow(r, "register");
                Check(AccountByEmailHash(flow.Hash) == null, CodeEmailUsed, "This e-mail address is already used");
                var account = NewAccount("588", flow.Email);
                account.Password = r["password"];
                return SignIn(r, account, 588);
            });

            Map("POST", "/nation/account/resetPassword", r =>
            {
                Check(r["password"].Length > 0, -1003, "Missing password");
                var flow = CodeFlow(r, "resetPassword");
                var account = AccountByEmailHash(flow.Hash);
                Check(account != null, -3005, "No account uses this e-mail address");
                account.Password = r["password"];
                m_WrongPasswords.Remove(flow.Email);
                return SignIn(r, account, 588);
            });

            Map("POST", "/nation/account/emailLogin", r =>
            {
                var flow = CodeFlow(r, "emailCodeLogin");
                return SignIn(r, AccountByEmailHash(flow.Hash) ?? NewAccount("588", flow.Email), 588);
            });

            Map("POST", "/nation/account/emailBind", r =>
            {
                var session = SessionOf(r);
                var user = m_Accounts[session.UserId];
                var flow = CodeFlow(r, "acctBind");
                Check(AccountByEmailHash(flow.Hash) == null, CodeEmailUsed, "This e-mail address is already used");
                Check(!user.Bound.ContainsKey("588"), -2004, "This account already has an e-mail address bound");
                user.Email = flow.Email;
                user.Bound["588"] = flow.Email;
                return LoginInfo(user, session);
            });

            Map("POST", "/nation/account/login", r =>
            {
                var flow = FlowOf(r, "emailStaticLogin");
                string email = FlowEmail(r, flow);
                if (m_WrongPasswords.GetValueOrDefault(email) >= 2)
                {
                    flow.KeptPassword = r["password"];
                    return new { nextAction = "8", captchaParams = NewChallenge(flow) };
                }
                return PasswordSignIn(r, flow, r["password"]);
            });

            Map("POST", "/nation/account/picChecklogin", r =>
            {
                var flow = FlowOf(r, "emailStaticLogin");
                Check(flow.KeptPassword != null, -3006, "No sign-in is waiting for a captcha");
                PassCaptcha(flow, r["outInfo"]);
                string password = flow.KeptPassword;
                flow.KeptPassword = null;
                return PasswordSignIn(r, flow, password);
            });

            Map("GET", "/captcha", r =>
            {
                string challenge = r["captchaParams"];
                if (!m_Challenges.ContainsKey(challenge))
                {
                    return CallbackPage(-1, "unknown captcha", null);
                }
                string ticket = Rand();
                string randstr = Rand(12);
                m_CaptchaTickets[ticket] = new[] { challenge, randstr };
                return CallbackPage(0, "", new { ret = 0, ticket, randstr });
            });
        }

        // The flow named by the request's flowId (the e-mail calls send their own in place of the common one).
        private Flow FlowOf(Req r, string type)
        {
            var flow = m_Flows.GetValueOrDefault(r["flowId"]);
            Check(flow != null, -3002, "This e-mail request has expired, please start again");
            Check(type == null || flow.Type == type, -3002, "This e-mail request does not fit this step");
            return flow;
        }

        // The flow of that type whose address hash and (single-use) mailed code match the request.
        private Flow CodeFlow(Req r, string type)
        {
            var flow = FlowOf(r, type);
            Check(r["hash"].ToLowerInvariant() == flow.Hash, -3003, "The e-mail address does not match this request");
            Check(flow.Code != null && flow.Code == r["emailCode"], -3001, "Incorrect verification code");
            flow.Code = null;
            return flow;
        }

        // The `email` param: GHAesEncryptUtil.NormalCipherStr's JSON (cipherUserInfo in plain); it must fit the flow's hash.
        private static string FlowEmail(Req r, Flow flow)
        {
            string email = ParseJson(r["email"]) is JsonObject o ? (string)o["cipherUserInfo"] : r["email"];
            Check(Md5(email) == flow.Hash, -3003, "The e-mail address does not match this request");
            return flow.Email = email;
        }

        private static object General(string nextAction, string captchaParams) =>
            new { result = "0", message = "", nextAction, captchaParams };

        private object SendCode(Flow flow)
        {
            string code = System.Security.Cryptography.RandomNumberGenerator.GetInt32(1000000).ToString("D6");
            flow.Code = code;
            m_LastCodes[flow.Email] = code;
            m_Sends[flow.Email].Add(DateTime.UtcNow);
            Console.WriteLine("mail to " + flow.Email + ": " + code);
            return General("", "");
        }

        private string NewChallenge(Flow flow)
        {
            if (flow.Challenge != null)
            {
                m_Challenges.Remove(flow.Challenge);
            }
            flow.Challenge = Rand();
            m_Challenges[flow.Challenge] = flow.Id;
            return flow.Challenge;
        }

        // outInfo is {"tyData":{"ticket","randStr"}}: a ticket /captcha issued for this flow's challenge, used once.
        private void PassCaptcha(Flow flow, string outInfo)
        {
            var data = ParseJson(outInfo)?["tyData"] as JsonObject;
            string ticket = (string)data?["ticket"] ?? "";
            bool known = m_CaptchaTickets.Remove(ticket, out var issued);
            Check(known && flow.Challenge == issued[0] && (string)data["randStr"] == issued[1], -3006, "The captcha check failed");
            m_Challenges.Remove(flow.Challenge);
            flow.Challenge = null;
        }

        private object PasswordSignIn(Req r, Flow flow, string password)
        {
            var account = AccountByEmailHash(flow.Hash);
            if (account == null || account.Password == null || account.Password != password)
            {
                m_WrongPasswords[flow.Email] = m_WrongPasswords.GetValueOrDefault(flow.Email) + 1;
                throw new ApiError(-3004, "Incorrect e-mail address or password");
            }
            m_WrongPasswords.Remove(flow.Email);
            return SignIn(r, account, 588);
        }
    }
}
