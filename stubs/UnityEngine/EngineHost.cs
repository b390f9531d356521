// Stand-in for Unity's player loop (not the engine; a small player loop so the game runs under .NET): the host
// hooks that step frames, hold the settings (paths, host map, platform) and collect what the game asked the host.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class EngineHost
{
    public static string PersistentDataPath { get; set; } = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.GetFullPath("persistent");
    public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
    // Host suffix -> base URL, from HOST_MAP="kidsapp.example=http://127.0.0.1:8090;...".
    public static Dictionary<string, string> HostMap { get; } = (Environment.GetEnvironmentVariable("HOST_MAP") ?? "")
        .Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
    public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
    public static int DisplayHeight { get; set; } = 1080;
    public static int DisplayWidth { get; set; } = 1920;
    public static readonly List<string> Logs = new List<string>();
    public static readonly List<string> OpenedUrls = new List<string>();
    public static bool QuitRequested { get; set; }
    public static event Action OnFrame;

    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<(MonoBehaviour b, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
    internal static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
    internal static int building, inFlight;
    static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
    static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    static readonly LoopContext context = new LoopContext();

    public static void Post(Action a) => posted.Enqueue(a);
    public static GameObject[] AllRoots() => objects.Where(g => g.transform._parent == null).ToArray();
    public static void PressKey(KeyCode k) { lock (Input.queued) Input.queued.Add(k); }

    public static void Step()
    {
        SynchronizationContext.SetSynchronizationContext(context);
        Time.frameCount++;
        // Every frame lasts exactly 1/60 s of game time however long it really took, unlike Unity,
        // which measures each frame.
        Time.unscaledDeltaTime = 1f / 60f;
        Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
        Time.timeD += Time.deltaTime;
        Time.unscaledTimeD += Time.unscaledDeltaTime;
        lock (Input.queued) { Input.down.Clear(); Input.down.UnionWith(Input.queued); Input.queued.Clear(); }

        for (int n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--) Try(a);
        foreach (var b in behaviours.ToArray()) if (b.live && !b.started) { b.started = true; Send(b, "Start"); }
        foreach (var b in behaviours.ToArray()) if (b.live && b.started) Send(b, "Update");
        foreach (var c in coroutines.ToArray())
            if (!c.done && c.owner.destroyed) c.done = true;
            else if (!c.done && Ready(c)) Advance(c);
        coroutines.RemoveAll(c => c.done);
        Try(() => OnFrame?.Invoke());
        foreach (var i in invokes.Where(i => Time.timeD >= i.at).ToArray())
            if (invokes.Remove(i) && !i.b.destroyed) Send(i.b, i.method);
        foreach (var d in destroys.Where(d => Time.timeD >= d.at).ToArray()) { destroys.Remove(d); DestroyNow(d.obj); }
        SceneManager.ProcessPending();
    }

    // Steps until done, or maxSeconds of game time and at least 2 wall seconds (maxSeconds while HTTP is in flight).
    public static bool RunUntil(Func<bool> done, float maxSeconds = 30f)
    {
        var wall = Stopwatch.StartNew();
        for (int frames = 0; !done(); frames++)
        {
            double w = wall.Elapsed.TotalSeconds;
            if (QuitRequested || (frames / 60f >= maxSeconds && w >= Math.Min(maxSeconds, 2f) && (inFlight == 0 || w >= maxSeconds))) return done();
            Step();
            if (inFlight > 0 || frames / 60f >= maxSeconds) Thread.Sleep(1);
        }
        return true;
    }

    public static void RunFor(float seconds)
    {
        for (int i = (int)Math.Round(seconds * 60); i > 0 && !QuitRequested; i--)
        {
            Step();
            if (inFlight > 0) Thread.Sleep(1);
        }
    }

    public static void SendApplicationPause(bool paused) { foreach (var b in behaviours.ToArray()) if (b.live) Send(b, "OnApplicationPause", paused); }

    public static void Quit()
    {
        if (QuitRequested) return;
        QuitRequested = true;
        foreach (var b in behaviours.ToArray()) if (!b.destroyed) Send(b, "OnApplicationQuit");
    }

    // Drops every object and scene without messages; builders and OnFrame handlers stay.
    public static void Reset()
    {
        foreach (var g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
        objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); deferred.Clear(); posted.Clear();
        building = 0;
        SceneManager.ResetScenes();
        Time.Reset();
        Screen.Reset();
        lock (Input.queued) { Input.queued.Clear(); Input.down.Clear(); }
        lock (Logs) Logs.Clear();
        lock (OpenedUrls) OpenedUrls.Clear();
        PlayerPrefs.Reload();
        QuitRequested = false;
    }

    internal static void ActiveChanged(GameObject go, bool was) { if (was != go.activeInHierarchy) SetTreeActive(go, !was); }
    internal static void Activate(GameObject go) { if (go.activeInHierarchy) SetTreeActive(go, true); }

    static void SetTreeActive(GameObject go, bool active)
    {
        foreach (var b in go.components.OfType<MonoBehaviour>().ToArray()) if (active) Wake(b); else Sleep(b, true);
        foreach (var t in go.transform.children.ToArray()) if (t.gameObject._active) SetTreeActive(t.gameObject, active);
    }

    // Awake once, then OnEnable; inside a scene builder both wait until the builder has returned.
    internal static void Wake(MonoBehaviour b)
    {
        if (b.destroyed) return;
        if (building > 0) { deferred.Add(b); return; }
        if (!b.awoken) { b.awoken = true; behaviours.Add(b); Send(b, "Awake"); }
        if (b.enabled && !b.live && !b.destroyed && b.gameObject.activeInHierarchy) { b.live = true; Send(b, "OnEnable"); }
    }

    internal static void WakeDeferred()
    {
        var list = deferred.ToArray();
        deferred.Clear();
        foreach (var b in list) if (!b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
    }

    internal static void Sleep(MonoBehaviour b, bool stopCoroutines)
    {
        if (stopCoroutines) StopCoroutines(b);
        if (!b.live) return;
        b.live = false;
        Send(b, "OnDisable");
    }

    internal static void StopCoroutines(MonoBehaviour b) { foreach (var c in coroutines) if (ReferenceEquals(c.owner, b)) c.done = true; }

    internal static void ScheduleDestroy(Object obj, float t) { if (!Object.IsNull(obj)) destroys.Add((obj, t > 0 ? Time.timeD + t : double.MinValue)); }

    internal static void DestroyNow(Object obj)
    {
        // Destroying a Transform is silently ignored here, whereas Unity logs an error.
        if (Object.IsNull(obj) || obj is Transform) return;
        if (obj is GameObject go)
        {
            if (go.activeInHierarchy) SetTreeActive(go, false);
            DestroyTree(go);
            go.transform._parent?.children.Remove(go.transform);
        }
        else if (obj is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
        else obj.destroyed = true;
    }

    static void DestroyTree(GameObject go)
    {
        foreach (var t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
        foreach (var c in go.components.ToArray()) DestroyComponent(c);
        go.destroyed = true;
        objects.Remove(go);
    }

    static void DestroyComponent(Component c)
    {
        if (c is MonoBehaviour b)
        {
            Sleep(b, true);
            if (b.awoken) Send(b, "OnDestroy");
            behaviours.Remove(b);
        }
        c.destroyed = true;
    }

    // A Unity message or Invoke target: any access level, declared on the class or a base below MonoBehaviour.
    internal static void Send(MonoBehaviour b, string name, params object[] args)
    {
        MethodInfo m;
        lock (methods)
            if (!methods.TryGetValue((b.GetType(), name), out m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, args.Select(a => a.GetType()).ToArray(), null);
                methods[(b.GetType(), name)] = m;
            }
        if (m == null) return;
        try
        {
            if (m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator e && b.gameObject.activeInHierarchy)
                b.StartCoroutine(e);
        }
        catch (Exception ex) { Debug.LogException(ex); }
    }

    static void Try(Action a) { try { a(); } catch (Exception ex) { Debug.LogException(ex); } }

    // A yielded value is ready at the earliest on the next frame.
    static bool Ready(Coroutine c)
    {
        if (Time.frameCount <= c.waitFrame) return false;
        switch (c.wait)
        {
            case WaitForSeconds _: return Time.timeD + 1e-6 >= c.resumeAt;
            case CustomYieldInstruction y: return !y.keepWaiting;
            case AsyncOperation op: return op.isDone;
            case Coroutine other: return other.done;
            default: return true;
        }
    }

    internal static void Advance(Coroutine c)
    {
        while (!c.done)
        {
            var top = c.stack.Peek();
            bool moved;
            try { moved = top.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
            if (c.done) return;
            if (!moved) { c.stack.Pop(); c.done = c.stack.Count == 0; continue; }
            if (top.Current is IEnumerator e) { c.stack.Push(e); continue; }
            c.wait = top.Current;
            c.waitFrame = Time.frameCount;
            if (c.wait is WaitForSeconds w) c.resumeAt = Time.timeD + w.seconds;
            return;
        }
    }

    sealed class LoopContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => EngineHost.Post(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
    }
}
