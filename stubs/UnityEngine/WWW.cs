// Stand-in for the Unity engine: WWW (a real HTTP request on a background task, yielded by coroutines) and WWWForm. Written from the callers in src.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        // The fields as application/x-www-form-urlencoded bytes.
        public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private volatile bool done;
        private bool reported;
        private string method;
        private string errorText;
        private byte[] body = new byte[0];
        private Dictionary<string, string> received = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        // GET without postData; POST of postData otherwise, with the given headers (Content-Type
        // from them, or form-urlencoded).
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage request;
            try
            {
                request = Build(url, postData, headers);
            }
            catch (Exception e)
            {
                Finish(e.Message);
                return;
            }
            sending = Task.Run(() => Send(request));
        }
        private Task sending;

        public string url { get; private set; }

        public bool isDone { get { return done; } }

        // Null on success; otherwise e.g. "401 Unauthorized" or the failure's message.
        public string error { get { return done ? errorText : null; } }

        public byte[] bytes { get { return done ? body : new byte[0]; } }

        public string text { get { return done ? Encoding.UTF8.GetString(body) : string.Empty; } }

        public Dictionary<string, string> responseHeaders { get { return done ? received : new Dictionary<string, string>(); } }

        /// <summary>
        /// Jumps straight from 0 to 1 here, unlike Unity, which reports the fraction downloaded so
        /// far.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }

        // Read by the coroutine runner on the main thread: the outcome is printed there, once. A request takes no game
        // time: the frame that asks waits for the answer, so that runs repeat.
        public override bool keepWaiting
        {
            get
            {
                if (!done) sending?.Wait();
                if (!done) return true;
                if (!reported)
                {
                    reported = true;
                    StandIn.Engine.Out("WWW " + (method ?? "GET") + " " + url + ": " + (errorText ?? "done") + (errorText == null ? " (" + body.Length + " bytes)" : string.Empty));
                }
                return false;
            }
        }

        private HttpRequestMessage Build(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            method = request.Method.Method;
            string contentType = null;
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                    else if (!string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
            }
            return request;
        }

        private async Task Send(HttpRequestMessage request)
        {
            string failure = null;
            try
            {
                using (request)
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    byte[] content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    h["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> e in response.Headers) h[e.Key.ToUpperInvariant()] = string.Join(", ", e.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> e in response.Content.Headers) h[e.Key.ToUpperInvariant()] = string.Join(", ", e.Value);
                    body = content;
                    received = h;
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (TaskCanceledException)
            {
                failure = "Request timeout";
            }
            catch (Exception e)
            {
                failure = e.InnerException != null && !e.Message.Contains(e.InnerException.Message) ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
            }
            Finish(failure);
        }

        private void Finish(string failure)
        {
            errorText = failure;
            done = true;
        }

        /// <summary>
        /// Does nothing here, unlike Unity, whose Dispose stops the request and frees it.
        /// </summary>
        public void Dispose()
        {
        }

        // Escapes for a URL or a form: space as '+', other reserved bytes as %XX of their UTF-8.
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }
    }
}
