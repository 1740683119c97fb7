// The game's two build scenes as the host makes them: objects holding the game's own components.
using LannoLin.Controllers;
using UnityEngine;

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
        }
        Canvas canvas = UICanvas();
        MainScreen main = Screen<MainScreen>(canvas, "MainScreen");
        main.LobbyPanel.AddComponent<NetworkStatics>();
        main.gameObject.AddComponent<com.lannolin.multiplayertest.PlayerNameInputField>();
        Screen<GameCurrency>(canvas, "Coins");
        Screen<GameCurrencyTicket>(canvas, "Tickets");
        Screen<ChestBoxModuleDemo>(canvas, "ChestBoxes");
        StackManager.Instance.PushScreen(Screen<EpisodeScreen>(canvas, "EpisodeScreen").gameObject);
    }

    // Scene 1: the multiplayer match; ReadXml builds the puzzle from the room's settings.
    public static void Match()
    {
        Canvas canvas = UICanvas();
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

    static T Screen<T>(Canvas canvas, string name) where T : Component
    {
        GameObject screen = new GameObject(name, typeof(RectTransform));
        screen.transform.SetParent(canvas.transform, false);
        return screen.AddComponent<T>();
    }
}
