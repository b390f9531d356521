// Stand-in for the app's server (API and static files); not a rebuild of it: it answers what its data folder holds.
// GET: the URL's host is ignored; the path maps into the data folder:
//   1. data/<path> if that file exists (static files, theme images; the query is ignored),
//   2. else data/<path>/<value of the first query parameter>.json (GET /api/v1/units?levelId=24 -> api/v1/units/24.json),
//   3. else data/<path>.json (GET /api/v1/levels?gender=1 -> api/v1/levels.json), else 404.
// POST: the body is printed and appended to <temp>/kidsapp-server-posts.log; answered like a GET without
//   its query (e.g. POST /api/v1/lesson/report -> api/v1/lesson/report.json), else {"status":"ok"}.
// Each request is printed as one line. Binds http://127.0.0.1:PORT/ only.
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

public static class FakeServer
{
    public static readonly string PostLog = Path.Combine(Path.GetTempPath(), "kidsapp-server-posts.log");

    public static IDisposable Start(string dataDir, int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                // A request still in flight when the listener is stopped has nobody to answer: it is dropped.
                ThreadPool.QueueUserWorkItem(_ => { try { Answer(ctx, dataDir); } catch (Exception e) { Console.WriteLine("answer dropped: " + e.Message); } });
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Answer(HttpListenerContext ctx, string dataDir)
    {
        var req = ctx.Request;
        string path = Path.Combine(dataDir, Uri.UnescapeDataString(req.Url.AbsolutePath).TrimStart('/'));
        string first = req.QueryString.Count > 0 && req.HttpMethod == "GET" ? req.QueryString[0] : null;
        string file = File.Exists(path) ? path
            : first != null && File.Exists(Path.Combine(path, first + ".json")) ? Path.Combine(path, first + ".json")
            : File.Exists(path + ".json") ? path + ".json" : null;
        byte[] answer = file != null ? File.ReadAllBytes(file) : null;
        string body = "";
        if (req.HttpMethod == "POST")
        {
            body = " " + new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            lock (PostLog) File.AppendAllText(PostLog, req.Url.PathAndQuery + body + Environment.NewLine);
            answer ??= Encoding.UTF8.GetBytes("{\"status\":\"ok\"}");
        }
        ctx.Response.StatusCode = answer != null ? 200 : 404;
        Console.WriteLine(req.HttpMethod + " " + req.Url.PathAndQuery + " -> " + ctx.Response.StatusCode
            + (file != null ? " " + Path.GetRelativePath(dataDir, file) : "") + body);
        ctx.Response.ContentType = file == null || file.EndsWith(".json") ? "application/json" : "application/octet-stream";
        answer ??= Encoding.UTF8.GetBytes("{\"error\":\"not found\"}");
        ctx.Response.OutputStream.Write(answer, 0, answer.Length);
        ctx.Response.Close();
    }

    static string SourceDir([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

    public static void Main(string[] args)
    {
        string data = Directory.Exists(Path.Combine(AppContext.BaseDirectory, "data"))
            ? Path.Combine(AppContext.BaseDirectory, "data") : Path.Combine(SourceDir(), "data");
        int port = 8090;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
        }
        Start(Path.GetFullPath(data), port);
        Console.WriteLine("Server stand-in on http://127.0.0.1:" + port + "/ serving " + Path.GetFullPath(data));
        Thread.Sleep(Timeout.Infinite);
    }
}
