/*
 * Turns touch input into puzzle-piece handling. On a press, it works out which piece was touched
 * and stores it in pickObjRectTrans; the drag, release and orientation handlers then act on that
 * piece. A board piece is identified by parsing its object name as an index. A press on the scroll
 * tray picks the nearest tray item by position. A board piece that lists several connected pieces
 * is moved as a group: the pieces and their shadows are reparented under a new "Temp"
 * RectTransform (tempObject), which follows the cursor. A single piece gets a Draggable component
 * when the drag begins. A tap without dragging turns the piece a quarter turn in rotate mode, or
 * releases it otherwise. Pressing a fixed piece dims all shown fixed pieces until release.
 * ScrollManager reads and clears pickObjRectTrans as well.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using LannoLin.Controllers;

public class PointerManager : Singleton<PointerManager>, IDragHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler {

    /// <summary>
    /// The piece currently held, or null when nothing is held. It is set by OnPointerDown or by
    /// OnDrag over the tray, and is cleared on release, by OnEndDrag when no Draggable exists, or
    /// by ScrollManager.OnEndDrag.
    /// </summary>
    [HideInInspector]
    public RectTransform pickObjRectTrans;
    /// <summary>
    /// The group container built in OnPointerDown for a piece with two or more connected pieces.
    /// While it is non-null, OnDrag moves it directly and OnBeginDrag adds no Draggable.
    /// </summary>
    public RectTransform tempObject;
    /// <summary>
    /// True when the pressed board piece is already fixed. It stops dragging in OnBeginDrag and
    /// OnDrag, and tells OnPointerUp to restore the fixed pieces' materials.
    /// </summary>
    [HideInInspector]
    public bool isFixed;

    /// <summary>
    /// The picked piece's screen position at the press. Only its z is reused, so OnDrag converts
    /// the cursor at the piece's own depth.
    /// </summary>
    Vector3 screenPoint;
    /// <summary>
    /// Set only when a press passes the guard in OnPointerDown, and cleared in OnPointerUp.
    /// OnBeginDrag and the release logic require it.
    /// </summary>
    bool touchDown;

    /// <summary>
    /// The world-space gap between the piece and the cursor at the press. It is added back during a
    /// group drag so the group does not jump to the cursor. Example: piece at (2,1) and cursor at
    /// (1.5,1) give an offset of (0.5,0); when the cursor then reaches (3,1), the group sits at
    /// (3.5,1).
    /// </summary>
    Vector3 offset;
    bool isAlphaEnable;

    private void OnEnable() {
        // Subscribed here and removed in OnDisable, so the static event only calls this handler
        // while the component is enabled.
        OrientationDetector.OnOrientationChanged += HandleOnOrientationChanged;
    }

    private void OnDisable() {
        OrientationDetector.OnOrientationChanged -= HandleOnOrientationChanged;
    }

    /// <summary>
    /// Resolves the touched piece on a press and prepares it for drag or tap. It first runs steps
    /// that happen on every press, then the guarded pick.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {

        // Cancels any pending Invoke of "StartHint", so a scheduled hint does not fire while the
        // player is touching.
        GamePlay.Instance.CancelInvoke("StartHint");

        // This forwarding happens before the main guard, so it runs even when no piece ends up
        // picked.
        if (GamePlay.Instance.SettingsPanel.activeSelf || GameplaySettingManager.isBackgroundEnabled) {
            if (InputController.canInput) {
                GamePlay.Instance.settingButtonManage.onSettingDrag();
            }
        }

        GamePlay.Instance.OnDisableHelp(false);

        // A new pick is only accepted when the press hit an object, input is allowed, nothing is
        // already held and none of the loading, completion or power states is active.
        if (eventData.pointerPressRaycast.gameObject != null && InputController.canInput && !GamePlay.Instance.gameComplete && !isAlphaEnable && !GamePlay.Instance.isShowLoading  && pickObjRectTrans == null && !GamePlay.Instance.isPowerInUse) {

            // Any "Temp" group left from an earlier press is dissolved before the new pick.
            if (GamePlay.Instance.piceHolder.Find("Temp") != null) {
                GamePlay.Instance.DestroyTempObject(GamePlay.Instance.piceHolder.Find("Temp"), 0, false);
            }

            touchDown = true;
            // Blocks further input for half a second after an accepted press.
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            isFixed = false;

            int number = -1;

            // Pieces are named by their index. TryParse writes 0 when parsing fails, so after this
            // call a 0 can mean either piece "0" or a non-numeric name.
            int.TryParse(eventData.pointerPressRaycast.gameObject.name, out number);

            // Resolves that ambiguity: 0 is kept only when the object is literally named "0".
            // Otherwise number becomes -1, which sends the press to the tray search below.
            if (number == 0) {
                if (eventData.pointerCurrentRaycast.gameObject.name == "0") {
                    number = 0;
                }
                else {
                    number = -1;
                }
            }

            // Valid indices run from 0 up to, but not including, puzzleSelect. For example, a
            // puzzleSelect of 16 accepts the names "0" to "15".
            if (number >= 0 && number < Singleton<DataManagerScript>.Instance.puzzleSelect) {

                // Dims the piece display to 0.3 over 0.5 s, but only when it is fully opaque.
                if (GamePlay.Instance.PieceDisplay.alpha == 1) {
                    GamePlay.Instance.PieceDisplay.DOFade(0.3f, 0.5f);
                }

                // From here on, every other handler works on this RectTransform.
                pickObjRectTrans = eventData.pointerPressRaycast.gameObject.transform.GetComponent<RectTransform>();

                GamePlay.Instance.CancelInvoke("pieceAnim");

                    // The last-piece effect spawns only when no effect exists yet, the piece is a
                    // direct child of piceHolder, exactly one unfixed piece remains and that piece
                    // is this one. The effect is parented at zero offset so it travels with the
                    // piece.
                    if (GamePlay.Instance.last_piece_drag_effect == null && pickObjRectTrans.parent == GamePlay.Instance.piceHolder) {
                        if (GamePlay.Instance.totalPiecesList.FindAll(a => a._IsFixed == false).Count == 1) {
                            if (GamePlay.Instance.totalPiecesList.Find(a => a._IsFixed == false)._PiceName.ToString() == pickObjRectTrans.name) {
                                Singleton<UIAudioController>.Instance.OnPlayAudioOneShot(GamePlaySounds.instance.Last_Piece_Drag_Magic);
                                GamePlay.Instance.last_piece_drag_effect = ParticleSpawner.ParticlePool.Spawn("last_piece_drag_effect").gameObject;
                                GamePlay.Instance.last_piece_drag_effect.transform.SetParent(pickObjRectTrans);
                                GamePlay.Instance.last_piece_drag_effect.transform.localPosition = Vector3.zero;
                                GamePlay.Instance.last_piece_drag_effect.transform.localScale = Vector3.one;
                            }
                        }
                    }

                // screenPoint and offset are computed together so that OnDrag can rebuild the
                // piece position from the cursor alone.
                screenPoint = UserProfile.Instance.mainCamera.WorldToScreenPoint(pickObjRectTrans.position);
                offset = pickObjRectTrans.position - UserProfile.Instance.mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));

                if (pickObjRectTrans.IsChildOf(GamePlay.Instance.piceHolder)) {
                    // Pressing a fixed piece sets isFixed and tweens _Alpha to 0.4 over 1 s on
                    // every fixed, shown piece. No drag follows, and OnPointerUp undoes the
                    // dimming.
                    if (GamePlay.Instance.totalPiecesList[number]._IsFixed) {
                        isFixed = true;
                        foreach (PiceDetails item in GamePlay.Instance.totalPiecesList.FindAll(o => o._IsFixed == true && o._IsShown == true)) {
                            Transform item_trans = GamePlay.Instance.piceHolder.Find(item._PiceName.ToString());
                            item_trans.GetComponent<Image>().material.DOFloat(0.4f, "_Alpha", 1);
                        }
                    }
                    else {
                        int pieceIndex = int.Parse(pickObjRectTrans.name);
                        // _ConnectedPices holds underscore-separated piece names. A group is built
                        // only when it has at least two entries; for example, "3_7" splits into
                        // two names.
                        if (GamePlay.Instance.totalPiecesList[pieceIndex]._ConnectedPices.Length > 0) {					
                            if (GamePlay.Instance.totalPiecesList[pieceIndex]._ConnectedPices.Split('_').Length > 1) {
                                // The container is placed under piceHolder, drawn last and set at
                                // the picked piece's position. Each connected piece is then
                                // reparented into it so they all move together.
                                tempObject = new GameObject("Temp", typeof(RectTransform)).GetComponent<RectTransform>();
                                tempObject.SetParent(GamePlay.Instance.piceHolder);
                                tempObject.SetAsLastSibling();
                                tempObject.localScale = Vector3.one;
                                tempObject.position = pickObjRectTrans.position;

                                List<string> connectedPieceslist = GamePlay.Instance.totalPiecesList[pieceIndex]._ConnectedPices.Split('_').ToList();
                                // Sorts the names numerically, so "12_3_7" becomes 3, 7, 12 rather
                                // than the string order "12", "3", "7". The pieces are reparented
                                // in this order.
                                connectedPieceslist = connectedPieceslist.OrderBy(int.Parse).ToList();

                                foreach (string name in connectedPieceslist) {
                                    Transform pieceTransform = tempObject.parent.Find(name);
                                    // Each existing shadow moves into the group as its first
                                    // sibling, so it is drawn beneath the pieces. It is switched
                                    // to Constants.ShadowValue while the group is held.
                                    if (GamePlay.Instance.piceHolder.Find("Shadow_" + name) != null) {
                                        GamePlay.Instance.piceHolder.Find("Shadow_" + name).SetParent(tempObject);
                                        GamePlay.Instance.ForRotationShadow(tempObject.Find("Shadow_" + name).GetComponent<Shadow>(), Constants.ShadowValue);
                                        tempObject.Find("Shadow_" + name).SetAsFirstSibling();
                                    }

                                    pieceTransform.SetParent(tempObject);
                                }
                            }
                        }
                        else {
                            // A single piece brings its shadow forward first and then itself, so
                            // the piece is drawn above its own shadow and above the other pieces.
                            if (GamePlay.Instance.piceHolder.Find("Shadow_" + pieceIndex) != null) {
                                GamePlay.Instance.ForRotationShadow(GamePlay.Instance.piceHolder.Find("Shadow_" + pieceIndex).GetComponent<Shadow>(), Constants.ShadowValue);
                                GamePlay.Instance.piceHolder.Find("Shadow_" + pieceIndex).SetAsLastSibling();
                            }

                            pickObjRectTrans.SetAsLastSibling();
                        }
                    }
                }
            }
            else if (number == -1) {

                Vector2 localCursor = new Vector2();
                // Converts the press into scrollContainer local space, so it can be compared with
                // the children's anchoredPosition.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(GamePlay.Instance.scrollContainer, eventData.position, eventData.pressEventCamera, out localCursor);

                if (RectTransformUtility.RectangleContainsScreenPoint(GamePlay.Instance.scrollContainer, Input.mousePosition, UserProfile.Instance.mainCamera)) {
                    int childCount = GamePlay.Instance.scrollContainer.childCount;
                    int closest = -2;
                    // In portrait the items are assumed to run along increasing x. The loop finds
                    // the first item to the right of the cursor and takes the one before it,
                    // clamped to 0. Example: items at x 0, 700 and 1400 with the cursor at 900
                    // give closest = 1.
                    if (Singleton<OrientationDetector>.Instance.currentOrientation == ScreenOrientation.Portrait) {
                        for (int i = 0; i < childCount; i++) {
                            if (GamePlay.Instance.scrollContainer.GetChild(i).GetComponent<RectTransform>().anchoredPosition.x > localCursor.x) {
                                closest = i - 1;
                                if (closest < 0) {
                                    closest = 0;
                                }
                                break;
                            }
                        }

                        if (closest != -2) {
                            // Picks the nearer of closest and the next item. In the example,
                            // |700-900| = 200 is not greater than |1400-900| = 500, so item 1 is
                            // taken.
                            if (closest >= 0 && childCount > 1 && closest < childCount && Mathf.Abs(GamePlay.Instance.scrollContainer.GetChild(closest).GetComponent<RectTransform>().anchoredPosition.x - localCursor.x) > Mathf.Abs(GamePlay.Instance.scrollContainer.GetChild(closest + 1).GetComponent<RectTransform>().anchoredPosition.x - localCursor.x)) {
                                pickObjRectTrans = GamePlay.Instance.scrollContainer.GetChild(closest + 1).GetComponent<RectTransform>();
                            }
                            else {
                                pickObjRectTrans = GamePlay.Instance.scrollContainer.GetChild(closest).GetComponent<RectTransform>();
                            }
                        }
                        else if (childCount > 0) {
                            if (localCursor.x - GamePlay.Instance.scrollContainer.GetChild(childCount - 1).GetComponent<RectTransform>().anchoredPosition.x < 700f) {	//Here 700 is difference between two pieces in scroll
                                pickObjRectTrans = GamePlay.Instance.scrollContainer.GetChild(childCount - 1).GetComponent<RectTransform>();
                            }
                        }
                    }
                    else {
                        // In landscape the same search runs along y, with items going down the
                        // tray. The first item below the cursor marks the boundary.
                        for (int i = 0; i < childCount; i++) {
                            if (GamePlay.Instance.scrollContainer.GetChild(i).GetComponent<RectTransform>().anchoredPosition.y < localCursor.y) {
                                closest = i - 1;
                                if (closest < 0) {
                                    closest = 0;
                                }
                                break;
                            }
                        }
  
                        if (closest != -2) {
                            // As in the portrait branch, the nearer of the two items is chosen.
                            if (closest >= 0 && childCount > 1 && closest < childCount && Mathf.Abs(GamePlay.Instance.scrollContainer.GetChild(closest).GetComponent<RectTransform>().anchoredPosition.y - localCursor.y) > Mathf.Abs(GamePlay.Instance.scrollContainer.GetChild(closest + 1).GetComponent<RectTransform>().anchoredPosition.y - localCursor.y)) {
                                pickObjRectTrans = GamePlay.Instance.scrollContainer.GetChild(closest + 1).GetComponent<RectTransform>();
                            }
                            else {
                                pickObjRectTrans = GamePlay.Instance.scrollContainer.GetChild(closest).GetComponent<RectTransform>();
                            }
                        }
                        else if (childCount > 0) {
                            if (GamePlay.Instance.scrollContainer.GetChild(childCount - 1).GetComponent<RectTransform>().anchoredPosition.y - localCursor.y < 700f) {  //Here 700 is difference between two pieces in scroll
                                pickObjRectTrans = GamePlay.Instance.scrollContainer.GetChild(childCount - 1).GetComponent<RectTransform>();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a Draggable only for a single board piece that is held, not fixed, pressed in this
    /// gesture and not yet dragging. Group drags and tray pickups take other paths.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        if (pickObjRectTrans != null && !isFixed && touchDown && tempObject == null) {
            if (pickObjRectTrans.IsChildOf(GamePlay.Instance.piceHolder)) {
                if (pickObjRectTrans.GetComponent<Draggable>() == null) {
                    if (GamePlay.Instance.isRotateMode) {
                        // In rotate mode a new drag resets the satisfaction and combo counters,
                        // unless isSetSatisfactionCount is set.
                        if (!GamePlay.Instance.isSetSatisfactionCount) {
                            GamePlay.Instance.satisfactionCount = 0;
                            GamePlay.Instance.comboCount = 0;
                        }
                    }
                    // The begin event is forwarded right after the component is added, so
                    // Draggable starts from this same pointer event. The scroll rect is disabled
                    // so the tray does not scroll along with the piece.
                    pickObjRectTrans.gameObject.AddComponent<Draggable>().OnBeginDrag(eventData);
                    pickObjRectTrans.GetComponent<Draggable>().isDraggingInsideScroll = false;
                    GamePlay.Instance.scrlRect.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Moves whatever is held: a group follows the cursor directly, and a single piece is driven
    /// through its Draggable if it has one.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
        if (pickObjRectTrans != null && !isFixed) {

            if (tempObject != null) {
                // Uses the press depth screenPoint.z, so the cursor maps onto the plane the group
                // sits on.
                Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
                Vector3 curPosition = UserProfile.Instance.mainCamera.ScreenToWorldPoint(curScreenPoint);
                curPosition += offset;

                tempObject.position = curPosition;
            }
            else {
                Draggable drag = pickObjRectTrans.GetComponent<Draggable>();
                if (drag != null) {
                    drag.OnDrag(eventData);
                }
            }
        }

        // When nothing is held, a drag that passes over a tray item picks it up mid-gesture. The
        // name is parsed with the same rule for 0 as in OnPointerDown.
        if (pickObjRectTrans == null) {
            int number = -1;

            if (eventData.pointerCurrentRaycast.gameObject != null) {
                int.TryParse(eventData.pointerCurrentRaycast.gameObject.name, out number);
            }

            if (number == 0) {
                if (eventData.pointerCurrentRaycast.gameObject.name == "0") {
                    number = 0;
                }
                else {
                    number = -1;
                }
            }

            if (number >= 0 && number < Singleton<DataManagerScript>.Instance.puzzleSelect) {
                // The object must be under scrollContainer and not under piceHolder. The drag is
                // then handed to ScrollManager, which forwards it to the piece's Draggable if
                // present.
                if (!eventData.pointerCurrentRaycast.gameObject.transform.IsChildOf(GamePlay.Instance.piceHolder)) {
                    if (eventData.pointerCurrentRaycast.gameObject.transform.IsChildOf(GamePlay.Instance.scrollContainer)) {
                        pickObjRectTrans = eventData.pointerCurrentRaycast.gameObject.transform.GetComponent<RectTransform>();
                        GamePlay.Instance.scrlRect.GetComponent<ScrollManager>().OnDrag(eventData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends a press. A release without dragging counts as a tap and is handled by where the piece
    /// sits; the fixed-piece dimming is undone either way.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData) {
        if (pickObjRectTrans != null && touchDown) {
            touchDown = false;

            // A single piece's shadow goes back to Constants.DefaultShadowValue, undoing the value
            // set on the press.
            if (tempObject == null && GamePlay.Instance.piceHolder.Find("Shadow_" + pickObjRectTrans.name) != null) {
                GamePlay.Instance.ForRotationShadow(GamePlay.Instance.piceHolder.Find("Shadow_" + pickObjRectTrans.name).GetComponent<Shadow>(), Constants.DefaultShadowValue);
            }

            if (!eventData.dragging) {
                if (pickObjRectTrans.IsChildOf(GamePlay.Instance.piceHolder)) {
                    if (GamePlay.Instance.isRotateMode && !isFixed) {
                        if (!GamePlay.Instance.totalPiecesList[int.Parse(pickObjRectTrans.name)]._IsRotated) {
                            // Example: a z of 359.8 divides to 3.998, rounds to 4, and % 4 wraps
                            // it to 0.
                            float angle = Mathf.RoundToInt(pickObjRectTrans.localEulerAngles.z / 90) % 4 * 90;
                            // Each tap turns the piece another 90 degrees clockwise: 0, 270, 180,
                            // 90, then back to 0. The angle is read to the nearest quarter turn, as
                            // a tween can leave it slightly off (269.9999 is taken as 270).
                            if (angle == 0) {
                                angle = 270;
                            }
                            else if (angle == 270) {
                                angle = 180;
                            }
                            else if (angle == 180) {
                                angle = 90;
                            }
                            else if (angle == 90) {
                                angle = 0;
                            }

                            // A single piece and its shadow both tween to the new angle over 0.2
                            // s. MaintainOrder runs only after the piece's tween completes.
                            if (tempObject == null) {

                                Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
                                if (GamePlay.Instance.piceHolder.Find("Shadow_" + pickObjRectTrans.name) != null) {
                                    GamePlay.Instance.piceHolder.Find("Shadow_" + pickObjRectTrans.name).DOLocalRotate(new Vector3(0, 0, angle), 0.2f).OnComplete(() => {
                                        GamePlay.Instance.ForRotationShadow(GamePlay.Instance.piceHolder.Find("Shadow_" + pickObjRectTrans.name).GetComponent<Shadow>(), Constants.DefaultShadowValue);
                                    });
                                }

                                pickObjRectTrans.DOLocalRotate(new Vector3(0, 0, angle), 0.2f).OnComplete(() => {
                                    GamePlay.Instance.MaintainOrder(pickObjRectTrans, true);
                                });
                            }
                            else {
                                // The group turn is skipped when the group has eight or more
                                // children and its first child sits at exactly 0 degrees.
                                // Otherwise input and the UI event system are switched off while
                                // the whole group turns to 270, then the group is dissolved with
                                // the new angle.
                                if ((tempObject.childCount >= 8 && tempObject.GetChild(0).localEulerAngles.z == 0) == false) {
                                    // If temp object closed then don't give input delay
                                    Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
                                    Singleton<DataManagerScript>.Instance.UIEventSystem.enabled = false;

                                    tempObject.DOLocalRotate(new Vector3(0, 0, 270), 0.2f).OnComplete(() => {
                                        GamePlay.Instance.DestroyTempObject(tempObject, angle, true);
                                        GamePlay.Instance.MaintainOrder(pickObjRectTrans, true);
                                    });
                                }
                            }
                        }
                        else {
                            // A piece marked _IsRotated is not turned again. The group is
                            // dissolved with angle 0 and the order is restored.
                            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
                            GamePlay.Instance.DestroyTempObject(tempObject, 0, true);
                            GamePlay.Instance.MaintainOrder(pickObjRectTrans, true);
                        }
                    }
                    else {
                        // Outside rotate mode, or for a fixed piece, a single piece loses its
                        // Draggable, the scroll rect is re-enabled and the hold is released.
                        if (tempObject == null) {	//If temp Object is closed
                            if (pickObjRectTrans.GetComponent<Draggable>() != null) {
                                Destroy(pickObjRectTrans.GetComponent<Draggable>());
                                GamePlay.Instance.scrlRect.enabled = true;
                            }

                            pickObjRectTrans = null;
                        }
                        else {
                            // A tapped group is dissolved with angle 0. pickObjRectTrans is not
                            // cleared on this path.
                            GamePlay.Instance.DestroyTempObject(tempObject, 0, false);
                            GamePlay.Instance.MaintainOrder(pickObjRectTrans, true);
                        }
                    }
                }
                else if (pickObjRectTrans.IsChildOf(GamePlay.Instance.scrollContainer) && !eventData.dragging) {
                    if (pickObjRectTrans.GetComponent<Draggable>() != null) {
                        Destroy(pickObjRectTrans.GetComponent<Draggable>());
                        GamePlay.Instance.scrlRect.enabled = true;
                    }
                    
                    if (GamePlay.Instance.PieceDisplay.alpha != 0) {
                        GamePlay.Instance.PieceDisplay.DOFade(1, 0.5f);
                    }

                    pickObjRectTrans = null;
                }
            }

            // Undoes the dimming from the press. Running tweens are killed so the pending 0.4 fade
            // cannot overwrite the reset. Then _Alpha snaps to 1, _Color tweens to black over 0.2
            // s, and the state is cleared.
            if (isFixed) {
                foreach (PiceDetails item in GamePlay.Instance.totalPiecesList.FindAll(o => o._IsFixed == true && o._IsShown == true)) {
                    Transform item_trans = GamePlay.Instance.piceHolder.Find(item._PiceName.ToString());
                    item_trans.GetComponent<Image>().material.DOKill(false);
                    item_trans.GetComponent<Image>().material.SetFloat("_Alpha", 1);
                    item_trans.GetComponent<Image>().material.DOColor(new Color(0, 0, 0), "_Color", 0.2f);
                }

                if (GamePlay.Instance.PieceDisplay.alpha != 0) {
                    GamePlay.Instance.PieceDisplay.DOFade(1, 0.5f);
                }

                isFixed = false;
                pickObjRectTrans = null;
            }
        }
        else if (touchDown && isFixed) {
            foreach (PiceDetails item in GamePlay.Instance.totalPiecesList.FindAll(o => o._IsFixed == true && o._IsShown == true)) {
                Transform item_trans = GamePlay.Instance.piceHolder.Find(item._PiceName.ToString());
                item_trans.GetComponent<Image>().material.DOKill(false);
                item_trans.GetComponent<Image>().material.SetFloat("_Alpha", 1);
                item_trans.GetComponent<Image>().material.DOColor(new Color(0, 0, 0), "_Color", 0.2f);
            }

            if (GamePlay.Instance.PieceDisplay.alpha != 0) {
                GamePlay.Instance.PieceDisplay.DOFade(1, 0.5f);
            }

            isFixed = false;
            pickObjRectTrans = null;
        }

        // Input is re-enabled on every release, whichever branch ran above.
        Singleton<InputController>.Instance.EnableInput(true);
    }

    /// <summary>
    /// A single piece hands the end of the drag to its Draggable, or simply drops the hold when it
    /// has none. A group is placed where it now sits.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {
        if (pickObjRectTrans != null) {
            if (tempObject == null) {
                Draggable drag = pickObjRectTrans.GetComponent<Draggable>();
                if (drag != null) {
                    drag.OnEndDrag(eventData);
                }
                else {
                    pickObjRectTrans = null;
                }
            }
            else {
                // The group's anchoredPosition and the group itself are passed on, so the whole
                // group is placed together.
                GamePlay.Instance.FixWithPosition(pickObjRectTrans, tempObject.anchoredPosition, true, tempObject);
            }
        }
    }

    /// <summary>
    /// Runs only before the game is complete. A held group takes priority over a held single piece,
    /// and nothing happens when no piece is held.
    /// </summary>
    public void HandleOnOrientationChanged(ScreenOrientation orientation) {
        if (!GamePlay.Instance.gameComplete) {
            // When you open the settings panel, the pieces behind the panel tray to go to the middle of the screen. 
            // In order to avoid board pieces interference while tapping, we are fixing
            // the piece while showing settings panel if temp object exists means piece is just tapped and in the middle
            if (tempObject != null) {

                // The same placement call as OnEndDrag, so the group is settled where it currently
                // sits.
                GamePlay.Instance.FixWithPosition(pickObjRectTrans, tempObject.anchoredPosition, true, tempObject);

            }
            // If the piece is active in the middle place holder before showing settings panel
            else if (pickObjRectTrans != null) {	// When we show settings popup and change orientation

                Draggable draggable = pickObjRectTrans.GetComponent<Draggable>();	// Draggable piece

                if (draggable != null && draggable.placeHolder != null)	// Destroy placeholder if the piece is still in the middle after changing orientation
				{
                    Destroy(draggable.placeHolder);
                }

				// add the piece to its previous parent since if a temp piece exists, the parents will be changed. 
                if (GamePlay.Instance.totalPiecesList[int.Parse(pickObjRectTrans.name)]._IsInScroll) {
                    pickObjRectTrans.SetParent(GamePlay.Instance.scrollContainer);
                }
                else if (GamePlay.Instance.totalPiecesList[int.Parse(pickObjRectTrans.name)]._IsInPieceHolder) {
                    pickObjRectTrans.SetParent(GamePlay.Instance.piceHolder);
                }

                // The piece can be hit by raycasts again once it is settled.
                pickObjRectTrans.GetComponent<CanvasGroup>().blocksRaycasts = true;
                //Maintain position while orientation changes 
                GamePlay.Instance.FixWithPosition(pickObjRectTrans, pickObjRectTrans.anchoredPosition, false);
            }
        }
    }
}
