// Stand-in for the Unity engine's UI: sliders, texts, buttons, their events and a pointer trigger, driven
// by the loop's typed lines.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Slider : Behaviour
    {
        public float minValue;
        public float maxValue = 1;
        public RectTransform handleRect;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float current;

        /// Clamped to minValue..maxValue; onValueChanged runs when it changes.
        public float value
        {
            get => current;
            set
            {
                value = value < minValue ? minValue : value > maxValue ? maxValue : value;
                if (value == current)
                    return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    /// Runs its listeners when the pointer reaches or leaves its object.
    public class EventTrigger : Behaviour
    {
        public UnityEvent pointerEnter = new UnityEvent();
        public UnityEvent pointerExit = new UnityEvent();
    }
}
