// Stand-in for the embedded-browser plug-in (ZenFulcrum.EmbeddedBrowser): Browser, JSONNode,
// JSFunction, CookieManager. Pages are fetched over HTTP (with the browser's own cookies); the frame
// after a load, onLoad is raised and every call "name({...})" in the page's <script> elements whose
// name is a registered function is run with the parsed argument. No rendering, no JavaScript engine.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace ZenFulcrum.EmbeddedBrowser
{
    public delegate void JSFunction(JSONNode args);

    /// <summary>A JSON value passed between page and host.</summary>
    public class JSONNode
    {
        private readonly JToken m_Token;

        public JSONNode(JToken token)
        {
            m_Token = token;
        }

        public JSONNode this[int index]
        {
            get { return m_Token is JArray a && index >= 0 && index < a.Count ? new JSONNode(a[index]) : new JSONNode(null); }
        }

        /// <summary>The JSON text of the value.</summary>
        public string AsJSON
        {
            get { return m_Token == null ? "undefined" : m_Token.ToString(Formatting.None); }
        }
    }

    /// <summary>The SDK passes null: new windows are not opened here.</summary>
    public interface INewWindowHandler
    {
    }

    public class CookieManager
    {
        /// <summary>Forgets every cookie the browsers hold.</summary>
        public void ClearAll()
        {
            Browser.ClearCookies();
        }
    }

    public class Browser : MonoBehaviour
    {
        public enum NewWindowAction
        {
            Redirect = 2,
            NewWindow = 4,
        }

        private sealed class Page
        {
            internal string Url;
            internal string Html = "";
            internal int Status;
            internal bool FromHtml;

            internal bool Ok
            {
                get { return Status > 0 && Status < 400; }
            }
        }

        private static CookieContainer s_Cookies = new CookieContainer();
        private readonly Dictionary<string, JSFunction> m_Functions = new Dictionary<string, JSFunction>();
        private readonly List<Page> m_History = new List<Page>();
        private readonly CookieManager m_CookieManager = new CookieManager();
        private Page m_Pending;
        private int m_PendingFrame;
        private string m_Url = "";

        public event Action<JSONNode> onLoad;

        public string Url
        {
            get { return m_Url; }
            set { LoadURL(value, false); }
        }

        /// <summary>Host side: the body of the page last loaded.</summary>
        public string PageText { get; private set; } = "";

        public bool CanGoBack
        {
            get { return m_History.Count > 1; }
        }

        public CookieManager CookieManager
        {
            get { return m_CookieManager; }
        }

        internal static void ClearCookies()
        {
            s_Cookies = new CookieContainer();
        }

        /// <summary>Fetches the page now and queues its load (onLoad and scripts) for the next frame.</summary>
        public void LoadURL(string url, bool force)
        {
            // The caller waits here for the whole request, and the force argument is never read;
            // the plug-in's Chromium navigates without holding up the calling frame.
            Page page = Fetch(url);
            m_History.Add(page);
            Show(page);
        }

        public void LoadHTML(string html, string url = null)
        {
            var page = new Page { Url = url ?? "about:blank", Html = html ?? "", Status = 200, FromHtml = true };
            m_History.Add(page);
            Show(page);
        }

        public void GoBack()
        {
            if (!CanGoBack)
            {
                return;
            }
            m_History.RemoveAt(m_History.Count - 1);
            Page previous = m_History[m_History.Count - 1];
            if (!previous.FromHtml)
            {
                previous = Fetch(previous.Url);
                m_History[m_History.Count - 1] = previous;
            }
            Show(previous);
        }

        /// <summary>Makes fn callable by the page as name(...); replaces an earlier function of that name.</summary>
        public void RegisterFunction(string name, JSFunction fn)
        {
            m_Functions[name] = fn;
        }

        /// <summary>Pages open no new windows here, so the choice is not kept.</summary>
        public void SetNewWindowHandler(NewWindowAction action, INewWindowHandler newWindowHandler)
        {
        }

        private void Show(Page page)
        {
            m_Url = page.Url;
            PageText = page.Html;
            m_Pending = page;
            m_PendingFrame = Time.frameCount;
        }

        private static Page Fetch(string url)
        {
            var page = new Page { Url = url };
            HttpRequestMessage message;
            try
            {
                message = new HttpRequestMessage(HttpMethod.Get, url);
                // A data: or file: URL, which the plug-in's Chromium would open, ends here as an
                // empty page with status 0, so onLoad reports status 0 and no script is run.
                if (message.RequestUri.Scheme != Uri.UriSchemeHttp && message.RequestUri.Scheme != Uri.UriSchemeHttps)
                {
                    return page;
                }
            }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is InvalidOperationException)
            {
                return page;
            }
            string cookies = s_Cookies.GetCookieHeader(message.RequestUri);
            if (cookies.Length > 0)
            {
                message.Headers.TryAddWithoutValidation("Cookie", cookies);
            }
            UnityWebRequest.Response response = UnityWebRequest.Send(message, 30);
            foreach (string cookie in response.SetCookies)
            {
                try
                {
                    s_Cookies.SetCookies(response.FinalUri ?? message.RequestUri, cookie);
                }
                catch (CookieException)
                {
                }
            }
            page.Status = response.Status;
            page.Url = (response.FinalUri ?? message.RequestUri).ToString();
            page.Html = response.Body == null ? "" : Encoding.UTF8.GetString(response.Body);
            return page;
        }

        private void Update()
        {
            if (m_Pending == null || Time.frameCount <= m_PendingFrame)
            {
                return;
            }
            Page page = m_Pending;
            m_Pending = null;
            onLoad?.Invoke(new JSONNode(new JObject { ["url"] = page.Url, ["status"] = page.Status }));
            if (page.Ok)
            {
                RunScripts(page.Html);
            }
        }

        /// <summary>Runs, in page order, each call of a registered function found in the page's scripts.</summary>
        private void RunScripts(string html)
        {
            var calls = new List<(int Position, string Name, string Argument)>();
            foreach (Match script in Regex.Matches(html, @"<script\b[^>]*>(.*?)</script\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                string code = script.Groups[1].Value;
                foreach (string name in m_Functions.Keys)
                {
                    var aliases = new List<string> { name };
                    if (name.StartsWith("window."))
                    {
                        aliases.Add(name.Substring(7));
                    }
                    foreach (string alias in aliases)
                    {
                        // Calls are found by matching text, not by running JavaScript, so a call
                        // inside a JS comment, a string, an untaken branch or another function's
                        // body still runs, and a call the page builds at run time does not; in the
                        // plug-in only calls the page's JavaScript actually makes reach the
                        // function.
                        foreach (Match m in Regex.Matches(code, @"(?<![\w$.])" + Regex.Escape(alias) + @"\s*\("))
                        {
                            if (code.Substring(0, m.Index).TrimEnd().EndsWith("function"))
                            {
                                continue;
                            }
                            int open = m.Index + m.Length - 1;
                            int close = MatchingParen(code, open);
                            if (close > open)
                            {
                                calls.Add((script.Groups[1].Index + m.Index, name, code.Substring(open + 1, close - open - 1).Trim()));
                            }
                        }
                    }
                }
            }
            calls.Sort((a, b) => a.Position.CompareTo(b.Position));
            foreach ((int _, string name, string argument) in calls)
            {
                var args = new JArray();
                try
                {
                    if (argument.Length > 0)
                    {
                        // The whole text between the parentheses is parsed as one JSON value, so
                        // args holds at most one element, and a call with several arguments, such
                        // as f(1, 2), is skipped with a warning; the plug-in passes each argument
                        // as its own element of args.
                        args.Add(JToken.Parse(argument));
                    }
                }
                catch (JsonReaderException)
                {
                    Debug.LogWarning("Browser: cannot read the argument of " + name + "(" + argument + ")");
                    continue;
                }
                if (!this || !m_Functions.TryGetValue(name, out JSFunction fn))
                {
                    continue;
                }
                try
                {
                    fn(new JSONNode(args));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>The index of the ')' closing the '(' at open, skipping string literals; -1 if none.</summary>
        private static int MatchingParen(string code, int open)
        {
            int depth = 0;
            for (int i = open; i < code.Length; i++)
            {
                char c = code[i];
                if (c == '"' || c == '\'' || c == '`')
                {
                    for (i++; i < code.Length && code[i] != c; i++)
                    {
                        if (code[i] == '\\')
                        {
                            i++;
                        }
                    }
                }
                else if (c == '(' || c == '{' || c == '[')
                {
                    depth++;
                }
                else if (c == ')' || c == '}' || c == ']')
                {
                    depth--;
                    if (depth == 0)
                    {
                        return c == ')' ? i : -1;
                    }
                }
            }
            return -1;
        }
    }
}
