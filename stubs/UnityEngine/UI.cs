// Stand-in for Unity's uGUI (UnityEngine.UI: Graphic, Image, Button, Slider) and UnityEngine.Events (UnityEvent).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>A parameterless callback.</summary>
    public delegate void UnityAction();

    /// <summary>A list of callbacks run by Invoke.</summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => _calls.Add(call);

        public void RemoveListener(UnityAction call) => _calls.Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in _calls.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    // Marks UI components, which give their GameObject a RectTransform.
    internal interface IRect
    {
    }

    /// <summary>A drawn UI element with a color.</summary>
    public class Graphic : Behaviour, IRect
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    /// <summary>A UI image showing a sprite.</summary>
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>A UI button; the host clicks it by invoking onClick.</summary>
    public class Button : Behaviour, IRect
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    /// <summary>A UI slider whose value is kept within minValue and maxValue.</summary>
    public class Slider : Behaviour, IRect
    {
        private float _min, _max = 1f, _value;

        public float minValue
        {
            get => _min;
            set
            {
                _min = value;
                this.value = _value;
            }
        }

        public float maxValue
        {
            get => _max;
            set
            {
                _max = value;
                this.value = _value;
            }
        }

        public float value { get => _value; set => _value = Mathf.Clamp(value, _min, _max); }
    }
}
