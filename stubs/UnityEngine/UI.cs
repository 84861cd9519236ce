/*
 * Stand-in for the engine (not Unity itself): UI Image, Slider, Button and CanvasScaler, and
 * UnityEvent. A host taps a button by invoking its onClick and moves a slider by setting value.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        float sliderValue;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => sliderValue;
            set
            {
                // Clamped to 0..1 in this stub, where Unity clamps to the slider's minValue and
                // maxValue, which merely default to 0 and 1.
                value = Mathf.Clamp01(value);
                if (sliderValue == value)
                    return;
                sliderValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
                call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToArray())
                call(arg0);
        }
    }
}
