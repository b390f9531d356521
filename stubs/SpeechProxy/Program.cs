// Stand-in for the Windows build's speech proxy: serves the speech page at http://localhost:5000/ and says whether
// the browser page has connected; it ends when its standard input closes (the game that started it has ended).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

const string Page = "<!DOCTYPE html><html><head><title>Speech</title></head><body><p>Speech detection</p>" +
                    "<script>fetch('/connect');</script></body></html>";
var listener = new HttpListener();
listener.Prefixes.Add("http://localhost:5000/");
listener.Start();
bool connected = false;
new Thread(() =>
{
    while (true)
    {
        HttpListenerContext c = listener.GetContext();
        string path = c.Request.Url.AbsolutePath;
        Console.WriteLine("SpeechProxy: " + c.Request.HttpMethod + " " + path);
        if (path == "/connect") connected = true;
        string body = path switch
        {
            "/" => Page,
            "/connect" => "ok",
            "/status" => connected ? "connected" : "waiting",
            _ => null
        };
        c.Response.StatusCode = body == null ? 404 : 200;
        c.Response.ContentType = path == "/" ? "text/html; charset=utf-8" : "text/plain";
        byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
        c.Response.OutputStream.Write(bytes);
        c.Response.Close();
    }
}) { IsBackground = true }.Start();
Stream stdin = Console.OpenStandardInput();
while (stdin.Read(new byte[256]) > 0) { }
