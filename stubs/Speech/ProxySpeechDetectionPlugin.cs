// Stand-in for the Windows build's speech plugin (UnityWebGLSpeechDetection): launches the speech proxy stand-in and reports when the browser page has connected to it.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityWebGLSpeechDetection
{
    public interface ISpeechDetectionPlugin
    {
        void ManagementLaunchProxy();
        bool IsAvailable();
    }

    public class ProxySpeechDetectionPlugin : ISpeechDetectionPlugin
    {
        public static Process process;
        static ProxySpeechDetectionPlugin instance;
        volatile bool available;

        public static ProxySpeechDetectionPlugin GetInstance() => instance ??= new ProxySpeechDetectionPlugin();

        // Starts "dotnet SpeechProxy.dll" (it ends when its stdin closes, i.e. with this process) and puts the
        // stand-in browser folder first on this process's PATH, so that "CHROME.EXE" is found.
        public void ManagementLaunchProxy()
        {
            string dir = AppContext.BaseDirectory;
            Environment.SetEnvironmentVariable("PATH", Path.Combine(dir, "browser") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true };
            start.ArgumentList.Add(Path.Combine(dir, "SpeechProxy.dll"));
            Process p = process = Process.Start(start);
            Task.Run(async () =>
            {
                using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
                while (!p.HasExited)
                {
                    try { available = await http.GetStringAsync("http://localhost:5000/status") == "connected"; }
                    catch (Exception) { available = false; }
                    await Task.Delay(200);
                }
                available = false;
            });
        }

        // The proxy's last answer to /status.
        public bool IsAvailable() => available;
    }
}
