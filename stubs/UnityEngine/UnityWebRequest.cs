// Stand-in for Unity's UnityWebRequest (not the engine; a small player loop so the game runs under .NET): real HTTP
// through the engine's shared client (see Networking.cs); the result lands on the loop thread.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking;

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
    /// <summary>
    /// The form body is always sent form-urlencoded here. Unity's WWWForm switches to multipart
    /// when it holds binary data.
    /// </summary>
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
    /// <summary>
    /// Dispose does nothing in this stub, whereas Unity's frees the request's native resources.
    /// </summary>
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
