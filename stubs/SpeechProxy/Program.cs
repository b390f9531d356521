// Stand-in for the Windows build's speech proxy: serves the speech page at http://localhost:5000/ and says whether
// the browser page has connected; it ends when its standard input closes (the game that started it has ended).
// A plain TCP listener: HttpListener.Start fails at random when a client connects while it starts.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

const string Page = "<!DOCTYPE html><html><head><title>Speech</title></head><body><p>Speech detection</p>" +
                    "<script>fetch('/connect');</script></body></html>";
var listener = new TcpListener(IPAddress.Loopback, 5000);
listener.Start();
bool connected = false;
new Thread(() =>
{
    while (true)
    {
        TcpClient client = listener.AcceptTcpClient();
        ThreadPool.QueueUserWorkItem(_ =>
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                string path = request.Length > 1 ? request[1] : "";
                Console.WriteLine("SpeechProxy: " + request[0] + " " + path);
                if (path == "/connect") connected = true;
                string body = path switch
                {
                    "/" => Page,
                    "/connect" => "ok",
                    "/status" => connected ? "connected" : "waiting",
                    _ => null
                };
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
                stream.Write(Encoding.ASCII.GetBytes((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") +
                    "\r\nContent-Type: " + (path == "/" ? "text/html; charset=utf-8" : "text/plain") +
                    "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n"));
                stream.Write(bytes);
            }
        });
    }
}) { IsBackground = true }.Start();
Stream stdin = Console.OpenStandardInput();
while (stdin.Read(new byte[256]) > 0) { }
