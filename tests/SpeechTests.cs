/*
 * Tests the PC speech setup on the Windows 7 build. Win7 redirects native stdout into a temp file,
 * boots the app, and waits until the log shows speech setup is done before running the test body.
 * Afterwards it restores stdout and kills any proxy or browser still alive. OurChrome finds the
 * browsers this process started by checking their parent pid in /proc.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityWebGLSpeechDetection;
using Xunit;

public class SpeechTests
{
    [Fact]
    public void SpeechStartRunsTheProxyAndTheBrowserOncePerRun()
    {
        string printed = Win7(app =>
        {
            Process proxy = ProxySpeechDetectionPlugin.process;
            // Exactly one browser child must exist, and its command line must contain the local
            // address.
            Process chrome = OurChrome().Single();
            Assert.Contains("http://localhost:5000", File.ReadAllText($"/proc/{chrome.Id}/cmdline"));
            app.Wait(1.1f);
            Assert.True(HomeManager.checkInitSpeechPC);
            HomeManager first = app.Home;
            // A round trip through the sticker scene must keep the same proxy and browser.
            Assert.True(app.Click("BtnSticker") && app.Click("BtnBackSticker"));
            Assert.True(app.Run(() => app.Home != first && !app.Home.Loadding2.activeSelf));
            app.Wait(1.5f);
            Assert.Same(proxy, ProxySpeechDetectionPlugin.process);
            Assert.Equal(chrome.Id, OurChrome().Single().Id);
        });
        Assert.Contains("user32: FindWindow(null, Jalnenix) = 0x2\nuser32: ShowWindow(0x2, 2)\nuser32: ShowWindow(0x2, 3)", printed);
        Assert.Single(Regex.Matches(printed, "FindWindow"));
    }

    [Fact]
    public void QuitEndsTheBrowserAndClosesTheProxy()
    {
        Win7(app =>
        {
            Process chrome = OurChrome().Single(), proxy = ProxySpeechDetectionPlugin.process;
            EngineHost.Quit();
            Assert.True(chrome.WaitForExit(5000) && OurChrome().Length == 0);
            proxy.StandardInput.Close(); // the run's end, as the proxy's window cannot close here
            Assert.True(proxy.WaitForExit(5000));
        });
    }

    // Boots the Windows PC build with the native stdout in a file until speech is set, runs the test, ends the
    // test's own proxy and browser by id if still alive; returns what was printed natively.
    static string Win7(Action<App> test)
    {
        string file = Path.GetTempFileName();
        var output = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
        // Flushes managed output before swapping fd 1 so earlier text does not land in the file.
        // dup keeps the real stdout for restoring.
        Console.Out.Flush();
        int saved = dup(1);
        // Points fd 1 at the file, so native writes go there.
        dup2((int)output.SafeFileHandle.DangerousGetHandle(), 1);
        Player.Setup();
        Player.Win7Build = true;
        Process[] chrome = null;
        try
        {
            using var app = new App();
            // If setup never finishes, the failure message lists the engine logs.
            Assert.True(app.Run(() => app.Logged("set speech DONE"), 20), string.Join("\n", EngineHost.Logs));
            chrome = OurChrome();
            test(app);
        }
        finally
        {
            // Runs even when the test fails: it restores stdout, closes the saved copy, and clears
            // the static process so later tests do not reuse it.
            Console.Out.Flush();
            dup2(saved, 1);
            close(saved);
            output.Dispose();
            Player.Win7Build = false;
            Process proxy = ProxySpeechDetectionPlugin.process;
            ProxySpeechDetectionPlugin.process = null;
            // Uses the browsers captured after boot, or looks them up again if boot failed. The
            // proxy is added to the list, and nulls and processes that already exited are skipped.
            foreach (Process p in (chrome ?? OurChrome()).Append(proxy).Where(p => p != null && !p.HasExited)) { p.Kill(); p.WaitForExit(5000); }
        }
        string printed = File.ReadAllText(file);
        File.Delete(file);
        return printed;
    }

    // The "chrome" processes this test process started.
    static Process[] OurChrome() => Process.GetProcessesByName("chrome").Where(p =>
    {
        // In /proc/pid/stat the fields after the ") " that closes the command name are the state
        // and then the parent pid. A process that exits between the listing and this read throws
        // IOException and is skipped.
        try { return File.ReadAllText($"/proc/{p.Id}/stat").Split(") ")[1].Split(' ')[1] == Environment.ProcessId.ToString(); }
        catch (IOException) { return false; }
    }).ToArray();

    [DllImport("libc")] static extern int dup(int fd);
    [DllImport("libc")] static extern int dup2(int from, int to);
    [DllImport("libc")] static extern int close(int fd);
}
