// Stand-in for the Unity engine: UnityEvent and the UnityEngine.UI controls the scripts use. Nothing
// is drawn; a control holds its state in public fields.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }

        public void Invoke()
        {
            foreach (var listener in _listeners.ToList())
            {
                try
                {
                    listener();
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }

        /// <summary>The copy Instantiate gives: listeners aimed at copied objects are aimed at the copies.</summary>
        internal UnityEvent CopyFor(Dictionary<Object, Object> map)
        {
            var copy = new UnityEvent();
            foreach (var listener in _listeners)
            {
                Object target;
                copy._listeners.Add(listener.Target is Object && map.TryGetValue((Object)listener.Target, out target)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, listener.Method)
                    : listener);
            }
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// A plain field here, with no clamping and no event; Unity's Slider.value setter clamps to
        /// minValue..maxValue and raises onValueChanged.
        /// </summary>
        public float value;
        public float maxValue = 1;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public Image image;
        public bool interactable = true;
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        /// <summary>
        /// Takes no argument here, unlike Unity's ScrollRect.onValueChanged, which passes the
        /// Vector2 scroll position.
        /// </summary>
        public UnityEvent onValueChanged = new UnityEvent();
    }
}
