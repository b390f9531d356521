// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.UI.Extensions, UnityEngine.Video) (not
// the engine; a small player loop so the game runs under .NET). Nothing is drawn: the components hold their state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();
        internal UnityEventBase CloneWith(Func<Delegate, Delegate> remap)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            e.listeners = listeners.Select(remap).ToList();
            return e;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class UIBehaviour : MonoBehaviour { }

    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        /// <summary>
        /// Nothing here invokes onClick from input, unlike Unity, where clicking an interactable
        /// button does; listeners run only on explicit Invoke.
        /// </summary>
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : UIBehaviour
    {
        public float horizontalNormalizedPosition, verticalNormalizedPosition;
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight;
    }

    // Lays its active children out left to right by their widths.
    public class HorizontalLayoutGroup : UIBehaviour
    {
        void Update()
        {
            float x = 0;
            // Children sit edge to edge from x = 0, without the padding, spacing or alignment
            // settings Unity's HorizontalLayoutGroup has.
            foreach (RectTransform t in transform)
                if (t.gameObject.activeSelf) { t.anchoredPosition = new Vector2(x, 0); x += t.sizeDelta.x; }
        }
    }
}

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int CurrentPage { get; private set; }
        public void ChangePage(int page) => CurrentPage = page;
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public string url;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
    }
}
