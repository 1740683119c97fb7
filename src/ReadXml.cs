/*
 * Sets up a puzzle round: it reads the puzzle image and flip mode, counts the match, loads the
 * puzzle's layout XML, replaces the current screen with a new GamePlay screen and fills GamePlay's
 * layout and piece data. OnEnable takes the image name and flip mode from the Photon room's custom
 * properties, or from UserProfile against an AI player. Start loads the XML into xdoc, swaps
 * screens, calls ReadDetail and hands xdoc to GamePlay before removing this component. ReadDetail
 * reads part, layout, range and piece nodes in that order, because pieces need the part boxes. It
 * then builds a row-by-column grid with the flip applied and links each piece to its neighbours.
 */
using LannoLin.Controllers;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

public class ReadXml : MonoBehaviour
{
    /// <summary>
    /// Filled by ReadDetailsXml in Start, read by ReadDetail and handed to GamePlay.FirstTimeCall;
    /// ReadDetail skips all parsing when it is null.
    /// </summary>
    XDocument xdoc;
    /// <summary>
    /// Grid of pieces indexed [row][column], sized totalRow by totalColumn in ReadDetail and read
    /// only by GetAdjacentPieces.
    /// </summary>
    List<List<PiceDetails>> _PieceList = new List<List<PiceDetails>>();

    void OnEnable()
    {
        // This default is kept when the room has no matching key.
        string PuzzleImageName = "MultiPlayer_1";
        if (!Constants.isAIPlayer)
        {
            foreach (System.Collections.DictionaryEntry prop in PhotonNetwork.CurrentRoom.CustomProperties)
            {
                // Keys are matched by substring, so any key containing the name counts, and a
                // later match in enumeration order wins.
                if (prop.Key.ToString().Contains("PuzzleImageName"))
                {
                    PuzzleImageName = prop.Value.ToString();
                }
                else if (prop.Key.ToString().Contains("PieceFilp"))
                {
                    // int.Parse throws if the stored value is not a whole number. ReadDetail
                    // handles flip values 0 to 3; any other value leaves every piece at its
                    // placeholder.
                    Singleton<DataManagerScript>.Instance.piceFlip = int.Parse(prop.Value.ToString());
                }
            }
        }
        else
        {
            PuzzleImageName = UserProfile.Instance.PuzzleImageName;
            Singleton<DataManagerScript>.Instance.piceFlip = UserProfile.Instance.PieceFilp;
        }

        Debug.Log("Update " + UserProfile.Instance.userData.MatchPlayed);
        // MatchPlayed rises for both the local profile and otherPlayerProfileData each time this
        // component is enabled; only the local profile goes through UpdateUserDataInXml before the
        // info-update event fires.
        UserProfile.Instance.userData.MatchPlayed++;
        UserProfile.Instance.UpdateUserDataInXml();
        PhotonSingleton<GameController>.Instance.otherPlayerProfileData.MatchPlayed++;
        PhotonSingleton<GameController>.Instance.InvokPlayerInfoUpdateEvet();

        if (!UserProfile.Instance.playWithFriends)
        {
            UserProfile.Instance.GetGamePuzzleImage(PuzzleImageName);
        }
    }

    /// <summary>
    /// Copies tempTexture into flipTexture pixel by pixel: pattern 1 mirrors left-right, 2 mirrors
    /// top-bottom, 3 does both (a half turn), and any other value copies unchanged. The loop bounds
    /// come from tempTexture, so flipTexture must be at least that size. For a width of 4, pattern
    /// 1 fills x = 0 from source x = 3 and x = 3 from x = 0.
    /// </summary>
    private void FlipTexture(Texture2D flipTexture, int _pattern, Texture2D tempTexture)
    {
        int x, y;
        // Iterate through the pixels of the flipped texture and calculate where to get the pixels
        // from the source texture
        int xN = tempTexture.width;
        int yN = tempTexture.height;

        for (x = 0; x < xN; x++)
        {
            for (y = 0; y < yN; y++)
            {


                if (_pattern == 1)
                {
                    flipTexture.SetPixel(x, y, tempTexture.GetPixel(xN - 1 - x, y));
                }
                else if (_pattern == 2)
                {
                    flipTexture.SetPixel(x, y, tempTexture.GetPixel(x, yN - 1 - y));
                }
                else if (_pattern == 3)
                {
                    flipTexture.SetPixel(x, y, tempTexture.GetPixel(xN - 1 - x, yN - 1 - y));
                }
                else
                {
                    flipTexture.SetPixel(x, y, tempTexture.GetPixel(x, y));
                }

            }
        }
        // Apply uploads all SetPixel changes at once; without it the texture would not show them.
        flipTexture.Apply();


    }

    private void Start()
    {
        Singleton<DataManagerScript>.Instance.LoadingScreen.SetActive(true);
        // puzzleSelect holds the piece count: it names the XML and mask folders and sets how many
        // entries totalPiecesList gets.
        Singleton<DataManagerScript>.Instance.puzzleSelect = PhotonSingleton<GameController>.Instance.TotalPuzzles;
        Singleton<DataManagerScript>.Instance.thisGameMode = PhotonSingleton<NetworkManager>.Instance.UserGameMode;
        TextAsset variantFile = null;
        // A variant layout named by puzzleSelect plus LoadFileName is tried first. Resources.Load
        // returns null when no such asset exists, and then the plain path is used; with
        // puzzleSelect 48 that path is Xmls/48.
        if (Singleton<DataManagerScript>.Instance.LoadFileName != string.Empty)
        {
            variantFile = Resources.Load<TextAsset>("Xmls/" + Singleton<DataManagerScript>.Instance.puzzleSelect.ToString() + string.Empty + Singleton<DataManagerScript>.Instance.LoadFileName);
        }
        if (variantFile != null)
        {
            ReadDetailsXml("Xmls/" + Singleton<DataManagerScript>.Instance.puzzleSelect + string.Empty + Singleton<DataManagerScript>.Instance.LoadFileName);
        }
        else
        {
            ReadDetailsXml("Xmls/" + Singleton<DataManagerScript>.Instance.puzzleSelect);
        }

        // A level-up screen on top is closed through the back-button path before the stack is
        // changed.
        if (StackManager.Instance.PeekScreen().name == "LevelUpScreen")
        {
            StackManager.Instance.OnBackButtonPressed(true);
        }

        // Destroys the popped top screen and hides the one now on top; the new GamePlay screen is
        // then pushed above it.
        Destroy(StackManager.Instance.PopScreeen());
        StackManager.Instance.PeekScreen().SetActive(false);
        GameObject gamePlayScreen = Instantiate(Resources.Load("Prefabs/GamePlay")) as GameObject;
        gamePlayScreen.name = "GamePlay";
        gamePlayScreen.transform.SetParent(Singleton<DataManagerScript>.Instance.backGround);
        gamePlayScreen.transform.localScale = Vector3.one;
        // Zero offsets make the rect fill its anchor area under backGround.
        gamePlayScreen.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        gamePlayScreen.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        gamePlayScreen.transform.localPosition = Vector3.zero;
        GamePlay.Instance.isPortrait = true;
        StackManager.Instance.PushScreen(gamePlayScreen);
        // This must follow the instantiation, because ReadDetail writes into GamePlay.Instance,
        // and it must precede FirstTimeCall.
        ReadDetail(Singleton<DataManagerScript>.Instance.puzzleSelect.ToString());
        GamePlay.Instance.FirstTimeCall(xdoc);
        if (Singleton<DataManagerScript>.Instance.thisGameMode != GameMode.Challenge)
        {
            GamePlayContoller.Instance.InitGamePlay();
        }

        // Removes only this component; the GameObject stays.
        Destroy(this);
    }

    void ReadDetailsXml(string readXml)
    {
        xdoc = XMLParser.ParseXML(readXml, XMLParser.FileLocation.ApplicationResource);
    }
    void ReadDetail(string selectPuzzle)
    {
        // Only _PieceList and, later, totalPiecesList are cleared; the other GamePlay lists below
        // are appended to.
        _PieceList.Clear();
        if (xdoc != null)
        {
            // Each PartName node adds one comma-separated integer list, and portrait takes
            // precedence when a node has both attributes. An empty entry, as from a trailing
            // comma, makes int.Parse throw.
            List<XElement> partNameNodes = xdoc.Root.Descendants("PartName").ToList();
            foreach (XElement node in partNameNodes)
            {
                if (node.HasAttributes)
                {
                    string attributeValue = string.Empty;
                    if (node.Attribute("PortraitList") != null)
                    {
                        List<int> partList = new List<int>();
                        attributeValue = node.Attribute("PortraitList").Value;
                        foreach (string str in attributeValue.Split(new char[] { ',' }))
                        {
                            partList.Add(int.Parse(str));
                        }
                        GamePlay.Instance.PartPicesPortrait.Add(partList);
                        partList = null;
                    }
                    else if (node.Attribute("LandscapeList") != null)
                    {
                        List<int> partList = new List<int>();
                        attributeValue = node.Attribute("LandscapeList").Value;
                        foreach (string str in attributeValue.Split(new char[] { ',' }))
                        {
                            partList.Add(int.Parse(str));
                        }
                        GamePlay.Instance.PartPicesLandscape.Add(partList);
                        partList = null;
                    }
                }
            }
            List<XElement> puzzleData = xdoc.Root.Descendants("PuzzleData").ToList();
            foreach (XElement node in puzzleData)
            {
                if (node.HasAttributes)
                {
                    // Each PuzzleData node overwrites the grid size and appends to the shift
                    // lists, so with several nodes the last sizes win and the lists hold every
                    // node's values.
                    GamePlay.Instance.totalRow = int.Parse(node.Attribute("NoOfRow").Value);
                    GamePlay.Instance.totalColumn = int.Parse(node.Attribute("NoOfColumn").Value);
                    float ratioVarPortrait = float.Parse(node.Attribute("RatioVarPortrait").Value, CultureInfo.InvariantCulture);
                    float ratioVarLandscape = float.Parse(node.Attribute("RatioVarLandscape").Value, CultureInfo.InvariantCulture);
                    // The ratio attributes are truncated toward zero, so 2.9 gives 2.
                    GamePlay.Instance.fixColumnShowPortrait = (int)ratioVarPortrait;
                    GamePlay.Instance.fixRowShowLandscape = (int)ratioVarLandscape;
                    string attributeValue = string.Empty;
                    attributeValue = node.Attribute("ColumnInsidePortrait").Value;
                    foreach (string str in attributeValue.Split(new char[] { ',' }))
                    {
                        GamePlay.Instance.columnRefShiftPartsPortrait.Add(float.Parse(str, CultureInfo.InvariantCulture));
                    }
                    attributeValue = string.Empty;
                    attributeValue = node.Attribute("RowInsidePortrait").Value;
                    foreach (string str in attributeValue.Split(new char[] { ',' }))
                    {
                        GamePlay.Instance.rowRefShiftPartsPortrait.Add(float.Parse(str, CultureInfo.InvariantCulture));
                    }
                    float ratio = 0f;
                    // Portrait scale is the canvas size over the second column shift, divided by
                    // one column's width on a 1500-unit board; the resulting height on a 1080-unit
                    // board is capped at 916. With canvasWidthHeight 900, column shift 3 and 6
                    // columns, ratio = 900 / 3 / 250 = 1.2. With 4 rows and row shift 2 the height
                    // is 1080 × 1.2 / 4 × 2 = 648, so 1.2 stands. A row shift of 4 gives 1296
                    // instead, and ratio becomes 916 / 1080 ≈ 0.848.
                    if(GamePlay.Instance.rowRefShiftPartsPortrait.Count > 1)
                    {
                        ratio = Singleton<DataManagerScript>.Instance.canvasWidthHeight / GamePlay.Instance.columnRefShiftPartsPortrait[1] / (1500f/GamePlay.Instance.totalColumn);
                        float totalPortraitHeight = 1080f * ratio / GamePlay.Instance.totalRow * GamePlay.Instance.rowRefShiftPartsPortrait[1];
                        if(totalPortraitHeight > 916f)
                        {
                            ratio = 916f / (totalPortraitHeight / ratio);
                        }
                    }
                    else if (GamePlay.Instance.columnRefShiftPartsPortrait.Count > 1)
                    {
                        // With at most one row shift but several column shifts, the same
                        // width-based ratio is used, but an over-tall result is logged and
                        // replaced by a fixed value.
                        ratio = Singleton<DataManagerScript>.Instance.canvasWidthHeight / GamePlay.Instance.columnRefShiftPartsPortrait[1] / (1500f/GamePlay.Instance.totalColumn);
                        if ((1080f * ratio) > 916f)
                        {
                            Debug.LogError("PRatio : " + ratio);
                            ratio = 0.84814817f;
                        }
                    }
                    else
                    {
                        // With no shift lists, the canvas size is scaled against the 1500-unit
                        // width.
                        ratio = Singleton<DataManagerScript>.Instance.canvasWidthHeight / 1500f;
                    }
                    GamePlay.Instance.portraitRatio = ratio;
                    // BorderWith is rescaled from its current value, so each further pass would
                    // shrink it again. With 20 and portraitRatio 1.2 it becomes floor(20 × 0.664 /
                    // 1.2) = floor(11.07) = 11.
                    GamePlay.Instance.BorderWith = Mathf.FloorToInt(GamePlay.Instance.BorderWith * 0.664f / GamePlay.Instance.portraitRatio);

                    attributeValue = string.Empty;
                    attributeValue = node.Attribute("ColumnInsideLandscape").Value;
                    foreach (string str in attributeValue.Split(new char[] { ',' }))
                    {
                        GamePlay.Instance.columnRefShiftPartsLandscape.Add(float.Parse(str, CultureInfo.InvariantCulture));
                    }
                    attributeValue = string.Empty;
                    attributeValue = node.Attribute("RowInsideLandscape").Value;
                    foreach (string str in attributeValue.Split(new char[] { ',' }))
                    {
                        GamePlay.Instance.rowRefShiftPartsLandscape.Add(float.Parse(str, CultureInfo.InvariantCulture));
                    }

                    // Landscape follows the portrait steps with the axes swapped: canvas size over
                    // the second row shift, divided by one row's height on a 1080-unit board, with
                    // the resulting width on a 1500-unit board capped at 916.
                    if (GamePlay.Instance.columnRefShiftPartsLandscape.Count > 1)
                    {
                        ratio = Singleton<DataManagerScript>.Instance.canvasWidthHeight / GamePlay.Instance.rowRefShiftPartsLandscape[1] / (1080f / GamePlay.Instance.totalRow);
                        float totalLandscapeWidth = 1500f * ratio / GamePlay.Instance.totalColumn * GamePlay.Instance.columnRefShiftPartsLandscape[1];
                        if(totalLandscapeWidth > 916f)
                        {
                            ratio = 916f / (totalLandscapeWidth / ratio);
                        }
                    }
                    else if (GamePlay.Instance.rowRefShiftPartsLandscape.Count > 1)
                    {
                        ratio = Singleton<DataManagerScript>.Instance.canvasWidthHeight / GamePlay.Instance.rowRefShiftPartsLandscape[1] / (1080f / GamePlay.Instance.totalRow);
                        if ((1500f * ratio) > 916f)
                        {
                            Debug.LogError("LRatio : " + ratio);
                            ratio = 0.6106667f;
                        }
                    }
                    else
                    {
                        // Default landscape scale, lowered to canvas / 1080 when the canvas is
                        // smaller than that scale times 1080.
                        ratio = 0.6106667f;
                        if (Singleton<DataManagerScript>.Instance.canvasWidthHeight < ratio * 1080f)
                        {
                            ratio = Singleton<DataManagerScript>.Instance.canvasWidthHeight / 1080f;
                        }
                    }
                    
                    // Only the landscape ratio is divided by ScreenManager.GetChangedAspect.
                    GamePlay.Instance.landscapeRatio = ratio/ScreenManager.GetChangedAspect();

                    // PortraitPartContent is read in groups of four integers; each group is a box
                    // [first column, last column, first row, last row] that ChangePart tests
                    // pieces against.
                    string changeParts = string.Empty;
                    changeParts = node.Attribute("PortraitPartContent").Value;
                    string[] spiltArray = changeParts.Split(new char[] { ',' });
                    List<int> box = new List<int>();
                    // The loop runs one step past the last value so the final group is stored at j
                    // == Length. With 8 values, j = 4 stores values 0 to 3 and starts a new box,
                    // and j = 8 stores 4 to 7 and adds nothing. With 6 values the last two are
                    // never stored.
                    for (int j = 0; j <= spiltArray.Length; j++)
                    {
                        if (j % 4 == 0 && j != 0)
                        {
                            GamePlay.Instance.partBoxPortrait.Add(box);
                            box = null;
                            if (j != spiltArray.Length)
                            {
                                box = new List<int>();
                            }
                        }
                        if (j != spiltArray.Length)
                        {
                            box.Add(int.Parse(spiltArray[j]));
                        }
                    }

                    changeParts = string.Empty;
                    // The landscape boxes use the same grouping.
                    changeParts = node.Attribute("LandscapePartContent").Value;
                    spiltArray = changeParts.Split(new char[] { ',' });
                    box = new List<int>();
                    for (int j = 0; j <= spiltArray.Length; j++)
                    {
                        if (j % 4 == 0 && j != 0)
                        {
                            GamePlay.Instance.partBoxLandscape.Add(box);
                            box = null;
                            if (j != spiltArray.Length)
                            {
                                box = new List<int>();
                            }
                        }
                        if (j != spiltArray.Length)
                        {
                            box.Add(int.Parse(spiltArray[j]));
                        }
                    }
                }
            }


            // RangeX values go to colToDist and RangeY values to rowToDist, appended for each
            // PositionRange node.
            List<XElement> positionRangeNodes = xdoc.Root.Descendants("PositionRange").ToList();
            foreach (XElement node in positionRangeNodes)
            {
                if (node.HasAttributes)
                {
                    string attributeValue = string.Empty;
                    attributeValue = node.Attribute("RangeX").Value;
                    foreach (string str in attributeValue.Split(new char[] { ',' }))
                    {
                        GamePlay.Instance.colToDist.Add(float.Parse(str, CultureInfo.InvariantCulture));
                    }
                    attributeValue = string.Empty;
                    attributeValue = node.Attribute("RangeY").Value;
                    foreach (string str in attributeValue.Split(new char[] { ',' }))
                    {
                        GamePlay.Instance.rowToDist.Add(float.Parse(str, CultureInfo.InvariantCulture));
                    }
                }
            }

            List<XElement> puzzlePiceName = xdoc.Root.Descendants("PiceName").ToList();
            int count = 0;
            GamePlay.Instance.totalPiecesList.Clear();
            // One blank entry is made per piece, with the count taken from selectPuzzle. Every
            // flipped index below must fall inside this list, so selectPuzzle must be at least
            // totalRow × totalColumn.
            for (int i = 0; i < int.Parse(selectPuzzle); i++)
            {
                GamePlay.Instance.totalPiecesList.Add(new PiceDetails());
            }

            // Placeholders fill every grid cell, so the [row][column] writes below never go out of
            // range and cells without a PiceName node still exist for GetAdjacentPieces.
            for (int i = 0; i < GamePlay.Instance.totalRow; i++)
            {
                List<PiceDetails> box = new List<PiceDetails>();
                for (int j = 0; j < GamePlay.Instance.totalColumn; j++)
                {
                    box.Add(new PiceDetails());
                }
                _PieceList.Add(box);
            }

            // count is each node's position in document order, rising even for nodes without
            // attributes, and is read as a row-major index: with 6 columns, count 13 is row 2,
            // column 1.
            foreach (XElement node in puzzlePiceName)
            {
                if (node.HasAttributes)
                {
                    var posX = float.Parse(node.Attribute("PosX").Value, CultureInfo.InvariantCulture);
                    var posY = float.Parse(node.Attribute("PosY").Value, CultureInfo.InvariantCulture);
                    var diffPosX = float.Parse(node.Attribute("DiffPosX").Value, CultureInfo.InvariantCulture);
                    var diffPosY = float.Parse(node.Attribute("DiffPosY").Value, CultureInfo.InvariantCulture);
                    int tempColId = count % GamePlay.Instance.totalColumn;
                    int tempRowId = count / GamePlay.Instance.totalColumn;

                    Sprite maskSprite = null;
                    // Masks are numbered from 1 by source position, so count 0 loads mask 1
                    // whichever flip applies.
                    maskSprite = Resources.Load<Sprite>("Shapes/" + selectPuzzle + "/MaskTexture/" + (count + 1));

                    // Flip 0 keeps each piece at its source index, and positions are stored
                    // unchanged.
                    if (Singleton<DataManagerScript>.Instance.piceFlip == 0)
                    {
                        PiceDetails pice = GamePlay.Instance.totalPiecesList[count];
                        pice._PiceName = count;
                        pice._IsFixed = false;
                        pice._IsRotated = false;
                        // A piece is an edge piece when its source position is in the first or
                        // last column, in the first row, or past the start of the last row; the
                        // last row's first cell is already caught by the column test. With 6
                        // columns and 4 rows, counts 0–5, 18–23 and every count with remainder 0
                        // or 5 qualify.
                        if (count % GamePlay.Instance.totalColumn == 0 || count % GamePlay.Instance.totalColumn == GamePlay.Instance.totalColumn - 1 || count < GamePlay.Instance.totalColumn || count > (GamePlay.Instance.totalColumn * (GamePlay.Instance.totalRow - 1)))
                        {
                            pice._IsCornerPice = true;
                        }
                        else
                        {
                            pice._IsCornerPice = false;
                        }
                        pice._ColumnId = tempColId;
                        pice._RowId = tempRowId;
                        // ChangePart needs the row and column set just above and the part boxes
                        // read from PuzzleData.
                        ChangePart(pice);
                        pice._DiffPosition = new Vector2(diffPosX, diffPosY);
                        pice._OriginalPosition = new Vector2(posX, posY);
                        pice._DummyPosition = new Vector2(posX, posY);
                        pice._MaskSprite = maskSprite;
                        pice._BevalSprite = maskSprite;
                        _PieceList[pice._RowId][pice._ColumnId] = pice;

                    }
                    else if (Singleton<DataManagerScript>.Instance.piceFlip == 1)
                    {
                        // Flip 1 mirrors the column within the same row: index = row × columns +
                        // (columns − 1 − column). With 6 columns, count 13 (row 2, column 1)
                        // becomes 16 (row 2, column 4).
                        PiceDetails pice = GamePlay.Instance.totalPiecesList[count - tempColId + ((GamePlay.Instance.totalColumn) - ((tempColId + 1)))];
                        pice._PiceName = count - tempColId + ((GamePlay.Instance.totalColumn) - ((tempColId + 1)));
                        pice._IsFixed = false;
                        pice._IsRotated = false;
                        if (count % GamePlay.Instance.totalColumn == 0 || count % GamePlay.Instance.totalColumn == GamePlay.Instance.totalColumn - 1 || count < GamePlay.Instance.totalColumn || count > (GamePlay.Instance.totalColumn * (GamePlay.Instance.totalRow - 1)))
                        {
                            pice._IsCornerPice = true;
                        }
                        else
                        {
                            pice._IsCornerPice = false;
                        }
                        pice._ColumnId = pice._PiceName % GamePlay.Instance.totalColumn;
                        pice._RowId = pice._PiceName / GamePlay.Instance.totalColumn;
                        ChangePart(pice);
                        pice._OriginalPosition = new Vector2(posX, posY);
                        // The XML position is kept as the original, while the dummy position and
                        // the offset take a negated X.
                        pice._DummyPosition = new Vector2(-posX, posY);
                        pice._DiffPosition = new Vector2(-diffPosX, diffPosY);
                        pice._MaskSprite = maskSprite;
                        pice._BevalSprite = maskSprite;
                        _PieceList[pice._RowId][pice._ColumnId] = pice;
                    }
                    else if (Singleton<DataManagerScript>.Instance.piceFlip == 2)
                    {
                        // Flip 2 mirrors the row and keeps the column: index = (rows − 1 − row) ×
                        // columns + column. With 4 rows and 6 columns, count 13 (row 2, column 1)
                        // becomes 7 (row 1, column 1); Y is negated below.
                        PiceDetails pice = GamePlay.Instance.totalPiecesList[count - tempRowId * GamePlay.Instance.totalColumn + ((GamePlay.Instance.totalRow - ((tempRowId + 1))) * GamePlay.Instance.totalColumn)];
                        pice._PiceName = count - tempRowId * GamePlay.Instance.totalColumn + ((GamePlay.Instance.totalRow - ((tempRowId + 1))) * GamePlay.Instance.totalColumn);
                        pice._IsFixed = false;
                        pice._IsRotated = false;
                        if (count % GamePlay.Instance.totalColumn == 0 || count % GamePlay.Instance.totalColumn == GamePlay.Instance.totalColumn - 1 || count < GamePlay.Instance.totalColumn || count > (GamePlay.Instance.totalColumn * (GamePlay.Instance.totalRow - 1)))
                        {
                            pice._IsCornerPice = true;
                        }
                        else
                        {
                            pice._IsCornerPice = false;
                        }
                        pice._ColumnId = pice._PiceName % GamePlay.Instance.totalColumn;
                        pice._RowId = pice._PiceName / GamePlay.Instance.totalColumn;
                        ChangePart(pice);
                        pice._OriginalPosition = new Vector2(posX, posY);
                        pice._DummyPosition = new Vector2(posX, -posY);
                        pice._DiffPosition = new Vector2(diffPosX, -diffPosY);
                        pice._MaskSprite = maskSprite;
                        pice._BevalSprite = maskSprite;
                        _PieceList[pice._RowId][pice._ColumnId] = pice;
                    }
                    else if (Singleton<DataManagerScript>.Instance.piceFlip == 3)
                    {
                        // Flip 3 reverses the whole order, which is a half turn when puzzleSelect
                        // equals rows × columns. With 24 pieces and 6 columns, count 13 becomes 10
                        // (row 1, column 4); both axes are negated below.
                        PiceDetails pice = GamePlay.Instance.totalPiecesList[Singleton<DataManagerScript>.Instance.puzzleSelect - 1 - count];
                        pice._PiceName = Singleton<DataManagerScript>.Instance.puzzleSelect - 1 - count;
                        pice._IsFixed = false;
                        pice._IsRotated = false;
                        if (count % GamePlay.Instance.totalColumn == 0 || count % GamePlay.Instance.totalColumn == GamePlay.Instance.totalColumn - 1 || count < GamePlay.Instance.totalColumn || count > (GamePlay.Instance.totalColumn * (GamePlay.Instance.totalRow - 1)))
                        {
                            pice._IsCornerPice = true;
                        }
                        else
                        {
                            pice._IsCornerPice = false;
                        }
                        pice._ColumnId = pice._PiceName % GamePlay.Instance.totalColumn;
                        pice._RowId = pice._PiceName / GamePlay.Instance.totalColumn;
                        ChangePart(pice);
                        pice._OriginalPosition = new Vector2(posX, posY);
                        pice._DummyPosition = new Vector2(-posX, -posY);
                        pice._DiffPosition = new Vector2(-diffPosX, -diffPosY);
                        pice._MaskSprite = maskSprite;
                        pice._BevalSprite = maskSprite;
                        _PieceList[pice._RowId][pice._ColumnId] = pice;
                    }
                }
                count++;
            }
            // This runs after every cell of the grid is assigned, because the links are taken from
            // _PieceList.
            GetAdjacentPieces();
        }
    }


    /// <summary>
    /// Links each grid piece to every neighbour inside the grid: diagonals first, then left and
    /// right, then up and down, where down means row + 1. A neighbour index is valid when clamping
    /// it to [0, size − 1] leaves it unchanged. With 4 rows, a piece in row 3 has row + 1 = 4
    /// clamped to 3, so it gets no down links.
    /// </summary>
    void GetAdjacentPieces()
    {
        foreach (List<PiceDetails> pieceRow in _PieceList)
        {
            foreach (PiceDetails piece in pieceRow)
            {
                if (piece._RowId + 1 == Mathf.Clamp(piece._RowId + 1, 0, GamePlay.Instance.totalRow - 1))
                {
                    if (piece._ColumnId - 1 == Mathf.Clamp(piece._ColumnId - 1, 0, GamePlay.Instance.totalColumn - 1))
                    {
                        piece.initLeftDownAdjacentPiece(_PieceList[piece._RowId + 1][piece._ColumnId - 1]);
                    }
                    if (piece._ColumnId + 1 == Mathf.Clamp(piece._ColumnId + 1, 0, GamePlay.Instance.totalColumn - 1))
                    {
                        piece.initRightDownAdjacentPiece(_PieceList[piece._RowId + 1][piece._ColumnId + 1]);
                    }
                }

                if (piece._RowId - 1 == Mathf.Clamp(piece._RowId - 1, 0, GamePlay.Instance.totalRow - 1))
                {
                    if (piece._ColumnId - 1 == Mathf.Clamp(piece._ColumnId - 1, 0, GamePlay.Instance.totalColumn - 1))
                    {
                        piece.initLeftUpperAdjacentPiece(_PieceList[piece._RowId - 1][piece._ColumnId - 1]);
                    }

                    if (piece._ColumnId + 1 == Mathf.Clamp(piece._ColumnId + 1, 0, GamePlay.Instance.totalColumn - 1))
                    {
                        piece.initRightUpperAdjacentPiece(_PieceList[piece._RowId - 1][piece._ColumnId + 1]);
                    }
                }

                // Column 0 links only rightward and the last column only leftward. With a single
                // column, the clamp test also blocks the rightward link, so no side links are
                // made.
                if (piece._ColumnId == 0)
                {
                    if (piece._ColumnId + 1 == Mathf.Clamp(piece._ColumnId + 1, 0, GamePlay.Instance.totalColumn - 1))
                    {
                        piece.initRightAdjacentPiece(_PieceList[piece._RowId][piece._ColumnId + 1]);
                    }
                }
                else if (piece._ColumnId == GamePlay.Instance.totalColumn - 1)
                {
                    if (piece._ColumnId - 1 == Mathf.Clamp(piece._ColumnId - 1, 0, GamePlay.Instance.totalColumn - 1))
                    {
                        piece.initLeftAdjacentPiece(_PieceList[piece._RowId][piece._ColumnId - 1]);
                    }
                }
                else
                {
                    if (piece._ColumnId - 1 == Mathf.Clamp(piece._ColumnId - 1, 0, GamePlay.Instance.totalColumn - 1))
                    {
                        piece.initLeftAdjacentPiece(_PieceList[piece._RowId][piece._ColumnId - 1]);
                    }

                    if (piece._ColumnId + 1 == Mathf.Clamp(piece._ColumnId + 1, 0, GamePlay.Instance.totalColumn - 1))
                    {
                        piece.initRightAdjacentPiece(_PieceList[piece._RowId][piece._ColumnId + 1]);
                    }
                }

                // Rows follow the same pattern: row 0 links down only, the last row links up only,
                // and the others link both ways.
                if (piece._RowId == 0)
                {
                    if (piece._RowId + 1 == Mathf.Clamp(piece._RowId + 1, 0, GamePlay.Instance.totalRow - 1))
                    {
                        piece.initDownAdjacentPiece(_PieceList[piece._RowId + 1][piece._ColumnId]);
                    }
                }
                else if (piece._RowId == GamePlay.Instance.totalRow - 1)
                {
                    if (piece._RowId - 1 == Mathf.Clamp(piece._RowId - 1, 0, GamePlay.Instance.totalRow - 1))
                    {
                        piece.initUpAdjacentPiece(_PieceList[piece._RowId - 1][piece._ColumnId]);
                    }
                }
                else
                {
                    if (piece._RowId + 1 == Mathf.Clamp(piece._RowId + 1, 0, GamePlay.Instance.totalRow - 1))
                    {
                        piece.initDownAdjacentPiece(_PieceList[piece._RowId + 1][piece._ColumnId]);
                    }

                    if (piece._RowId - 1 == Mathf.Clamp(piece._RowId - 1, 0, GamePlay.Instance.totalRow - 1))
                    {
                        piece.initUpAdjacentPiece(_PieceList[piece._RowId - 1][piece._ColumnId]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the piece's portrait and landscape part to the index of the box whose column and row
    /// ranges both contain it. When boxes overlap, the last matching index wins; with no match, the
    /// field keeps its previous value. For box [0, 2, 0, 1], the piece at column 2, row 1 matches
    /// and column 3 does not.
    /// </summary>
    void ChangePart(PiceDetails pice)
    {
        for (int i = 0; i < GamePlay.Instance.partBoxPortrait.Count; i++)
        {
            if (pice._ColumnId >= GamePlay.Instance.partBoxPortrait[i][0] && pice._ColumnId <= GamePlay.Instance.partBoxPortrait[i][1] && pice._RowId >= GamePlay.Instance.partBoxPortrait[i][2] && pice._RowId <= GamePlay.Instance.partBoxPortrait[i][3])
            {
                pice._PiceBelongsPartPortrait = i;
            }
        }
        for (int i = 0; i < GamePlay.Instance.partBoxLandscape.Count; i++)
        {
            if (pice._ColumnId >= GamePlay.Instance.partBoxLandscape[i][0] && pice._ColumnId <= GamePlay.Instance.partBoxLandscape[i][1] && pice._RowId >= GamePlay.Instance.partBoxLandscape[i][2] && pice._RowId <= GamePlay.Instance.partBoxLandscape[i][3])
            {
                pice._PiceBelongsPartLandscape = i;
            }
        }
    }
}
