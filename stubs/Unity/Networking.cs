// Stand-in for Unity's UnityEngine.Networking: UnityWebRequest with upload and download handlers,
// doing real HTTP through one shared HttpClient. The request is made synchronously when sent, so
// the coroutine that yields the returned operation resumes with it done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data
        {
            get { return m_Data; }
        }

        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data
        {
            get { return m_Data; }
        }

        public string text
        {
            get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); }
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseCookies = false })
        {
            Timeout = Timeout.InfiniteTimeSpan,
        };

        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> m_ResponseHeaders;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError
        {
            get { return responseCode >= 400; }
        }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }

        /// <summary>A form post: the fields as an application/x-www-form-urlencoded body.</summary>
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var body = new StringBuilder();
            foreach (KeyValuePair<string, string> field in formFields)
            {
                if (body.Length > 0)
                {
                    body.Append('&');
                }
                body.Append(EscapeURL(field.Key)).Append('=').Append(EscapeURL(field.Value ?? ""));
            }
            var request = new UnityWebRequest(uri, kHttpVerbPOST)
            {
                uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body.ToString())) { contentType = "application/x-www-form-urlencoded" },
                downloadHandler = new DownloadHandlerBuffer(),
            };
            return request;
        }

        /// <summary>Form-style escaping: like Uri.EscapeDataString, with spaces as '+'.</summary>
        public static string EscapeURL(string s)
        {
            return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
        }

        public void SetRequestHeader(string name, string value)
        {
            m_RequestHeaders[name] = value;
        }

        /// <summary>A response header by name (case-insensitive); null if absent.</summary>
        public string GetResponseHeader(string name)
        {
            return m_ResponseHeaders != null && m_ResponseHeaders.TryGetValue(name, out string v) ? v : null;
        }

        /// <summary>Makes the request now; the returned operation is already done.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // This stub has no check for a request that was already sent, so a second call
            // performs the HTTP request again; Unity throws InvalidOperationException when
            // SendWebRequest is called twice on one request.
            HttpRequestMessage message;
            try
            {
                message = new HttpRequestMessage(new HttpMethod(method), url);
            }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is InvalidOperationException)
            {
                error = "Malformed URL: " + url;
                isNetworkError = true;
                return new UnityWebRequestAsyncOperation { isDone = true };
            }
            if (uploadHandler?.data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                if (uploadHandler.contentType != null)
                {
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
            }
            foreach (KeyValuePair<string, string> h in m_RequestHeaders)
            {
                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            // The calling thread blocks here until the whole response body has arrived, with no
            // timeout (zero seconds and an infinite client timeout); Unity sends the request in
            // the background and returns at once, and isDone becomes true on a later frame.
            Response response = Send(message, 0);
            responseCode = response.Status;
            m_ResponseHeaders = response.Headers;
            error = response.Error;
            isNetworkError = response.Status == 0;
            if (downloadHandler != null)
            {
                downloadHandler.m_Data = response.Body;
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose()
        {
            uploadHandler?.Dispose();
            downloadHandler?.Dispose();
        }

        internal sealed class Response
        {
            internal int Status;
            internal string Error;
            internal byte[] Body;
            internal Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            internal List<string> SetCookies = new List<string>();
            internal Uri FinalUri;
        }

        /// <summary>Sends synchronously; Status 0 with Error on a connection failure or timeout.</summary>
        internal static Response Send(HttpRequestMessage message, int timeoutSeconds)
        {
            var result = new Response();
            using var cts = timeoutSeconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)) : new CancellationTokenSource();
            try
            {
                using HttpResponseMessage response = s_Client.Send(message, HttpCompletionOption.ResponseContentRead, cts.Token);
                result.Status = (int)response.StatusCode;
                result.FinalUri = response.RequestMessage?.RequestUri ?? message.RequestUri;
                using (var ms = new MemoryStream())
                {
                    response.Content.ReadAsStream(cts.Token).CopyTo(ms);
                    result.Body = ms.ToArray();
                }
                if (response.Headers.TryGetValues("Set-Cookie", out IEnumerable<string> cookies))
                {
                    result.SetCookies.AddRange(cookies);
                }
                foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                {
                    result.Headers[h.Key] = string.Join(", ", h.Value);
                }
                foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                {
                    result.Headers[h.Key] = string.Join(", ", h.Value);
                }
                if (result.Status >= 400)
                {
                    result.Error = "HTTP/1.1 " + result.Status + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                result.Error = "Request timeout";
            }
            catch (HttpRequestException e)
            {
                result.Error = e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : e.Message;
            }
            catch (Exception e) when (e is InvalidOperationException || e is UriFormatException || e is IOException)
            {
                result.Error = e.Message;
            }
            return result;
        }
    }
}
