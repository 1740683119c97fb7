// Stands in for Unity UI's ScrollRect: holds content and positions; a drag moves the content by its delta.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content { get; set; }
        public bool horizontal = true, vertical = true;
        public Vector2 velocity;
        public Vector2 normalizedPosition;
        public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition.x = value; }
        public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition.y = value; }

        public void StopMovement() => velocity = Vector2.zero;

        public virtual void OnBeginDrag(PointerEventData eventData) => velocity = Vector2.zero;

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
