// Stand-in for Unity's WWW and WWWForm, and the HTTP sender UnityWebRequest shares (not the engine; a small player
// loop so the game runs under .NET). Real HTTP through one HttpClient; hosts go through EngineHost.HostMap.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine;

internal static class Http
{
    static readonly HttpClient client = new HttpClient();

    // A host ending with a HostMap key goes to that base URL, keeping path and query.
    static Uri Map(string url, KeyValuePair<string, string>[] hostMap)
    {
        var u = new Uri(url);
        foreach (var kv in hostMap)
            if (u.Host.EndsWith(kv.Key, StringComparison.OrdinalIgnoreCase)) return new Uri(kv.Value.TrimEnd('/') + u.PathAndQuery);
        return u;
    }

    // Takes the host map as it is when the request is made, then runs on the thread pool; done(code, body, error, connectionError) runs on the loop thread at a later Step.
    internal static void Send(string method, string url, byte[] body, string contentType, Dictionary<string, string> headers,
        Action<long, byte[], string, bool> done)
    {
        Interlocked.Increment(ref EngineHost.inFlight);
        var hostMap = EngineHost.HostMap.ToArray();
        Task.Run(async () =>
        {
            long code = 0;
            byte[] data = Array.Empty<byte>();
            string error = null;
            try
            {
                using var req = new HttpRequestMessage(new HttpMethod(method), Map(url, hostMap));
                if (body != null) (req.Content = new ByteArrayContent(body)).Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                foreach (var h in headers)
                    if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    else if (req.Content != null) req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                using var resp = await client.SendAsync(req);
                code = (long)resp.StatusCode;
                data = await resp.Content.ReadAsByteArrayAsync();
                if (!resp.IsSuccessStatusCode) error = $"HTTP/1.1 {code} {resp.ReasonPhrase}";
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
