// Stand-in for Unity's WWW, WWWForm and UnityWebRequest (not the engine; a small player loop so the game runs under
// .NET). Real HTTP through one HttpClient; hosts are rewritten through EngineHost.HostMap; results land on the loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class Http
    {
        static readonly HttpClient client = new HttpClient();

        // A host ending with a HostMap key goes to that base URL, keeping path and query.
        static Uri Map(string url)
        {
            var u = new Uri(url);
            foreach (var kv in EngineHost.HostMap)
                if (u.Host.EndsWith(kv.Key, StringComparison.OrdinalIgnoreCase)) return new Uri(kv.Value.TrimEnd('/') + u.PathAndQuery);
            return u;
        }

        // Runs on the thread pool; done(code, body, error, connectionError) runs on the loop thread at a later Step.
        internal static void Send(string method, string url, byte[] body, string contentType, Dictionary<string, string> headers,
            Action<long, byte[], string, bool> done)
        {
            Interlocked.Increment(ref EngineHost.inFlight);
            Task.Run(async () =>
            {
                long code = 0;
                byte[] data = Array.Empty<byte>();
                string error = null;
                try
                {
                    var uri = Map(url);
                    if (uri.IsFile) { data = File.ReadAllBytes(uri.LocalPath); code = 200; }
                    else
                    {
                        using var req = new HttpRequestMessage(new HttpMethod(method), uri);
                        if (body != null) (req.Content = new ByteArrayContent(body)).Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                        foreach (var h in headers)
                            if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            else if (req.Content != null) req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                        using var resp = await client.SendAsync(req);
                        code = (long)resp.StatusCode;
                        data = await resp.Content.ReadAsByteArrayAsync();
                        if (!resp.IsSuccessStatusCode) error = $"HTTP/1.1 {code} {resp.ReasonPhrase}";
                    }
                }
                catch (Exception e) { error = "Cannot connect to destination host (" + e.Message + ")"; }
                EngineHost.Post(() =>
                {
                    Interlocked.Decrement(ref EngineHost.inFlight);
                    done(code, data, error, code == 0);
                });
            });
        }
    }

    public sealed class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(bytes);
        public override bool keepWaiting => !isDone;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            Http.Send(form == null ? "GET" : "POST", url, form?.data, "application/x-www-form-urlencoded", new Dictionary<string, string>(),
                (code, data, err, _) => { bytes = data; error = err; isDone = true; });
        }
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm formData) => Post(uri, formData.data, "application/x-www-form-urlencoded");
        // Like Unity, a string body is sent form-urlencoded unless a content type is given.
        public static UnityWebRequest Post(string uri, string postData) => Post(uri, postData, "application/x-www-form-urlencoded");
        public static UnityWebRequest Post(string uri, string postData, string contentType) => Post(uri, Encoding.UTF8.GetBytes(postData ?? ""), contentType);
        static UnityWebRequest Post(string uri, byte[] body, string contentType) => new UnityWebRequest(uri, "POST")
        { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(body) { contentType = contentType } };

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Http.Send(method, url, uploadHandler?.data, uploadHandler?.contentType ?? "application/octet-stream", headers, (code, data, err, connErr) =>
            {
                responseCode = code;
                error = err;
                result = connErr ? Result.ConnectionError : err != null ? Result.ProtocolError : Result.Success;
                if (downloadHandler != null) downloadHandler.data = data;
                isDone = true;
                op.Complete();
            });
            return op;
        }
        public void Dispose() { }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
