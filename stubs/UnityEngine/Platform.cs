// Stand-in for Unity's platform services: Application, Screen, Display, SystemInfo, Time, Input, Debug, PlayerPrefs,
// Resources, Caching, enums and inspector attributes (not the engine; a small player loop so the game runs under .NET).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine;

public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }
public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
public enum KeyCode
{
    None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
}

public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
public sealed class HideInInspector : Attribute { }
public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    internal readonly Type[] types;
    public RequireComponent(Type t0, Type t1 = null, Type t2 = null) { types = new[] { t0, t1, t2 }; }
}

public static class Application
{
    public static string persistentDataPath => Directory.CreateDirectory(EngineHost.PersistentDataPath).FullName;
    public static RuntimePlatform platform => EngineHost.Platform;
    public static int targetFrameRate { get; set; } = -1;
    public static bool isPlaying => true;
    public static void Quit() => EngineHost.Quit();
    /// <summary>
    /// Only prints and records the address for the host; unlike Unity, no browser is opened.
    /// </summary>
    public static void OpenURL(string url)
    {
        Console.WriteLine("OpenURL: " + url);
        lock (EngineHost.OpenedUrls) EngineHost.OpenedUrls.Add(url);
    }
}

public static class Screen
{
    public static int width { get; private set; }
    public static int height { get; private set; }
    public static bool fullScreen { get; set; }
    public static ScreenOrientation orientation { get; set; }
    public static int sleepTimeout { get; set; }
    /// <summary>
    /// The new size shows at once, unlike Unity, which applies the switch when the current frame
    /// ends.
    /// </summary>
    public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    internal static void Reset() { SetResolution(1920, 1080, true); orientation = ScreenOrientation.LandscapeLeft; sleepTimeout = SleepTimeout.SystemSetting; }
    static Screen() => Reset();
}

public sealed class Display
{
    public static Display main { get; } = new Display();
    public int systemWidth => EngineHost.DisplayWidth;
    public int systemHeight => EngineHost.DisplayHeight;
}

public static class SystemInfo
{
    // Stable per machine and user: a hash of their names.
    public static string deviceUniqueIdentifier { get; } = Convert.ToHexString(
        SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
}

public static class Time
{
    internal static double timeD, unscaledTimeD;
    public static float time => (float)timeD;
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static float timeScale { get; set; } = 1f;
    public static int frameCount { get; internal set; }
    internal static void Reset() { timeD = unscaledTimeD = deltaTime = unscaledDeltaTime = frameCount = 0; timeScale = 1f; }
}

public static class Input
{
    internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), queued = new HashSet<KeyCode>();
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
}

public static class Debug
{
    static void Write(string line)
    {
        Console.WriteLine(line);
        lock (EngineHost.Logs) EngineHost.Logs.Add(line);
    }
    public static void Log(object message) => Write(message?.ToString() ?? "Null");
    public static void LogWarning(object message) => Write("[Warning] " + message);
    public static void LogError(object message) => Write("[Error] " + message);
    public static void LogException(Exception e) => Write("[Exception] " + e);
}

// Saved as <PersistentDataPath>/PlayerPrefs.json on every change.
public static class PlayerPrefs
{
    sealed class Store
    {
        public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
        public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
    }
    static Store store;
    static string loadedFrom;
    static string FilePath => Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json");
    static Store S { get { if (store == null || loadedFrom != FilePath) Reload(); return store; } }

    internal static void Reload()
    {
        loadedFrom = FilePath;
        store = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom)) : new Store();
    }
    static void Set<T>(Func<Store, Dictionary<string, T>> d, string key, T value) { DeleteKey(key); d(S)[key] = value; Save(); }

    public static int GetInt(string key, int defaultValue = 0) => S.Ints.TryGetValue(key, out var v) ? v : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0f) => S.Floats.TryGetValue(key, out var v) ? v : defaultValue;
    public static string GetString(string key, string defaultValue = "") => S.Strings.TryGetValue(key, out var v) ? v : defaultValue;
    public static void SetInt(string key, int value) => Set(s => s.Ints, key, value);
    public static void SetFloat(string key, float value) => Set(s => s.Floats, key, value);
    public static void SetString(string key, string value) => Set(s => s.Strings, key, value);
    public static bool HasKey(string key) => S.Ints.ContainsKey(key) || S.Floats.ContainsKey(key) || S.Strings.ContainsKey(key);
    public static void DeleteKey(string key) { S.Ints.Remove(key); S.Floats.Remove(key); S.Strings.Remove(key); }
    public static void DeleteAll() { store = new Store(); Save(); }
    public static void Save()
    {
        Directory.CreateDirectory(EngineHost.PersistentDataPath);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
    }
}

// Files under EngineHost.ResourcesPath: images give a Sprite or Texture2D, .json/.txt a TextAsset.
public static class Resources
{
    public static T Load<T>(string path) where T : Object
    {
        var dir = Path.Combine(EngineHost.ResourcesPath, Path.GetDirectoryName(path) ?? "");
        var name = Path.GetFileName(path);
        if (!Directory.Exists(dir)) return null;
        foreach (var f in Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name))
        {
            var bytes = File.ReadAllBytes(f);
            Object o = null;
            switch (Path.GetExtension(f).ToLowerInvariant())
            {
                case ".png": case ".jpg":
                    var tex = new Texture2D(2, 2) { name = name };
                    tex.LoadImage(bytes);
                    o = typeof(T) == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                    break;
                // Only these text extensions are read; a .bytes, .xml or .csv file falls through
                // and yields null, unlike Unity, which loads those as a TextAsset too.
                case ".json": case ".txt":
                    o = new TextAsset(Encoding.UTF8.GetString(bytes));
                    break;
            }
            if (o is T t) { o.name = name; return t; }
        }
        return null;
    }
    /// <summary>
    /// Frees nothing and is already complete when returned, unlike Unity, which unloads unused
    /// assets over later frames.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation().Complete();
}

public static class Caching
{
    /// <summary>
    /// Clears nothing and always reports success, unlike Unity, which deletes its cached asset
    /// bundles.
    /// </summary>
    public static bool ClearCache() => true;
}
