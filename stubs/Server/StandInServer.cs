// Stands in for the SDK's backend, log server, web-login site, sign-in providers, captcha, pay page and
// the phone app's QR scan: the host that starts them, its settings, shared state and the test calls.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Primitives;

namespace Security.Server
{
    // settings.json beside the build output.
    public sealed class Settings
    {
        public Dictionary<string, AppSettings> apps = new();
        // Per provider (google, facebook, apple, twitter, line): the account signed in on this machine; none: missing or empty id.
        public Dictionary<string, ProviderAccount> providerAccounts = new();
        public int qrExpirySeconds = 120;
        public string des3Key = "";
    }

    public sealed class AppSettings
    {
        // The FenreNixAppConfigurationDetail fields; a brand_logo starting with "/" is served as a URL of this server.
        public JsonObject config = new();
        public List<AreaSetting> areas = new();
        public List<ProductSetting> products = new();
    }

    public sealed class ProviderAccount
    {
        public string id;
    }

    public sealed class AreaSetting
    {
        public string area_code, name, group_id, group_name;
    }

    public sealed class ProductSetting
    {
        public string item_name, product_code;
        public double money;
    }

    public sealed partial class StandInServer : IDisposable
    {
        private const int CodeEmailUsed = -4100605;
        private const int CodeTokenTimeOut = -4101010;
        private static readonly JsonSerializerOptions JsonOpts = new() { IncludeFields = true, PropertyNameCaseInsensitive = true };

        private readonly object m_Gate = new object();
        private WebApplication m_App;
        private int m_NextUserId = 10000001;
        private readonly Dictionary<string, Account> m_Accounts = new();
        private readonly Dictionary<string, Session> m_Sessions = new();
        private readonly List<JsonObject> m_Events = new();

        public string BaseUrl { get; private set; }
        public Settings Settings { get; private set; }

        public static StandInServer Start(string url = "http://127.0.0.1:5080")
        {
            var server = new StandInServer();
            string path = Path.Combine(AppContext.BaseDirectory, "settings.json");
            server.Settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(path), JsonOpts);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            server.m_App = builder.Build();
            server.MapEmailRoutes();
            server.MapAccountRoutes();
            server.MapOtherRoutes();
            server.m_App.Start();
            var addresses = server.m_App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;
            server.BaseUrl = addresses.First().TrimEnd('/');
            return server;
        }

        // The last code mailed to that address, or null.
        public string LastCode(string email) => Locked(() => m_LastCodes.GetValueOrDefault(email ?? ""));

        // The key of the last QR code that /web/qrcode/get issued.
        public string LastQrCode => Locked(() => m_LastQrCode);

        // The events received by /report/ge/app, oldest first.
        public IReadOnlyList<JsonObject> Events => Locked(() => m_Events.ToList());

        // The only way an order becomes paid (status 1) or shipped (status 4).
        public bool MarkPaid(string orderId, int status = 1) => Locked(() => m_Orders.TryGetValue(orderId ?? "", out var order) && (order.Status = status) > 0);

        // The area and group recorded by /fh/basic/loginarea for that user, or null.
        public (string area, string group)? LoginArea(string userid) =>
            Locked<(string, string)?>(() => m_Accounts.GetValueOrDefault(userid ?? "") is { Area: not null } a ? (a.Area, a.Group) : null);

        public void Dispose()
        {
            var app = m_App;
            m_App = null;
            app?.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app)?.Dispose();
        }

        // Until Ctrl+C or SIGTERM (the host's console lifetime asks the app to stop).
        internal void WaitForStop() => m_App.Lifetime.ApplicationStopping.WaitHandle.WaitOne();

        private T Locked<T>(Func<T> read)
        {
            lock (m_Gate)
            {
                return read();
            }
        }

        // ---- plumbing shared by the route files ----

        private sealed class ApiError(int code, string msg) : Exception(msg)
        {
            public readonly int Code = code;
        }

        private sealed class Req
        {
            public HttpContext Http;
            public string Body = "";
            public List<KeyValuePair<string, StringValues>> Pairs;

            public string this[string key] => Pairs.Where(p => p.Key == key).SelectMany(p => p.Value).FirstOrDefault() ?? "";

            public string Base => Http.Request.Scheme + "://" + Http.Request.Host;

            public static async Task<Req> Read(HttpContext http)
            {
                var req = new Req { Http = http, Pairs = http.Request.Query.ToList() };
                if (http.Request.HasFormContentType)
                {
                    req.Pairs.AddRange(await http.Request.ReadFormAsync());
                }
                else if (HttpMethods.IsPost(http.Request.Method))
                {
                    req.Body = await new StreamReader(http.Request.Body).ReadToEndAsync();
                }
                return req;
            }
        }

        private sealed class Account
        {
            public string UserId, Email, Password, Area, Group;
            public int LastLoginType;
            public readonly HashSet<string> AutoKeys = new();
            // Company id → the identity bound for it (e-mail address or provider account id).
            public readonly Dictionary<string, string> Bound = new();
        }

        private sealed class Session
        {
            public string Token, UserId, Ticket, AutoKey;
            public int LoginType;
        }

        // Maps a route; the handler runs under the state lock and returns envelope data, or an IResult sent as is.
        private void Map(string methods, string path, Func<Req, object> handler)
        {
            m_App.MapMethods(path, methods.Split(','), (RequestDelegate)(async http =>
            {
                var req = await Req.Read(http);
                object result;
                try
                {
                    lock (m_Gate)
                    {
                        result = handler(req);
                    }
                }
                catch (ApiError e)
                {
                    result = Json(new { code = e.Code, msg = e.Message, data = (object)null });
                }
                await (result as IResult ?? Json(new { code = 0, msg = "ok", data = result })).ExecuteAsync(http);
            }));
        }

        private static IResult Json(object body) => Results.Text(JsonSerializer.Serialize(body, JsonOpts), "application/json", Encoding.UTF8);

        private static IResult Html(string title, string body) => Results.Text(
            "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body>" + body + "</body></html>",
            "text/html", Encoding.UTF8);

        // A page whose script makes the one call window.AuthCallback(result) that the embedded browser runs.
        private static IResult CallbackPage(int code, string msg, object data) =>
            Html("Result", "<script>window.AuthCallback(" + JsonSerializer.Serialize(new { code, msg, data }, JsonOpts) + ")</script>");

        private static void Check(bool ok, int code, string msg)
        {
            if (!ok)
            {
                throw new ApiError(code, msg);
            }
        }

        private static string Rand(int length = 32) => RandomNumberGenerator.GetHexString(length, true);

        private static string Md5(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text ?? "")));

        private static JsonNode ParseJson(string text)
        {
            try
            {
                return JsonNode.Parse(text ?? "");
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private AppSettings AppOf(Req r)
        {
            var app = Settings.apps.GetValueOrDefault(r["appId"]);
            Check(app != null, -1001, "Unknown app id: " + r["appId"]);
            return app;
        }

        // A new account with one way bound: company id 588 and its address, or a provider's and its account id.
        private Account NewAccount(string company, string identity)
        {
            var account = new Account { UserId = (m_NextUserId++).ToString(), Email = company == "588" ? identity : null };
            account.Bound[company] = identity;
            return m_Accounts[account.UserId] = account;
        }

        private Account AccountByEmailHash(string hash) =>
            m_Accounts.Values.FirstOrDefault(a => a.Email != null && Md5(a.Email) == hash);

        private Session SessionOf(Req r)
        {
            var session = m_Sessions.GetValueOrDefault(r.Http.Request.Headers["token"].ToString());
            Check(session != null, -2001, "Not signed in");
            return session;
        }

        // A new session for the account: the `token` header and GHLoginSuccessInfo data.
        private object SignIn(Req r, Account account, int loginType, string autoKey = null)
        {
            var session = new Session { Token = Rand(), UserId = account.UserId, Ticket = Rand(), AutoKey = autoKey ?? Rand(), LoginType = loginType };
            m_Sessions[session.Token] = session;
            account.AutoKeys.Add(session.AutoKey);
            account.LastLoginType = loginType;
            r.Http.Response.Headers["token"] = session.Token;
            return LoginInfo(account, session);
        }

        private static object LoginInfo(Account account, Session session) => new
        {
            userid = account.UserId, loginType = session.LoginType, ticket = session.Ticket, autokey = session.AutoKey,
            activation = 1, result = 0, message = "", guestId = "", isBind = account.Bound.Count > 1, nextAction = "", captchaParams = "",
        };
    }
}
