using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LannoLin.Controllers;

/// <summary>
/// The puzzle screen: the board (piceHolder) where pieces lie at their place, and the tray
/// (scrollContainer) they are dragged from. Pieces are named by their index in totalPiecesList; a
/// loose board piece has a "Shadow_&lt;n&gt;" beside it. A piece is fixed once it lies upright at its place.
/// </summary>
public class GamePlay : MonoBehaviour
{
    public static GamePlay Instance;
    // Seconds without a move before the hint shows.
    public const float HintDelay = 10f;
    const float TraySpacing = 250f;

    public Transform piceHolder;
    public RectTransform scrollContainer;
    public ScrollRect scrlRect;
    public CanvasGroup PieceDisplay;
    public GameObject SettingsPanel;
    public GameObject BackgroundPanal;
    public GameObject BackgroundPanal_L;
    public SettingButtonManage settingButtonManage;
    [HideInInspector]
    public GameObject last_piece_drag_effect;
    public List<PiceDetails> totalPiecesList = new List<PiceDetails>();

    [HideInInspector]
    public bool gameComplete, isShowLoading, isPowerInUse, isRotateMode, isSetSatisfactionCount, isHelpShow, isPortrait;
    [HideInInspector]
    public int satisfactionCount, comboCount;

    // Layout, filled by ReadXml from Xmls/<piece count>.
    public List<List<int>> PartPicesPortrait = new List<List<int>>();
    public List<List<int>> PartPicesLandscape = new List<List<int>>();
    public List<List<int>> partBoxPortrait = new List<List<int>>();
    public List<List<int>> partBoxLandscape = new List<List<int>>();
    public int totalRow, totalColumn, fixColumnShowPortrait, fixRowShowLandscape;
    public List<float> columnRefShiftPartsPortrait = new List<float>();
    public List<float> rowRefShiftPartsPortrait = new List<float>();
    public List<float> columnRefShiftPartsLandscape = new List<float>();
    public List<float> rowRefShiftPartsLandscape = new List<float>();
    // Column and row borders of the board (PositionRange).
    public List<float> colToDist = new List<float>();
    public List<float> rowToDist = new List<float>();
    public float portraitRatio, landscapeRatio;
    public int BorderWith = 20;

    [SerializeField] Image gamePlayBG;
    [SerializeField] Image bevelBorder;
    [SerializeField] GameObject helpPanel;
    [SerializeField] RectTransform currencyButtons;

    /// <summary>
    /// Sets Instance, then gives the screen the parts its handlers look up: the tray inside the
    /// scroll view, the help overlay, the board border, the background lists and the managers.
    /// </summary>
    void Awake()
    {
        Instance = this;
        piceHolder.localPosition = new Vector3(0f, 200f, 0f);
        scrlRect.transform.localPosition = new Vector3(0f, -760f, 0f);
        scrlRect.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f, 300f);
        scrollContainer.SetParent(scrlRect.transform, false);
        scrlRect.content = scrollContainer;
        scrlRect.gameObject.AddComponent<ScrollManager>();
        gamePlayBG.transform.SetAsFirstSibling();
        bevelBorder.gameObject.AddComponent<setBevelBorder>();
        helpPanel.SetActive(false);
        helpPanel.AddComponent<helpObject>();
        SettingsPanel.SetActive(false);
        AddChild(SettingsPanel, "BackgroundButton").AddComponent<BackgroundButton>();
        foreach (GameObject panel in new GameObject[] { BackgroundPanal, BackgroundPanal_L })
        {
            panel.SetActive(false);
            GameObject area = AddChild(panel, "ScrollArea");
            area.AddComponent<Animator>();
            GameObject row = area.AddComponent<GamePlayBGManager>().backgroundTemplate;
            row.SetActive(false);
            row.AddComponent<Image>();
            row.AddComponent<Button>();
            AddChild(row, "border_a");
            GameObject buy = AddChild(row, "btn-buy");
            AddChild(buy, "img-coins");
            AddChild(buy, "img-tickets");
            AddChild(buy, "txt-costValue").AddComponent<Text>();
        }
        settingButtonManage = gameObject.AddComponent<SettingButtonManage>();
        gameObject.AddComponent<GamePlayContoller>();
        // The scene leaves the pointer's group container empty.
        PointerManager pointer = gameObject.AddComponent<PointerManager>();
        Destroy(pointer.tempObject.gameObject);
        pointer.tempObject = null;
    }

    void OnEnable()
    {
        OrientationDetector.OnOrientationChanged += HandleOnOrientationChanged;
    }

    void OnDisable()
    {
        OrientationDetector.OnOrientationChanged -= HandleOnOrientationChanged;
    }

    void HandleOnOrientationChanged(ScreenOrientation orientation)
    {
        isPortrait = orientation == ScreenOrientation.Portrait;
        CheckForSlider();
    }

    static GameObject AddChild(GameObject parent, string name)
    {
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>
    /// Puts one piece per entry of totalPiecesList in the tray, in random order, with its mask
    /// sprite; in rotate mode (puzzleMode other than 0) each piece starts turned by 90, 180 or 270.
    /// </summary>
    public void FirstTimeCall(XDocument xdoc)
    {
        isRotateMode = Singleton<DataManagerScript>.Instance.puzzleMode != 0;
        manageGameplayBackGround(PlayerPrefs.GetString("GamePlayBackGround", "bg_1"));
        foreach (PiceDetails pice in totalPiecesList.OrderBy(o => Random.Range(0, int.MaxValue)).ToList())
        {
            GameObject piece = new GameObject(pice._PiceName.ToString(), typeof(RectTransform));
            piece.transform.SetParent(scrollContainer, false);
            piece.AddComponent<Image>().sprite = pice._MaskSprite;
            piece.AddComponent<Shadow>();
            piece.AddComponent<CanvasGroup>();
            if (isRotateMode)
            {
                piece.transform.localEulerAngles = new Vector3(0f, 0f, 90f * Random.Range(1, 4));
            }
            pice._TransformPiece = piece.transform;
            pice._IsInScroll = true;
        }
        CheckForSlider();
    }

    /// <summary>
    /// A dropped piece (or, with isGroup, its connected group) that is within half a cell of its
    /// place lies there; a board piece always goes back to its place, a tray piece dropped
    /// elsewhere goes back to its tray slot. temp, when given, is the group container to break up.
    /// </summary>
    public void FixWithPosition(RectTransform piece, Vector2 pos, bool isGroup, RectTransform temp = null)
    {
        PiceDetails pice = totalPiecesList[int.Parse(piece.name)];
        List<PiceDetails> group = isGroup && pice._ConnectedPices != string.Empty ? totalPiecesList.FindAll(o => o._ConnectedPices == pice._ConnectedPices) : new List<PiceDetails> { pice };
        DestroyTempObject(temp, 0, false);
        bool isNear = Mathf.Abs(pos.x - pice._DummyPosition.x) < Mathf.Abs(colToDist[1] - colToDist[0]) / 2f && Mathf.Abs(pos.y - pice._DummyPosition.y) < Mathf.Abs(rowToDist[1] - rowToDist[0]) / 2f;
        Draggable drag = piece.GetComponent<Draggable>();
        if (isNear || pice._IsInPieceHolder)
        {
            foreach (PiceDetails p in group)
            {
                PlaceOnBoard(p);
            }
        }
        else
        {
            piece.SetParent(scrollContainer, false);
            if (drag != null && drag.placeHolder != null)
            {
                piece.SetSiblingIndex(drag.placeHolder.transform.GetSiblingIndex());
            }
            comboCount = 0;
        }
        if (drag != null && drag.placeHolder != null)
        {
            DestroyImmediate(drag.placeHolder);
        }
        CheckForSlider();
        MaintainOrder(piece, true);
    }

    void PlaceOnBoard(PiceDetails pice)
    {
        RectTransform piece = pice._TransformPiece.GetComponent<RectTransform>();
        piece.SetParent(piceHolder, false);
        piece.anchoredPosition = pice._DummyPosition;
        pice._IsInScroll = false;
        pice._IsInPieceHolder = pice._IsShown = true;
        Transform shadow = piceHolder.Find("Shadow_" + pice._PiceName);
        if (shadow == null)
        {
            shadow = AddChild(piceHolder.gameObject, "Shadow_" + pice._PiceName).transform;
            shadow.gameObject.AddComponent<Image>().sprite = pice._MaskSprite;
            shadow.gameObject.AddComponent<Shadow>();
        }
        shadow.GetComponent<RectTransform>().anchoredPosition = pice._DummyPosition;
        shadow.localEulerAngles = piece.localEulerAngles;
        ForRotationShadow(shadow.GetComponent<Shadow>(), Constants.DefaultShadowValue);
    }

    /// <summary>
    /// Ends a move: upright board pieces are fixed (isCheckFix), loose neighbours with the same
    /// turn join into one group, loose pieces draw above fixed ones with the moved piece on top,
    /// the held piece is let go and the puzzle is complete, and the match won, once every piece is fixed.
    /// </summary>
    public void MaintainOrder(RectTransform piece, bool isCheckFix)
    {
        if (isCheckFix)
        {
            foreach (PiceDetails pice in totalPiecesList.FindAll(o => o._IsInPieceHolder && !o._IsFixed && o._TransformPiece.localEulerAngles.z == 0))
            {
                pice._IsFixed = pice._IsRotated = true;
                pice._TransformPiece.SetAsFirstSibling();
                pice._TransformPiece.GetComponent<Shadow>().enabled = false;
                Destroy(piceHolder.Find("Shadow_" + pice._PiceName).gameObject);
                Destroy(pice._TransformPiece.GetComponent<Draggable>());
                satisfactionCount++;
                comboCount++;
                Singleton<UIAudioController>.Instance.OnPlayAudioOneShot(GamePlaySounds.instance.puzzle_Right_place_match_1_Piece);
            }
        }
        List<PiceDetails> loose = totalPiecesList.FindAll(o => o._IsInPieceHolder && !o._IsFixed);
        foreach (PiceDetails pice in loose)
        {
            pice._ConnectedPices = string.Empty;
        }
        foreach (PiceDetails pice in loose)
        {
            if (pice._ConnectedPices != string.Empty)
            {
                continue;
            }
            List<PiceDetails> group = new List<PiceDetails> { pice };
            for (int i = 0; i < group.Count; i++)
            {
                group.AddRange(group[i]._AdjacentPieces.Where(o => loose.Contains(o) && !group.Contains(o) && o._TransformPiece.localEulerAngles.z == pice._TransformPiece.localEulerAngles.z));
            }
            if (group.Count > 1)
            {
                string names = string.Join("_", group.Select(o => o._PiceName).OrderBy(o => o));
                group.ForEach(o => o._ConnectedPices = names);
            }
        }
        foreach (PiceDetails pice in loose.OrderBy(o => o._TransformPiece == piece))
        {
            piceHolder.Find("Shadow_" + pice._PiceName).SetAsLastSibling();
            pice._TransformPiece.SetAsLastSibling();
        }
        Singleton<PointerManager>.Instance.pickObjRectTrans = null;
        if (PieceDisplay.alpha != 0)
        {
            PieceDisplay.DOKill();
            PieceDisplay.DOFade(1f, 0.5f);
        }
        CancelInvoke("StartHint");
        if (!gameComplete && totalPiecesList.TrueForAll(o => o._IsFixed))
        {
            if (last_piece_drag_effect != null)
            {
                last_piece_drag_effect.SetActive(false);
            }
            PhotonSingleton<GameController>.Instance.EndMatch(true);
        }
        else if (!gameComplete)
        {
            Invoke("StartHint", HintDelay);
        }
    }

    /// <summary>
    /// Breaks up a group container: its pieces and shadows go back to the board at their places,
    /// turned to angle when isRotate, and the event system that a group turn stopped runs again.
    /// </summary>
    public void DestroyTempObject(Transform temp, float angle, bool isRotate)
    {
        if (temp == null)
        {
            return;
        }
        while (temp.childCount > 0)
        {
            RectTransform child = temp.GetChild(0).GetComponent<RectTransform>();
            child.SetParent(piceHolder, false);
            child.anchoredPosition = totalPiecesList[int.Parse(child.name.Replace("Shadow_", string.Empty))]._DummyPosition;
            if (isRotate)
            {
                child.localEulerAngles = new Vector3(0f, 0f, angle);
            }
            if (child.name.StartsWith("Shadow_"))
            {
                ForRotationShadow(child.GetComponent<Shadow>(), Constants.DefaultShadowValue);
            }
        }
        Destroy(temp.gameObject);
        Singleton<PointerManager>.Instance.tempObject = null;
        Singleton<DataManagerScript>.Instance.UIEventSystem.enabled = true;
    }

    /// <summary>
    /// Sets the shadow offset to value as seen on screen, whatever the turn of the shadow's piece.
    /// </summary>
    public void ForRotationShadow(Shadow shadow, Vector2 value)
    {
        float angle = -shadow.transform.localEulerAngles.z * Mathf.Deg2Rad;
        shadow.effectDistance = new Vector2(value.x * Mathf.Cos(angle) - value.y * Mathf.Sin(angle), value.x * Mathf.Sin(angle) + value.y * Mathf.Cos(angle));
    }

    /// <summary>
    /// Lays the tray out along x in portrait and down y in landscape, and scrolls it only that way;
    /// every tray piece gets a Draggable so it can be dragged out.
    /// </summary>
    public void CheckForSlider()
    {
        bool portrait = Singleton<OrientationDetector>.Instance.currentOrientation == ScreenOrientation.Portrait;
        scrlRect.horizontal = portrait;
        scrlRect.vertical = !portrait;
        int count = scrollContainer.childCount;
        scrollContainer.sizeDelta = portrait ? new Vector2(count * TraySpacing, TraySpacing) : new Vector2(TraySpacing, count * TraySpacing);
        for (int i = 0; i < count; i++)
        {
            RectTransform item = scrollContainer.GetChild(i).GetComponent<RectTransform>();
            float offset = (i - (count - 1) / 2f) * TraySpacing;
            item.anchoredPosition = portrait ? new Vector2(offset, 0f) : new Vector2(0f, -offset);
            if (item.GetComponent<Draggable>() == null && item.name != "PlaceHolder")
            {
                item.gameObject.AddComponent<Draggable>();
            }
        }
    }

    // Shows the help overlay and makes the first tray piece pulse.
    void StartHint()
    {
        if (!gameComplete)
        {
            helpPanel.SetActive(true);
            OnDisableHelp(true);
        }
    }

    public void StopHint()
    {
        CancelInvoke("StartHint");
        helpPanel.SetActive(false);
        OnDisableHelp(false);
    }

    // Turns the tray piece pulse on or off.
    public void OnDisableHelp(bool isShow)
    {
        if (isShow)
        {
            InvokeRepeating("pieceAnim", 0f, 1f);
        }
        else
        {
            CancelInvoke("pieceAnim");
        }
    }

    void pieceAnim()
    {
        if (scrollContainer.childCount > 0)
        {
            Transform piece = scrollContainer.GetChild(0);
            piece.localScale = Vector3.one * 1.2f;
            piece.DOScale(Vector3.one, 0.5f);
        }
    }

    // bgName is "bg_<id>": the sprite Backgrounds/bg<id> becomes the board background.
    public void manageGameplayBackGround(string bgName)
    {
        gamePlayBG.sprite = Resources.Load<Sprite>("Backgrounds/bg" + bgName.Split('_')[1]);
    }

    // "down" moves the coin and ticket buttons out of the way of the background list, "up" back.
    public void MoveCurrencyButtons(string direction)
    {
        currencyButtons.anchoredPosition = new Vector2(currencyButtons.anchoredPosition.x, direction == "down" ? -200f : 0f);
    }
}
