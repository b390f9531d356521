// Stand-in for Unity's SceneManager (not the engine; a small player loop so the game runs under .NET). The host
// registers a builder per scene name; loads and unloads happen at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }
public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

internal sealed class SceneData
{
    public string name;
    public bool loaded = true;
}

public struct Scene
{
    internal readonly SceneData data;
    internal Scene(SceneData d) { data = d; }
    public string name => data?.name;
    public bool isLoaded => data != null && data.loaded;
    public GameObject[] GetRootGameObjects()
    {
        var d = data;
        return EngineHost.objects.Where(g => g.transform._parent == null && g.sceneData == d).ToArray();
    }
}

public static class SceneManager
{
    static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
    static readonly List<SceneData> loaded = new List<SceneData>();
    static readonly List<(string name, LoadSceneMode mode, bool unload, AsyncOperation op)> pending =
        new List<(string, LoadSceneMode, bool, AsyncOperation)>();
    static SceneData active, building;
    internal static readonly SceneData dontDestroy = new SceneData { name = "DontDestroyOnLoad" };

    /// Host hook: build() creates the scene's objects when the scene named name loads.
    public static void RegisterScene(string name, Action build) => builders[name] = build;

    // Where a new root GameObject goes: the scene being built, else the active one.
    internal static SceneData Target
    {
        get
        {
            if (building != null) return building;
            if (active == null) loaded.Add(active = new SceneData { name = "Default" });
            return active;
        }
    }

    public static Scene GetActiveScene() => new Scene(active);
    public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name));

    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneName, mode, false);
    public static AsyncOperation UnloadSceneAsync(string sceneName) => Queue(sceneName, LoadSceneMode.Additive, true);
    /// <summary>
    /// The options are ignored, so UnloadAllEmbeddedSceneObjects acts the same as None here, unlike
    /// Unity.
    /// </summary>
    public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) => Queue(sceneName, LoadSceneMode.Additive, true);
    static AsyncOperation Queue(string name, LoadSceneMode mode, bool unload)
    {
        var op = new AsyncOperation();
        pending.Add((name, mode, unload, op));
        return op;
    }

    internal static void ProcessPending()
    {
        while (pending.Count > 0)
        {
            var p = pending[0];
            pending.RemoveAt(0);
            if (p.unload) { var s = loaded.FirstOrDefault(x => x.name == p.name); if (s != null) Unload(s); }
            else Load(p.name, p.mode);
            p.op.Complete();
        }
    }

    static void Load(string name, LoadSceneMode mode)
    {
        if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) Unload(s);
        var scene = new SceneData { name = name };
        loaded.Add(scene);
        if (mode == LoadSceneMode.Single || active == null) active = scene;
        building = scene;
        EngineHost.building++;
        // A name with no registered builder still loads as an empty scene, unlike Unity, which
        // refuses a scene that is not in the build and logs an error.
        try { if (builders.TryGetValue(name, out var build)) build(); }
        catch (Exception e) { Debug.LogException(e); }
        finally { building = null; EngineHost.building--; }
        EngineHost.WakeDeferred();
    }

    static void Unload(SceneData s)
    {
        foreach (var g in new Scene(s).GetRootGameObjects()) EngineHost.DestroyNow(g);
        s.loaded = false;
        loaded.Remove(s);
        if (active == s) active = loaded.FirstOrDefault();
    }

    internal static void ResetScenes()
    {
        loaded.Clear();
        pending.Clear();
        active = building = null;
    }
}
