// Stand-in for Unity's Transform and RectTransform (not the engine; a small player loop so the game runs under
// .NET). World position = parent position + parent scale * local position (rotation does not move children).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    internal Transform _parent;
    internal readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;
    public Quaternion localRotation { get; set; } = Quaternion.identity;

    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
    public Quaternion rotation
    {
        get => _parent == null ? localRotation : _parent.rotation * localRotation;
        set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }
    public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
    public Vector3 position
    {
        get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
        set => localPosition = _parent == null ? value : Div(value - _parent.position, _parent.lossyScale);
    }
    static float D(float a, float b) => b == 0 ? a : a / b;
    static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z));

    public Transform parent { get => _parent; set => SetParent(value, true); }
    public Transform root => _parent == null ? this : _parent.root;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);
    public void SetSiblingIndex(int index)
    {
        if (_parent == null) return;
        _parent.children.Remove(this);
        _parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
    }
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    public Transform Find(string path)
    {
        var t = this;
        foreach (var part in path.Split('/'))
            if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
        return t;
    }

    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (ReferenceEquals(p, _parent)) return;
        bool was = gameObject.activeInHierarchy;
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        Attach(p);
        if (worldPositionStays)
        {
            localScale = p == null ? ws : Div(ws, p.lossyScale);
            position = wp;
            rotation = wr;
        }
        EngineHost.ActiveChanged(gameObject, was);
    }

    // Re-links the hierarchy only (no messages); a new root keeps the scene of its old root.
    internal void Attach(Transform p)
    {
        var scene = root.gameObject.sceneData;
        _parent?.children.Remove(this);
        _parent = p;
        if (p == null) gameObject.sceneData = scene;
        else p.children.Add(this);
    }
}

public sealed class RectTransform : Transform
{
    public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    /// <summary>
    /// anchoredPosition here is just localPosition's x and y. Unity measures it from the anchor
    /// reference point to the pivot, so the two agree only when those coincide.
    /// </summary>
    public Vector2 anchoredPosition
    {
        get => new Vector2(localPosition.x, localPosition.y);
        set => localPosition = new Vector3(value.x, value.y, localPosition.z);
    }
}
