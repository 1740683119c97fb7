// Stands in for Unity's pointer event data (BaseEventData, PointerEventData, RaycastResult).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position, delta, pressPosition;
        public RaycastResult pointerPressRaycast, pointerCurrentRaycast;
        public Camera pressEventCamera;
        public bool dragging;
    }
}
