// Stand-in for the engine API (headless): UI graphics, text, images, buttons, rect sizes and UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }

        // A copy for a clone, each listener passed through remap.
        internal UnityEvent Copy(Func<UnityAction, UnityAction> remap)
        {
            var copy = (UnityEvent)MemberwiseClone();
            copy._listeners = _listeners.ConvertAll(l => remap(l));
            return copy;
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Here this is a separate component beside the Transform, unlike Unity, where RectTransform
    /// derives from Transform and takes its place.
    /// </summary>
    public class RectTransform : Component
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform => GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>();
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
