// The host's glue (the Unity player's part): scenes, the native user32 stand-in, settings, typed clicks and keys, the printed screen.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Set only by Setup, and true only when WIN7_BUILD is exactly "1".
    /// </summary>
    public static bool Win7Build;
    static bool setUp;

    public static void Setup()
    {
        // The setUp flag turns repeated calls into no-ops, so scenes are registered and the
        // resolver installed only once.
        if (setUp) return;
        setUp = true;
        Win7Build = Environment.GetEnvironmentVariable("WIN7_BUILD") == "1";
        SceneManager.RegisterScene("ShowLoadingMain", LoadingScene.Build);
        SceneManager.RegisterScene("Home", HomeScene.Build);
        // For the assembly holding HomeManager, imports of user32.dll load libuser32.so from the
        // application's base directory. Returning IntPtr.Zero for any other name leaves that name
        // to the default lookup.
        NativeLibrary.SetDllImportResolver(typeof(HomeManager).Assembly, (name, assembly, path) =>
            name == "user32.dll" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libuser32.so")) : IntPtr.Zero);
    }

    public static void Start() { SceneManager.LoadScene("ShowLoadingMain"); }

    // Active objects, indented by depth: buttons as [Name], texts quoted after their object's name.
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject root in EngineHost.AllRoots()) Print(root.transform, 0, sb);
        return sb.ToString();
    }

    static void Print(Transform t, int depth, StringBuilder sb)
    {
        // An inactive object is skipped together with its whole subtree, even if its children are
        // active themselves.
        if (!t.gameObject.activeSelf) return;
        // Indentation is two spaces per depth: a button two levels down prints as four spaces,
        // then its name in brackets.
        sb.Append(' ', depth * 2).Append(t.GetComponent<Button>() != null ? "[" + t.name + "]" : t.name);
        Text text = t.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"").Append(text.text).Append('"');
        sb.Append('\n');
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1, sb);
    }

    public static bool Click(string name)
    {
        // Roots are searched in order, each one depth first. The first active, enabled and
        // interactable Button with exactly this name wins, and its onClick is invoked directly.
        foreach (GameObject root in EngineHost.AllRoots())
        {
            Button button = Find(root.transform, name);
            if (button == null) continue;
            button.onClick.Invoke();
            return true;
        }
        return false;
    }

    static Button Find(Transform t, string name)
    {
        if (!t.gameObject.activeSelf) return null;
        Button button = t.GetComponent<Button>();
        if (t.name == name && button != null && button.enabled && button.interactable) return button;
        for (int i = 0; i < t.childCount; i++)
        {
            button = Find(t.GetChild(i), name);
            if (button != null) return button;
        }
        return null;
    }

    public static bool Key(string name)
    {
        // Enum.TryParse is case-sensitive here, so "Space" is accepted and "space" is reported as
        // unknown.
        if (!Enum.TryParse(name, out KeyCode key)) return false;
        EngineHost.PressKey(key);
        return true;
    }
}
