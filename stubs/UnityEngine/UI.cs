// Stand-in for the Unity engine: not Unity. The UI components, UI events and pointer events the scripts call.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        private Color _color = Color.white;
        private float _fillAmount = 1;

        public enum Type
        {
            Simple,
            Filled
        }

        public Sprite sprite { get; set; }

        public Type type { get; set; }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp(value, 0, 1); }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        protected virtual void Awake()
        {
        }
    }

    public class Text : MonoBehaviour
    {
        private Color _color = Color.white;

        public string text { get; set; }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    public class Button : MonoBehaviour
    {
        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public Image image { get; set; }

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
        }

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class InputField : MonoBehaviour
    {
        public string text { get; set; }

        /// <summary>
        /// Does nothing here; Unity's Select gives the field input focus.
        /// </summary>
        public void Select()
        {
        }
    }
}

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
            foreach (UnityAction call in _listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        /// <summary>
        /// The argument is dropped here; Unity keeps it for the event's currentInputModule and
        /// selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }
}
