// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour (not the engine; a small player loop so
// the game runs under .NET). EngineHost sends the messages (Awake, Start, Update, ...) found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool _active = true;
    internal SceneData sceneData;
    public Transform transform { get; }
    internal RectTransform rectTransform => (RectTransform)transform;
    public string tag { get; set; } = "Untagged";

    public GameObject() : this("New Game Object") { }
    public GameObject(string name)
    {
        this.name = name;
        // Every object here gets a RectTransform as its transform, unlike Unity, where only UI
        // objects carry one and the rest get a plain Transform.
        transform = (Transform)AddInternal(typeof(RectTransform));
        sceneData = SceneManager.Target;
        EngineHost.objects.Add(this);
    }

    public GameObject gameObject => this;
    public bool activeSelf => _active;
    public bool activeInHierarchy => _active && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);
    public Scene scene => new Scene(transform.root.gameObject.sceneData);

    public void SetActive(bool value)
    {
        if (_active == value) return;
        bool was = activeInHierarchy;
        _active = value;
        EngineHost.ActiveChanged(this, was);
    }

    public T GetComponent<T>() { foreach (var c in components) if (!c.destroyed && c is T t) return t; return default; }
    public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
    // Depth first over the active objects, like Unity.
    public T GetComponentInChildren<T>()
    {
        if (!activeInHierarchy) return default;
        var c = GetComponent<T>();
        foreach (var t in transform.children) if (c == null) c = t.gameObject.GetComponentInChildren<T>();
        return c;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var t in r.types) if (t != null && GetComponent(t) == null) AddComponent(t);
        var c = AddInternal(type);
        if (c is MonoBehaviour b && activeInHierarchy) EngineHost.Wake(b);
        return c;
    }
    internal Component AddInternal(Type type)
    {
        var c = (Component)Activator.CreateInstance(type, true);
        c._go = this;
        components.Add(c);
        return c;
    }

    /// <summary>
    /// The whole name is compared as one string, unlike Unity, which treats a name containing '/'
    /// as a path through the hierarchy.
    /// </summary>
    public static GameObject Find(string name) => EngineHost.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    /// <summary>
    /// A tag that no object uses gives null in this stub, and so does a tag that was never defined,
    /// which Unity rejects with an exception.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => EngineHost.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
}

public class Component : Object
{
    [NonSerialized] internal GameObject _go;
    public GameObject gameObject => _go;
    public Transform transform => _go.transform;
    public override string name { get => _go.name; set => _go.name = value; }
    public T GetComponent<T>() => _go.GetComponent<T>();
    public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>();
}

public class Behaviour : Component
{
    bool _enabled = true;
    public bool enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value) return;
            _enabled = value;
            if (this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy)
                if (value) EngineHost.Wake(b); else EngineHost.Sleep(b, false);
        }
    }
}

public class MonoBehaviour : Behaviour
{
    [NonSerialized] internal bool awoken, live, started;

    // Runs to the first yield now; Unity refuses on an inactive object.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = this };
        c.stack.Push(routine);
        EngineHost.coroutines.Add(c);
        EngineHost.Advance(c);
        return c;
    }
    public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
    public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
    public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.timeD + time));
}
