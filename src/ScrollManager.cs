using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Forwards tray drags to the Draggable on the piece held by PointerManager. This is how a drag
/// that began on the tray moves the piece.
/// </summary>
public class ScrollManager : MonoBehaviour, IDragHandler , IBeginDragHandler, IEndDragHandler {

    /// <summary>
    /// Raises the begin drag event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnBeginDrag (PointerEventData eventData)
	{

    }

    /// <summary>
    /// Raises the drag event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnDrag (PointerEventData eventData)
	{
		if(Singleton<PointerManager>.Instance.pickObjRectTrans != null)
		{
	        Draggable drag = Singleton<PointerManager>.Instance.pickObjRectTrans.GetComponent<Draggable>();
	        if (drag != null)
			{
	            drag.OnDrag(eventData);
	        }
	    }
	}

	/// <summary>
	/// Raises the end drag event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
    public void OnEndDrag (PointerEventData eventData)
	{
		if(Singleton<PointerManager>.Instance.pickObjRectTrans != null)
		{
			//Draggable different position check
			Draggable drag = Singleton<PointerManager>.Instance.pickObjRectTrans.GetComponent<Draggable>();
			if (drag != null) {
				// A placeholder parent other than this tray means the piece was dropped outside
				// the tray.
				if(drag.placeHolderParent != transform)	//In PicceHolder
				{
					// When the piece is dragged from the scroll container into the plate holder
					GamePlay.Instance.CheckForSlider();	// Gives high possibility to match a piece

				}

				// Solve position after pushout from scroll
				drag.OnEndDrag (eventData);
			}
		}
		
		// The pickup is always cleared at the end of a tray drag, even when no Draggable handled
		// it.
		if (Singleton<PointerManager>.Instance.pickObjRectTrans != null) {
			Singleton<PointerManager>.Instance.pickObjRectTrans = null;
		}
	}
}
