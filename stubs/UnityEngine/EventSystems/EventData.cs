// Stand-in for UnityEngine.EventSystems BaseEventData and PointerEventData: plain data given to the pointer handlers.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem)
            : base(eventSystem)
        {
            pointerId = -1;
            clickCount = 0;
            button = InputButton.Left;
        }

        /// <summary>
        /// Unity's PointerEventData has no parameterless constructor; this one passes a null
        /// EventSystem.
        /// </summary>
        public PointerEventData()
            : this(null)
        {
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }

        public override string ToString()
        {
            return "<b>Position</b>: " + position + "\n<b>delta</b>: " + delta + "\n<b>pressPosition</b>: " + pressPosition;
        }
    }
}
