// Stands in for Unity's WWW, WWWForm and UnityWebRequest: real HTTP through one HttpClient; UNITY_HOST_MAP sends named hosts to local servers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    internal class HttpResult
    {
        public long code;
        public string error;
        public byte[] data = new byte[0];
        public bool networkError, httpError;
    }

    internal static class Http
    {
        /// <summary>
        /// Every request here fails as a network error after 30 seconds; Unity's UnityWebRequest
        /// has no timeout unless its timeout property is set.
        /// </summary>
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        // "host=addr:port,..." from UNITY_HOST_MAP: a mapped host is asked over http at addr:port, same path and query.
        internal static string Map(string url)
        {
            string map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
            if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out Uri u)) return url;
            foreach (string pair in map.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] kv = pair.Split('=', 2);
                if (kv.Length == 2 && string.Equals(kv[0].Trim(), u.Host, StringComparison.OrdinalIgnoreCase))
                    return "http://" + kv[1].Trim() + u.PathAndQuery;
            }
            return url;
        }

        internal static Task<HttpResult> Send(string method, string url, byte[] body, Dictionary<string, string> headers)
        {
            Task<HttpResult> t = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? ReadFile(url) : Request(method, Map(url), body, headers);
            Engine.Track(t);
            return t;
        }

        static async Task<HttpResult> ReadFile(string url)
        {
            var r = new HttpResult();
            try { r.data = await File.ReadAllBytesAsync("/" + Uri.UnescapeDataString(url.Substring(5)).TrimStart('/')); r.code = 200; }
            catch (Exception e) { r.error = e.Message; r.networkError = true; }
            return r;
        }

        static async Task<HttpResult> Request(string method, string url, byte[] body, Dictionary<string, string> headers)
        {
            var r = new HttpResult();
            try
            {
                using var req = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null) req.Content = new ByteArrayContent(body);
                if (headers != null)
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using HttpResponseMessage resp = await Client.SendAsync(req).ConfigureAwait(false);
                r.code = (long)resp.StatusCode;
                r.data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!resp.IsSuccessStatusCode)
                {
                    r.httpError = true;
                    r.error = r.code + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                r.networkError = true;
                r.error = e.InnerException?.Message ?? e.Message;
            }
            return r;
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                    sb.Append(sb.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        public Dictionary<string, string> headers =>
            new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<HttpResult> task;
        public string url { get; }

        public WWW(string url) : this(url, null, null, "GET") { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, "POST") { }

        WWW(string url, byte[] body, Dictionary<string, string> headers, string method)
        {
            this.url = url;
            task = Http.Send(method, url, body, headers);
        }

        HttpResult Result => task.IsCompleted ? task.Result : null;
        public override bool keepWaiting => !task.IsCompleted;
        public bool isDone => task.IsCompleted;
        public string error => Result?.error;
        public byte[] bytes => Result?.data ?? new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                t.LoadImage(bytes);
                return t;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip(threeD, stream, AudioType.UNKNOWN);
        /// <summary>
        /// The clip here carries only a name taken from the URL's file name, and the downloaded
        /// bytes, threeD, stream and audioType are ignored; Unity decodes the downloaded audio into
        /// the clip.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => new AudioClip { name = Path.GetFileNameWithoutExtension(Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.AbsolutePath : url) };

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        public byte[] data => bytes;
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public class UnityWebRequestAsyncOperation : CustomYieldInstruction
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool keepWaiting => !webRequest.isDone;
        public bool isDone => webRequest.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        byte[] body;
        Task<HttpResult> task;
        HttpResult result;

        public string url, method;
        /// <summary>
        /// Every request here starts with a DownloadHandler, including one built with this
        /// constructor; Unity's (url, method) constructor attaches no download handler, while Get
        /// does.
        /// </summary>
        public DownloadHandler downloadHandler = new DownloadHandler();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET");

        public static UnityWebRequest Post(string url, WWWForm form)
        {
            var r = new UnityWebRequest(url, "POST") { body = form.data };
            foreach (var h in form.headers) r.headers[h.Key] = h.Value;
            return r;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call here returns a new operation for the same task and sends nothing;
            // Unity throws an InvalidOperationException when a request is sent twice.
            task ??= Http.Send(method, url, body, headers);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        HttpResult Result
        {
            get
            {
                if (result == null && task != null && task.IsCompleted)
                {
                    result = task.Result;
                    if (downloadHandler != null) downloadHandler.bytes = result.data;
                }
                return result;
            }
        }

        public bool isDone => Result != null;
        public bool isNetworkError => Result?.networkError ?? false;
        public bool isHttpError => Result?.httpError ?? false;
        public string error => Result?.error;
        public long responseCode => Result?.code ?? 0;

        /// <summary>
        /// Dispose does nothing here, so a sent request runs on and its results stay readable;
        /// Unity's Dispose releases the request's resources and it must not be used afterwards.
        /// </summary>
        public void Dispose() { }
    }
}
