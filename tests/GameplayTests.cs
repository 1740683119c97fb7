/*
 * Drives whole match scenes through the board, the tray, pointer input and the settings panels,
 * with a fresh temp folder as the persistent data path for each test instance. StartMatch resets
 * the engine, sets the screen size, builds the managers and the two screens the match sits on,
 * sets the puzzle count and mode, and lets ReadXml build the board over two frames. Drag and Tap
 * feed synthetic pointer events straight to PointerManager or to the tray's ScrollManager in the
 * order a real touch would produce them, then advance the engine so drops and turns settle.
 * Dispose restores the data path, the AI-player flag and the portrait screen size that StartMatch
 * changes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GameplayTests : IDisposable
{
    // Saved profile files go to a folder of this test's own.
    readonly string keptDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
    /// <summary>
    /// The N format writes the GUID as 32 hex digits without hyphens.
    /// </summary>
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "gameplay-tests-" + Guid.NewGuid().ToString("N"));

    public GameplayTests() => Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", keptDataPath);
        Directory.Delete(dataPath, true);
        // StartMatch sets these statics; resetting them keeps later tests in the process from
        // inheriting the AI flag or a landscape size.
        Constants.isAIPlayer = false;
        Screen.width = 1080;
        Screen.height = 1920;
    }

    // The match scene as the start builds it: the managers, the menu and finder screens on the
    // stack, then ReadXml builds the puzzle from Xmls/35 and starts play.
    static GamePlay StartMatch(int puzzleMode = 0, int width = 1080, int height = 1920)
    {
        // Reset first, so a second StartMatch within one test, as in the comma-culture and
        // 280-piece checks, starts from an empty scene.
        Engine.Reset();
        Screen.width = width;
        Screen.height = height;
        InputController.canInput = true;
        Constants.isAIPlayer = true;
        // The background list starts hidden, so the toggle test's first tap opens it.
        GameplaySettingManager.SetBackgroundStatus(false);
        new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas)).AddComponent<StackManager>();
        new GameObject("UserProfile").AddComponent<UserProfile>();
        new GameObject("GamePlaySounds").AddComponent<GamePlaySounds>();
        // Menu, then finder screen, pushed in that order so the match screens come above them.
        StackManager.Instance.PushScreen(new GameObject("MainScreen"));
        StackManager.Instance.PushScreen(new GameObject("opponentFindScreen"));
        // 35 puzzles, matching the 35 pieces the first test counts in the tray.
        PhotonSingleton<GameController>.Instance.TotalPuzzles = 35;
        // The rotate tests pass 1, where a tap turns a board piece by 90 degrees.
        Singleton<DataManagerScript>.Instance.puzzleMode = puzzleMode;
        new GameObject("ReadXml").AddComponent<ReadXml>();
        // Two frames let ReadXml build the board and set up GamePlay.Instance before it is
        // returned.
        Engine.Run(2);
        return GamePlay.Instance;
    }

    static PointerEventData Pointer(GameObject target, Vector2 position, bool dragging = false)
    {
        // The event and Input.mousePosition both carry the position.
        Input.mousePosition = position;
        PointerEventData e = new PointerEventData(null) { position = position, dragging = dragging };
        // Press and current raycasts both name the target, as if the touch hit it.
        e.pointerPressRaycast.gameObject = target;
        e.pointerCurrentRaycast.gameObject = target;
        return e;
    }

    /// <summary>
    /// Home is the holder's world position plus the piece's layout offset, e.g. holder at (540,
    /// 960) and offset (100, -50) give (640, 910); a drop there fixes the piece.
    /// </summary>
    static Vector2 Home(PiceDetails pice) => (Vector2)GamePlay.Instance.piceHolder.position + pice._DummyPosition;

    // Press, one drag step, release: tray drags reach the tray's ScrollManager, board drags PointerManager.
    static void Drag(PiceDetails pice, Vector2 to)
    {
        PointerManager pointer = Singleton<PointerManager>.Instance;
        ScrollManager tray = GamePlay.Instance.scrlRect.GetComponent<ScrollManager>();
        bool inTray = pice._IsInScroll;
        Vector2 from = pice._TransformPiece.position;
        pointer.OnPointerDown(Pointer(pice._TransformPiece.gameObject, from));
        PointerEventData e = Pointer(pice._TransformPiece.gameObject, to, true);
        // The delta is the whole move, because the drag is a single step.
        e.delta = to - from;
        if (inTray) { tray.OnBeginDrag(e); tray.OnDrag(e); } else { pointer.OnBeginDrag(e); pointer.OnDrag(e); }
        // Pointer up is sent before end drag, with the same event reused for both.
        pointer.OnPointerUp(e);
        if (inTray) tray.OnEndDrag(e); else pointer.OnEndDrag(e);
        // One frame lets the drop's snap or return settle.
        Engine.Run(1);
    }

    static void Tap(PiceDetails pice)
    {
        PointerManager pointer = Singleton<PointerManager>.Instance;
        pointer.OnPointerDown(Pointer(pice._TransformPiece.gameObject, pice._TransformPiece.position));
        pointer.OnPointerUp(Pointer(pice._TransformPiece.gameObject, pice._TransformPiece.position));
        // 0.3 seconds lets the turn finish before the caller reads the angle.
        Engine.RunSeconds(0.3f);
    }

    [Fact]
    public void TrayPieceDroppedOnItsPlaceIsFixedAndFarFromItGoesBack()
    {
        GamePlay gamePlay = StartMatch();
        Assert.Equal(35, gamePlay.scrollContainer.childCount);
        PiceDetails pice = gamePlay.totalPiecesList[9];

        // 300 units to the right is out of snap range, so the piece returns to the tray, which
        // still holds all 35.
        Drag(pice, Home(pice) + new Vector2(300f, 0f));
        Assert.True(pice._IsInScroll && !pice._IsFixed);
        Assert.Same(gamePlay.scrollContainer, pice._TransformPiece.parent);
        Assert.Equal(35, gamePlay.scrollContainer.childCount);

        // (40, -30) is 50 units from home and in range: the piece is fixed, reparented to the
        // board and snapped to its exact layout offset, leaving 34 in the tray.
        Drag(pice, Home(pice) + new Vector2(40f, -30f));
        Assert.True(pice._IsFixed && pice._IsInPieceHolder);
        Assert.Same(gamePlay.piceHolder, pice._TransformPiece.parent);
        Assert.Equal(pice._DummyPosition, (Vector2)pice._TransformPiece.localPosition);
        Assert.Equal(34, gamePlay.scrollContainer.childCount);
        // Nothing stays picked after the drop.
        Assert.Null(Singleton<PointerManager>.Instance.pickObjRectTrans);

        // A device whose decimal separator is a comma reads the layout's dotted positions alike.
        Vector2 home = pice._DummyPosition;
        // Restored in finally so a failing assert does not leave the German culture in place for
        // other tests.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // de-DE uses a comma as its decimal separator; the rebuilt match must still give piece
            // 9 the same home.
            Assert.Equal(home, StartMatch().totalPiecesList[9]._DummyPosition);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void FixingEveryPieceWinsTheMatch()
    {
        GamePlay gamePlay = StartMatch();
        foreach (PiceDetails pice in gamePlay.totalPiecesList)
        {
            // Checked before each drop, so only the last piece may flag the win.
            Assert.False(gamePlay.gameComplete);
            Drag(pice, Home(pice));
        }
        Assert.True(gamePlay.gameComplete);
        Assert.Equal(0, gamePlay.scrollContainer.childCount);
        // The rival is told and the end screen opens with the win counted.
        Assert.Equal(1, Photon.Pun.PhotonNetwork.LocalPlayer.CustomProperties["GameComplete"]);
        GameCompleteScreen end = StackManager.Instance.PeekScreen().GetComponent<GameCompleteScreen>();
        // The counts shown are 1 win for the player and 0 for the rival.
        Assert.Equal(new[] { "Congratulations!", "1", "0" }, new[] { end.txtWinnerMessage.text, end.txtPlayerWins.text, end.txtOtherPlayerWins.text });
    }

    [Fact]
    public void TapTurnsAPieceInRotateModeUntilItIsFixed()
    {
        GamePlay gamePlay = StartMatch(1);
        PiceDetails pice = gamePlay.totalPiecesList[0];
        float angle = pice._TransformPiece.localEulerAngles.z;
        Drag(pice, Home(pice));
        // In rotate mode a piece dropped home while turned is placed but not fixed, and a Shadow_0
        // marker for piece 0 shows on the board.
        Assert.True(pice._IsInPieceHolder && !pice._IsFixed);
        Assert.NotNull(gamePlay.piceHolder.Find("Shadow_0"));

        Tap(pice);
        // Each tap lowers the z angle by 90 degrees.
        Assert.Equal(angle - 90f, pice._TransformPiece.localEulerAngles.z);
        // From 270 the first tap gives 180; the loop then taps to 90 and to 0, where the piece
        // fixes and the loop stops. The local angle trails the real one by one tap and only bounds
        // the loop.
        while (!pice._IsFixed && angle > 0)
        {
            Tap(pice);
            angle -= 90f;
        }
        Assert.True(pice._IsFixed);
        Assert.Equal(0f, pice._TransformPiece.localEulerAngles.z);
        // The shadow marker is removed once the piece is fixed.
        Assert.Null(gamePlay.piceHolder.Find("Shadow_0"));
    }

    [Fact]
    public void ConnectedGroupIsDraggedAndTurnedAsOne()
    {
        GamePlay gamePlay = StartMatch(1);
        PiceDetails first = gamePlay.totalPiecesList[0], second = gamePlay.totalPiecesList[1];
        Drag(first, Home(first));
        Drag(second, Home(second));
        // The piece turned further is tapped down to the other's turn; same turn side by side joins them.
        PiceDetails higher = first._TransformPiece.localEulerAngles.z > second._TransformPiece.localEulerAngles.z ? first : second;
        while (first._TransformPiece.localEulerAngles.z != second._TransformPiece.localEulerAngles.z)
        {
            Tap(higher);
        }
        // Both joined pieces hold the same string of their indices, first_second.
        Assert.Equal("0_1", first._ConnectedPices);
        Assert.Equal("0_1", second._ConnectedPices);

        PointerManager pointer = Singleton<PointerManager>.Instance;
        // Pressing one joined piece moves its partner under a Temp parent, so one drag moves both.
        pointer.OnPointerDown(Pointer(first._TransformPiece.gameObject, Home(first)));
        Assert.Equal("Temp", second._TransformPiece.parent.name);
        PointerEventData e = Pointer(first._TransformPiece.gameObject, Home(first) + new Vector2(0f, 500f), true);
        pointer.OnBeginDrag(e);
        pointer.OnDrag(e);
        // The partner moved the same 500 units.
        Assert.Equal(Home(second) + new Vector2(0f, 500f), (Vector2)second._TransformPiece.position);
        pointer.OnPointerUp(e);
        pointer.OnEndDrag(e);
        Engine.Run(1);
        // After the release the Temp holder is gone and the partner is back home, still joined.
        Assert.Null(gamePlay.piceHolder.Find("Temp"));
        Assert.Equal(Home(second), (Vector2)second._TransformPiece.position);
        Assert.Equal("0_1", second._ConnectedPices);

        float angle = first._TransformPiece.localEulerAngles.z;
        // A tap on one piece turns both, and the partner ends up back under the board holder.
        Tap(first);
        Assert.Equal(angle - 90f, first._TransformPiece.localEulerAngles.z);
        Assert.Equal(angle - 90f, second._TransformPiece.localEulerAngles.z);
        Assert.Same(gamePlay.piceHolder, second._TransformPiece.parent);
    }

    [Fact]
    public void LandscapeTrayPressPicksTheNearerPiece()
    {
        // 1920 by 1080 makes the screen landscape.
        GamePlay gamePlay = StartMatch(0, 1920, 1080);
        RectTransform tray = gamePlay.scrollContainer;
        Transform near = tray.GetChild(10);
        // Between tray pieces 10 and 11, 50 below piece 10.
        Vector2 at = (Vector2)near.position - new Vector2(0f, 50f);
        // The press lands on the tray itself rather than on a piece, so PointerManager must pick a
        // piece by distance.
        Singleton<PointerManager>.Instance.OnPointerDown(Pointer(gamePlay.scrlRect.gameObject, at));
        Assert.Same(near, Singleton<PointerManager>.Instance.pickObjRectTrans);
    }

    static GameObject OpenBackgroundList(GamePlay gamePlay)
    {
        // GetComponentsInChildren skips inactive objects by default, so the settings panel is
        // activated first.
        gamePlay.SettingsPanel.SetActive(true);
        gamePlay.SettingsPanel.GetComponentsInChildren<BackgroundButton>()[0].btn.onClick.Invoke();
        // Rows are children of ScrollArea; the order check skips the first child, so rows start at
        // index 1.
        return gamePlay.BackgroundPanal.transform.Find("ScrollArea").gameObject;
    }

    /// <summary>
    /// Rows are named bg_ plus the id and carry a Button.
    /// </summary>
    static void Choose(GameObject list, string row) => list.transform.Find(row).GetComponent<Button>().onClick.Invoke();

    /// <summary>
    /// Profile ids are bare numbers, so row bg_4 maps to id 4.
    /// </summary>
    static GamePlayBackgroundDetails Background(string id) => UserProfile.Instance.BGDetails.Find(o => o.backgroundId == id);

    [Fact]
    public void BackgroundsAreListedChosenAndBought()
    {
        GamePlay gamePlay = StartMatch();
        // 300 coins and 10 tickets buy bg_4 for 100 coins and bg_6 for 5 tickets, but leave too
        // few coins for bg_5.
        UserProfile.ResetCoins(300);
        UserProfile.ResetTickets(10);
        GameObject list = OpenBackgroundList(gamePlay);
        Assert.True(gamePlay.BackgroundPanal.activeSelf);
        // Owned first, then coin and ticket ones cheapest first; the VIP one has no row.
        Assert.Equal(new[] { "bg_1", "bg_2", "bg_4", "bg_3", "bg_5", "bg_6", "bg_7" },
            list.transform.Cast<Transform>().Skip(1).Select(t => t.name).ToArray());

        // An owned background is only switched to: it is saved under GamePlayBackGround and marked
        // in use, and bg_1 is cleared.
        Choose(list, "bg_2");
        Assert.Equal("bg_2", PlayerPrefs.GetString("GamePlayBackGround"));
        Assert.True(Background("2").isBackgroundInUse);
        Assert.False(Background("1").isBackgroundInUse);

        // Buying deducts the price, unlocks the background, puts it in use and shows the common
        // success screen.
        Choose(list, "bg_4");
        Assert.Equal(200, UserProfile.CoinBalance);
        Assert.True(Background("4").isBackgroundUnlocked && Background("4").isBackgroundInUse);
        Assert.Equal("Purchase-Successful-Common", StackManager.Instance.PeekScreen().name);

        Choose(list, "bg_6");
        Assert.Equal(5, UserProfile.TicketBalance);
        Assert.True(Background("6").isBackgroundUnlocked);
        // Buying bg_6 moved the in-use mark off bg_4.
        Assert.False(Background("4").isBackgroundInUse);

        // With too few coins the balance is unchanged and the coin shop opens, flagged as coming
        // from a shortage.
        Choose(list, "bg_5");
        Assert.Equal(200, UserProfile.CoinBalance);
        Assert.False(Background("5").isBackgroundUnlocked);
        Assert.True(StackManager.Instance.PeekScreen().GetComponent<ShopScreenCoins>().isFromNotEnoughCoins);

        // Piece mode shows a passing notice instead; once it has gone, the next too-dear pick shows one again.
        Singleton<DataManagerScript>.Instance.thisGameMode = GameMode.PieceBase;
        // Back at 300 coins, still too few for bg_3 or bg_5.
        UserProfile.ResetCoins(300);
        Choose(list, "bg_3");
        Assert.True(GameObject.Find("NotEnougCurrencyhNotification").GetComponent<NotEnougCurrencyhNotification>().isFromPurchase);
        // The notice is gone after about two seconds.
        Engine.RunSeconds(2.1f);
        Assert.Null(GameObject.Find("NotEnougCurrencyhNotification"));
        Choose(list, "bg_5");
        Assert.True(GameObject.Find("NotEnougCurrencyhNotification").GetComponent<NotEnougCurrencyhNotification>().isFromCoins);
    }

    [Fact]
    public void ChoosingABackgroundClearsTheOneInUseWhenVipIsListed()
    {
        GamePlay gamePlay = StartMatch();
        // With subscriptions available the VIP row is listed; choosing bg_2 after bg_7 must still
        // clear bg_7's in-use mark.
        SubscriptionController.Instance.isSubscriptionAvailable = true;
        UserProfile.ResetTickets(20);
        GameObject list = OpenBackgroundList(gamePlay);
        Choose(list, "bg_7");
        Choose(list, "bg_2");
        Assert.False(Background("7").isBackgroundInUse);
    }

    [Fact]
    public void BackgroundChosenAfterTheProfileReloadsIsTheProfiles()
    {
        GamePlay gamePlay = StartMatch();
        GameObject list = OpenBackgroundList(gamePlay);
        // The profile reloads its backgrounds from XML while the panel is hidden; the rows must
        // then act on the reloaded entries that Background reads.
        gamePlay.BackgroundPanal.SetActive(false);
        UserProfile.Instance.GetBackgroundDataFromXml();
        gamePlay.BackgroundPanal.SetActive(true);
        Choose(list, "bg_2");
        Assert.True(Background("2").isBackgroundInUse);
    }

    [Fact]
    public void BackgroundButtonTogglesTheBackgroundList()
    {
        GamePlay gamePlay = StartMatch();
        gamePlay.SettingsPanel.SetActive(true);
        Button button = gamePlay.SettingsPanel.GetComponentsInChildren<BackgroundButton>()[0].btn;
        button.onClick.Invoke();
        // One tap sets the flag, shows the panel and sets the animator's open bool.
        Assert.True(GameplaySettingManager.isBackgroundEnabled);
        Assert.True(gamePlay.BackgroundPanal.activeSelf);
        Assert.True(gamePlay.BackgroundPanal.transform.Find("ScrollArea").GetComponent<Animator>().GetBool("BackgroundAnimP"));

        // 0.6 seconds lets the opening animation finish before the closing tap; the panel is
        // hidden once the closing one has run.
        Engine.RunSeconds(0.6f);
        button.onClick.Invoke();
        Assert.False(GameplaySettingManager.isBackgroundEnabled);
        Engine.RunSeconds(0.6f);
        Assert.False(gamePlay.BackgroundPanal.activeSelf);

        // The settings panel closes and opens again: one tap still toggles once.
        gamePlay.SettingsPanel.SetActive(false);
        gamePlay.SettingsPanel.SetActive(true);
        button.onClick.Invoke();
        Assert.True(GameplaySettingManager.isBackgroundEnabled);
    }

    [Fact]
    public void HintOverlayComesAfterAQuietSpellAndATapDismissesIt()
    {
        GamePlay gamePlay = StartMatch();
        // The true argument includes inactive children, because the overlay starts hidden.
        helpObject help = gamePlay.GetComponentsInChildren<helpObject>(true)[0];
        Assert.False(help.gameObject.activeSelf);
        // HintDelay seconds without input bring up the overlay.
        Engine.RunSeconds(GamePlay.HintDelay + 0.1f);
        Assert.True(help.gameObject.activeSelf && gamePlay.isHelpShow);

        // Orientation is held while the overlay shows, and follows the screen again once dismissed.
        Screen.width = 1920;
        Screen.height = 1080;
        Engine.Run(1);
        Assert.Equal(ScreenOrientation.Portrait, OrientationDetector.Instance.currentOrientation);
        help.OnPointerDown(Pointer(help.gameObject, Vector2.zero));
        Assert.False(gamePlay.isHelpShow || help.gameObject.activeSelf);
        Assert.Equal(ScreenOrientation.LandscapeLeft, OrientationDetector.Instance.currentOrientation);
    }

    [Fact]
    public void BoardBorderShowsInPortraitFor35PiecesAndInLandscapeFor280()
    {
        GamePlay gamePlay = StartMatch();
        Image border = gamePlay.GetComponentsInChildren<setBevelBorder>()[0].GetComponent<Image>();
        // With 35 pieces the border is off at start and stays off in landscape; it turns on only
        // after the screen returns to portrait.
        Assert.False(border.enabled);
        Screen.width = 1920;
        Screen.height = 1080;
        Engine.Run(1);
        Assert.False(border.enabled);
        Screen.width = 1080;
        Screen.height = 1920;
        Engine.Run(1);
        Assert.True(border.enabled);

        // A 280-piece board turned to landscape shows its landscape border.
        gamePlay = StartMatch();
        // puzzleSelect is set after the match is built and before the turn to landscape.
        Singleton<DataManagerScript>.Instance.puzzleSelect = 280;
        border = gamePlay.GetComponentsInChildren<setBevelBorder>()[0].GetComponent<Image>();
        Screen.width = 1920;
        Screen.height = 1080;
        Engine.Run(1);
        Assert.True(border.enabled);
    }
}
