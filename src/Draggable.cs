using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Moves one piece with the finger. On a tray piece, a first move along the tray scrolls the tray
/// (isDraggingInsideScroll); any other move lifts the piece onto the board and leaves a placeholder
/// in its tray slot. placeHolderParent is the tray's scroll view while the finger is over it,
/// else the board. On release GamePlay places the piece or puts it back.
/// </summary>
public class Draggable : MonoBehaviour
{
    [HideInInspector]
    public bool isDraggingInsideScroll;
    [HideInInspector]
    public GameObject placeHolder;
    [HideInInspector]
    public Transform placeHolderParent;
    bool isMoveChecked;

    // A board piece is already on the board: it only comes to the top.
    public void OnBeginDrag(PointerEventData eventData)
    {
        isMoveChecked = true;
        placeHolderParent = transform.parent;
        transform.SetAsLastSibling();
    }

    public void OnDrag(PointerEventData eventData)
    {
        GamePlay gamePlay = GamePlay.Instance;
        RectTransform scroll = gamePlay.scrlRect.GetComponent<RectTransform>();
        bool isOverTray = RectTransformUtility.RectangleContainsScreenPoint(scroll, eventData.position, eventData.pressEventCamera);
        if (!isMoveChecked)
        {
            isMoveChecked = true;
            bool isPortrait = Singleton<OrientationDetector>.Instance.currentOrientation == ScreenOrientation.Portrait;
            isDraggingInsideScroll = isOverTray && (Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y)) == isPortrait;
        }
        if (isDraggingInsideScroll)
        {
            return;
        }
        if (transform.parent == gamePlay.scrollContainer)
        {
            placeHolder = new GameObject("PlaceHolder", typeof(RectTransform));
            placeHolder.transform.SetParent(gamePlay.scrollContainer, false);
            placeHolder.transform.SetSiblingIndex(transform.GetSiblingIndex());
            placeHolder.GetComponent<RectTransform>().anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
            transform.SetParent(gamePlay.piceHolder, false);
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            gamePlay.scrlRect.enabled = false;
        }
        placeHolderParent = isOverTray ? scroll.transform : gamePlay.piceHolder;
        GetComponent<RectTransform>().anchoredPosition = eventData.position - (Vector2)gamePlay.piceHolder.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isDraggingInsideScroll)
        {
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            GamePlay.Instance.FixWithPosition(GetComponent<RectTransform>(), GetComponent<RectTransform>().anchoredPosition, false);
        }
        isMoveChecked = isDraggingInsideScroll = false;
        GamePlay.Instance.scrlRect.enabled = true;
    }
}
