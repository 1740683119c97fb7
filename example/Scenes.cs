// The game's two build scenes as the host makes them: objects holding the game's own components.
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

static class Scenes
{
    // Scene 0: the managers (kept across loads, made once) and the menu's screens.
    public static void Menu()
    {
        if (UserProfile.Instance == null)
        {
            GameObject managers = new GameObject("Managers");
            Object.DontDestroyOnLoad(managers);
            managers.AddComponent<UserProfile>();
            managers.AddComponent<DataBaseManager>();
            managers.AddComponent<DiscoveryScreenManager>();
            managers.AddComponent<InAppDataManager>();
            managers.AddComponent<appsFlyerManager>();
            managers.AddComponent<FirebaseController>();
            managers.AddComponent<Messaging>();
            managers.AddComponent<SessionManager>();
            managers.AddComponent<OrientationDetector>();
            managers.AddComponent<ChestBoxController>();
            managers.AddComponent<GameUIController>();
            managers.AddComponent<AdvertIdController>();
        }
        Canvas canvas = UICanvas();
        MainScreen main = Screen<MainScreen>(canvas, "MainScreen");
        main.LobbyPanel.AddComponent<NetworkStatics>();
        // The name field's InputField hands each edit to SetPlayerName, as the scene wires it.
        var playerName = main.gameObject.AddComponent<com.lannolin.multiplayertest.PlayerNameInputField>();
        playerName.GetComponent<InputField>().onValueChanged.AddListener(playerName.SetPlayerName);
        Screen<GameCurrency>(canvas, "Coins");
        Screen<GameCurrencyTicket>(canvas, "Tickets");
        Screen<ChestBoxModuleDemo>(canvas, "ChestBoxes");
        // Two labels as the menu scene sets them up: a formatted uGUI text and a 3D balloon text.
        Locale_FormattedText coins = Screen<Text>(canvas, "CoinsLabel").gameObject.AddComponent<Locale_FormattedText>();
        coins.txtID = "txt_coins";
        coins.key = "###";
        coins.value = "50";
        GameObject balloon = Screen<TextMesh>(canvas, "PlayBalloon").gameObject;
        balloon.SetActive(false);
        balloon.AddComponent<LocaleText_Balloon>().TxtID = "txt_play";
        balloon.SetActive(true);
        StackManager.Instance.PushScreen(Screen<EpisodeScreen>(canvas, "EpisodeScreen").gameObject);
        Screen<DiscoveryScreen>(canvas, "DiscoveryScreen");
        // The All-puzzles grid over the discovery screen; its tile template holds the parts the grid finds by name.
        ALLPuzzleScreen all = Screen<ALLPuzzleScreen>(canvas, "ALLPuzzleScreen");
        GameObject tile = Screen<ALLPuzzleContent>(all, "AllPuzzleContent").Template.gameObject;
        tile.SetActive(false);
        tile.AddComponent<AllPuzzleCheckobjVisible>();
        tile.AddComponent<ImageDetails>();
        foreach (string part in new[] { "txt-image-name", "img_photo", "Img-bg" })
        {
            GameObject child = new GameObject(part, typeof(RectTransform), part.StartsWith("txt") ? typeof(Text) : typeof(Image));
            child.transform.SetParent(tile.transform, false);
            child.SetActive(part != "img_photo");
        }
        StackManager.Instance.PushScreen(all.gameObject);
    }

    // Scene 1: the multiplayer match; ReadXml builds the puzzle from the room's settings.
    public static void Match()
    {
        Canvas canvas = UICanvas();
        // The scene hands in its own background for the board, so the board goes with the scene.
        Singleton<DataManagerScript>.Instance.backGround = canvas.transform;
        Screen<GamePlaySounds>(canvas, "GamePlaySounds");
        StackManager.Instance.SpawnUIScreen("EpisodeScreen", false);
        StackManager.Instance.SpawnUIScreen("opponentFindScreen", false, true);
        Screen<ReadXml>(canvas, "ReadXml");
    }

    static Canvas UICanvas()
    {
        GameObject canvas = new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas));
        canvas.AddComponent<StackManager>();
        return canvas.GetComponent<Canvas>();
    }

    static T Screen<T>(Component parent, string name) where T : Component
    {
        GameObject screen = new GameObject(name, typeof(RectTransform));
        screen.transform.SetParent(parent.transform, false);
        return screen.AddComponent<T>();
    }
}
