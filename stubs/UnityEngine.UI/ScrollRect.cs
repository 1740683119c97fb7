// Stands in for Unity UI's ScrollRect: holds content and its axes; a drag moves the content by its delta.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content { get; set; }
        public bool horizontal = true, vertical = true;

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
