// The Unity player: loads the first scene, runs the frame loop in real time and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Player.Setup();
        Player.Start();
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        // A background thread feeds stdin lines into the queue so the frame loop never blocks. A
        // null marks end of input, and IsBackground lets the process exit while the thread still
        // waits on ReadLine.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
            lines.Enqueue(null);
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        long frame = 0, resumeFrame = 0;
        while (!EngineHost.QuitRequested)
        {
            // At most one command is taken per frame, and none while a wait runs: "wait 1.5" at
            // frame 100 sets resumeFrame to 190, so later commands stay queued until frame 190.
            if (frame >= resumeFrame && lines.TryDequeue(out string line))
            {
                if (line == null) break;
                line = line.Trim();
                // A blank line skips the step, so it costs no frame.
                if (line.Length == 0) continue;
                Console.WriteLine("> " + line);
                if (line == "quit") break;
                if (line == "screen") Console.Write(Player.Screen());
                else if (line.StartsWith("click ")) { if (!Player.Click(line.Substring(6).Trim())) Console.WriteLine("No active button: " + line.Substring(6).Trim()); }
                else if (line.StartsWith("wait ") && double.TryParse(line.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out double s))
                    resumeFrame = frame + (long)(s * 60);
                else if (!Player.Key(line)) Console.WriteLine("Unknown command: " + line);
            }
            EngineHost.Step();
            frame++;
            // Frame n is due at n/60 seconds. If frame 120 (due at 2.0 s) finishes at 1.95 s, the
            // loop sleeps 0.05 s; if it is late, the loop runs on without sleeping.
            double ahead = frame / 60.0 - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
        EngineHost.Quit();
        return 0;
    }
}
