// Test glue: each test boots the program as the README's start does (server stand-in on its own
// copy of the sample data, a fresh persistentDataPath, Player.Start) and drives it through the loop.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Lean.Localization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One App is one test's run of the program. Dispose resets the engine and then stops the server.
/// </summary>
public sealed class App : IDisposable
{
    /// <summary>
    /// Found once per test process by walking up from the test output folder.
    /// </summary>
    public static readonly string Repo = FindRepo();
    /// <summary>
    /// Each App gets its own folders with a GUID name under kidsapp-tests in the temp path, so runs
    /// never share server data or saved files.
    /// </summary>
    public readonly string Data = Temp("data-");
    public readonly string Persistent = Temp("pdp-");
    IDisposable server;

    // Boots to the home screen with its unit map; edit changes this test's copy of the server data first.
    public App(string language = "Vietnamese", Action<App> edit = null, bool waitHome = true)
    {
        // Copies every sample server file, keeping its relative path, so edits change only this
        // test's copy.
        foreach (string f in Directory.GetFiles(Path.Combine(Repo, "stubs/Server/data"), "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(Data, Path.GetRelativePath(Path.Combine(Repo, "stubs/Server/data"), f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        // edit runs after the copy and before the server is started.
        edit?.Invoke(this);
        int port = FreePort();
        server = FakeServer.Start(Data, port);
        EngineHost.Reset();
        ResetStatics(typeof(HomeManager).Assembly);
        Firebase.Analytics.FirebaseAnalytics.Logged.Clear();
        EngineHost.PersistentDataPath = Persistent;
        EngineHost.Reset();
        EngineHost.HostMap.Clear();
        // The game's host name is mapped to the local server on the port chosen above.
        EngineHost.HostMap["kidsapp.example"] = "http://127.0.0.1:" + port;
        LeanLocalization.CurrentLanguage = language;
        Player.Setup();
        Player.Start();
        // With waitHome false the constructor returns right after Player.Start. Otherwise a home
        // screen that fails to load fails the test with the engine logs in the message.
        if (waitHome) Assert.True(Run(() => Home != null && !Home.Loadding2.activeSelf), "home screen loaded\n" + string.Join("\n", EngineHost.Logs));
    }

    public HomeManager Home => HomeManager.instance;
    public APIRequest Api => APIRequest.instance;

    public bool Run(Func<bool> done, float seconds = 30f) => EngineHost.RunUntil(done, seconds);
    public void Wait(float seconds) => EngineHost.RunFor(seconds);
    /// <summary>
    /// One loop step always follows the click, whether or not an object was clicked.
    /// </summary>
    public bool Click(string name) { bool ok = Player.Click(name); EngineHost.Step(); return ok; }
    public string Screen => Player.Screen();
    public bool Logged(string line) => EngineHost.Logs.Any(l => l.Contains(line));
    public bool Event(string text) => Firebase.Analytics.FirebaseAnalytics.Logged.Any(l => l.Contains(text));

    public void Json(string relPath, string json) => File.WriteAllText(Path.Combine(Data, relPath), json);
    /// <summary>
    /// A plain text substitution: a from string that is not found leaves the file unchanged without
    /// any error.
    /// </summary>
    public void Replace(string relPath, string from, string to)
    {
        string p = Path.Combine(Data, relPath);
        File.WriteAllText(p, File.ReadAllText(p).Replace(from, to));
    }

    // The first object of that name, active or not, in tree order.
    public static GameObject Find(string name) => EngineHost.AllRoots().Select(r => Find(r.transform, name)).FirstOrDefault(g => g != null);
    /// <summary>
    /// Depth-first, checking each node before its children in sibling order, so the first hit is
    /// the first in tree order.
    /// </summary>
    static GameObject Find(Transform t, string name)
    {
        if (t.name == name) return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
            if (Find(t.GetChild(i), name) is GameObject g) return g;
        return null;
    }

    public void Dispose()
    {
        EngineHost.Reset();
        server.Dispose();
    }

    /// <summary>
    /// Snapshot of the game's writable static fields, taken on the first call and shared by every
    /// later test in the process.
    /// </summary>
    static System.Collections.Generic.List<(FieldInfo, object)> initial;

    // Puts every static of the game back to the value it had before the first test (collections emptied).
    static void ResetStatics(Assembly asm)
    {
        // Open generic types are skipped, and constants and readonly fields are left out. Each
        // field keeps the object it held then. Lists and dictionaries come back as that same
        // instance, emptied, even if they had items at first. Other objects come back as the same
        // instance with whatever state they now hold.
        initial ??= asm.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();
        foreach (var (f, v) in initial)
        {
            (v as System.Collections.IList)?.Clear();
            (v as System.Collections.IDictionary)?.Clear();
            f.SetValue(null, v);
        }
    }

    static string Temp(string prefix)
    {
        string d = Path.Combine(Path.GetTempPath(), "kidsapp-tests", prefix + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    static int FreePort()
    {
        // Port 0 lets the system pick a free loopback port, and the listener is stopped so the
        // server can bind that port.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static string FindRepo()
    {
        string d = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(d, "KidsApp.slnx"))) d = Path.GetDirectoryName(d);
        return d;
    }
}
