// Stand-in for Unity's UnityEngine.Object (not the engine; a small player loop so the game runs under .NET):
// null after Destroy like Unity, Instantiate as a deep clone of the hierarchy, Destroy at end of frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    [NonSerialized] internal bool destroyed;
    string _name = "";
    public virtual string name { get => _name; set => _name = value; }

    internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object o) => ReferenceEquals(this, o) || (o is null && destroyed);
    public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
    public override string ToString() => $"{name} ({GetType().FullName})";

    public static void Destroy(Object obj, float t = 0f) => EngineHost.ScheduleDestroy(obj, t);
    public static void DontDestroyOnLoad(Object target)
    {
        var go = target as GameObject ?? (target as Component)?.gameObject;
        // For a child object this stub moves its whole root hierarchy to the kept scene, unlike
        // Unity, which only accepts root objects and warns otherwise.
        go.transform.root.gameObject.sceneData = SceneManager.dontDestroy;
    }

    public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
        Clone(original, null, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
        Clone(original, parent, position, rotation);

    static T Clone<T>(T original, Transform parent, Vector3? pos, Quaternion? rot) where T : Object
    {
        var src = original as GameObject ?? ((Component)(Object)original).gameObject;
        var map = new Dictionary<Object, Object>();
        var pairs = new List<(Component, Component)>();
        var go = CloneTree(src, map, pairs);
        go.name = src.name + "(Clone)";
        foreach (var (s, c) in pairs)
            for (var t = s.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute))) f.SetValue(c, Remap(f.GetValue(s), map));
        if (parent != null) go.transform.SetParent(parent, false);
        if (pos.HasValue) { go.transform.position = pos.Value; go.transform.rotation = rot.Value; }
        EngineHost.Activate(go);
        return original is GameObject ? (T)(Object)go : (T)map[original];
    }

    static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
    {
        var go = new GameObject(src.name) { tag = src.tag };
        go._active = src._active;
        RectTransform st = src.rectTransform, ct = go.rectTransform;
        ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale; ct.sizeDelta = st.sizeDelta;
        map[src] = go; map[st] = ct;
        foreach (var c in src.components)
            if (c != st && !c.destroyed) { var n = go.AddInternal(c.GetType()); map[c] = n; pairs.Add((c, n)); }
        foreach (var child in src.transform.children)
            if (!child.destroyed) CloneTree(child.gameObject, map, pairs).transform.Attach(ct);
        return go;
    }

    // Fields pointing inside the original point into the clone; arrays, lists and events are copied.
    static object Remap(object v, Dictionary<Object, Object> map)
    {
        switch (v)
        {
            case Object o: return map.TryGetValue(o, out var c) ? c : o;
            case UnityEventBase e: return e.CloneWith(d => (Delegate)Remap(d, map));
            case Delegate d:
                return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object t && map.TryGetValue(t, out var n)
                    ? Delegate.CreateDelegate(x.GetType(), n, x.Method) : x).ToArray());
            case Array a:
                var arr = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                return arr;
            case IList l when l.GetType().IsGenericType && l.GetType().GetGenericTypeDefinition() == typeof(List<>):
                var nl = (IList)Activator.CreateInstance(l.GetType());
                foreach (var x in l) nl.Add(Remap(x, map));
                return nl;
            default: return v;
        }
    }
}
