/*
 * Tests of the online match flow on the simulated Photon network. StartGame registers builders for
 * the menu scene and the match scene, then loads the menu. The static fields keep the current
 * MainScreen and scene index, because each scene load builds new objects. JoinLobby connects and
 * enters the lobby. PlayMatch joins or creates a room for a lobby choice, brings in a simulated
 * rival and lets the master start. RivalFinishes ends a board from the rival's side.
 */
using System.Linq;
using com.lannolin.multiplayertest;
using ExitGames.Client.Photon;
using LannoLin.Controllers;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MultiplayerTests
{
    /// <summary>
    /// Replaced each time scene 0 is built, so after a return to the menu it points at the new
    /// screen.
    /// </summary>
    static MainScreen menu;
    /// <summary>
    /// Set by the builders, so tests can tell which scene is loaded.
    /// </summary>
    static int scene;

    // The two scenes as the start registers them: 0 the menu, 1 the match MainScreen loads.
    static void StartGame()
    {
        Engine.Reset();
        Engine.RegisterScene(0, "MainMenu", () =>
        {
            scene = 0;
            // The profile is made only once, so values such as MatchPlayed carry across returns to
            // the menu.
            if (UserProfile.Instance == null)
            {
                new GameObject("UserProfile").AddComponent<UserProfile>();
            }
            menu = new GameObject("MainScreen").AddComponent<MainScreen>();
            menu.LobbyPanel.AddComponent<NetworkStatics>();
        });
        Engine.RegisterScene(1, "MultiPlayer", () =>
        {
            scene = 1;
            new GameObject("GamePlaySounds").AddComponent<GamePlaySounds>();
            StackManager stack = new GameObject("UIManager").AddComponent<StackManager>();
            stack.SpawnUIScreen("EpisodeScreen", false);
            stack.SpawnUIScreen("opponentFindScreen", false, true);
            new GameObject("ReadXml").AddComponent<ReadXml>();
        });
        SceneManager.LoadScene(0);
    }

    static void JoinLobby()
    {
        StartGame();
        // Two steps to connect, then two after ConnetLobby to enter the lobby.
        Engine.Run(2);
        menu.ConnetLobby();
        Engine.Run(2);
    }

    // Joins a room of the lobby choice; the rival's device enters and the master starts the match.
    static Player PlayMatch(string lobby)
    {
        menu.Connect(lobby);
        Engine.Run(3);
        Player rival = PhotonNetwork.SimulatePlayerEntered("Rival");
        Engine.RunSeconds(1.5f);
        return rival;
    }

    [Fact]
    public void ConnectsAndShowsTheStartPanel()
    {
        StartGame();
        // Before the first step the label reads "Connecting..." and the start panel is hidden.
        Assert.Equal("Connecting...", menu.progressLabel.text);
        Assert.False(menu.StartPanel.activeSelf);
        Engine.Run(2);
        Assert.True(PhotonNetwork.IsConnected);
        Assert.Equal("1", PhotonNetwork.GameVersion);
        Assert.Equal("", menu.progressLabel.text);
        Assert.True(menu.StartPanel.activeSelf);
        Assert.False(menu.LobbyPanel.activeSelf);

        menu.ConnetLobby();
        Engine.Run(2);
        Assert.True(PhotonNetwork.InLobby);
        Assert.False(menu.StartPanel.activeSelf);
        Assert.True(menu.LobbyPanel.activeSelf);
    }

    [Fact]
    public void EachLobbyChoiceStartsAMatchOfItsSize()
    {
        string[] lobbies = { "0", "1", "2", "3" };
        // Lobby "0" to "3" give matches of 35, 70, 140 and 176 pieces. Row count times column
        // count equals the same size.
        int[] sizes = { 35, 70, 140, 176 };
        for (int i = 0; i < lobbies.Length; i++)
        {
            // Each choice starts again from a fresh engine and lobby.
            JoinLobby();
            menu.Connect(lobbies[i]);
            Engine.Run(3);
            // No room was open, so this player made one and waits in it as master.
            Assert.True(PhotonNetwork.IsMasterClient);
            Assert.True(PhotonNetwork.CurrentRoom.IsOpen);
            Assert.Equal(0, scene);
            PhotonNetwork.SimulatePlayerEntered("Rival");
            Engine.Run(3);
            Room room = PhotonNetwork.CurrentRoom;
            // The room closes once the rival enters.
            Assert.False(room.IsOpen);
            Assert.Equal(sizes[i], PhotonSingleton<GameController>.Instance.TotalPuzzles);
            // The master publishes a start time between 4.8 and 5.0 s ahead of network time.
            Assert.InRange((double)room.CustomProperties["StartTime"] - PhotonNetwork.Time, 4.8, 5.0);
            Assert.Equal(UserProfile.Instance.PieceFilp, room.CustomProperties["PieceFilp"]);
            Assert.Equal(UserProfile.Instance.PuzzleImageName, room.CustomProperties["PuzzleImageName"]);
            Assert.True(PhotonSingleton<GameController>.Instance.isOtherPlayerConnected);
            Engine.RunSeconds(1.1f);
            // 1.1 s later the match scene is loaded.
            Assert.Equal(1, scene);
            Assert.Equal(sizes[i], GamePlay.Instance.totalRow * GamePlay.Instance.totalColumn);
        }
    }

    [Fact]
    public void ReadXmlBuildsThePuzzleAndOpensIt()
    {
        JoinLobby();
        int played = UserProfile.Instance.userData.MatchPlayed;
        PlayMatch("1");
        Engine.Run(2);
        GamePlay game = GamePlay.Instance;
        Assert.Equal(7, game.totalRow);
        // Lobby "1" gives a 7 by 10 board of 70 pieces.
        Assert.Equal(10, game.totalColumn);
        Assert.Equal(70, game.totalPiecesList.Count);
        Assert.Equal(2, game.partBoxPortrait.Count);
        Assert.Same(game.gameObject, StackManager.Instance.PeekScreen());
        // Every cell holds one piece, each linked to its neighbours on the grid.
        Assert.Equal(70, game.totalPiecesList.Select(p => p._RowId * 10 + p._ColumnId).Distinct().Count());
        PiceDetails corner = game.totalPiecesList.First(p => p._RowId == 0 && p._ColumnId == 0);
        Assert.Equal(3, corner._AllAdjacentPieces.Count);
        Assert.Equal(played + 1, UserProfile.Instance.userData.MatchPlayed);
        // The rival's profile, as received, shows one match played.
        Assert.Equal(1, PhotonSingleton<GameController>.Instance.otherPlayerProfileData.MatchPlayed);
        Assert.False(Singleton<DataManagerScript>.Instance.LoadingScreen.activeSelf);
    }

    [Fact]
    public void LeavesTheRoomAndDisconnects()
    {
        JoinLobby();
        menu.Connect("0");
        Engine.Run(3);
        Assert.True(PhotonNetwork.InRoom);
        menu.LeaveRoom();
        Engine.Run(2);
        Assert.False(PhotonNetwork.InRoom);
        Assert.Equal(0, PhotonNetwork.CountOfRooms);
        Assert.True(menu.StartPanel.activeSelf);
        menu.Disconnect();
        Engine.Run(2);
        Assert.False(PhotonNetwork.IsConnected);
        Assert.True(menu.StartPanel.activeSelf);
        Assert.False(menu.LobbyPanel.activeSelf);
    }

    [Fact]
    public void LevelAndModeComeFromTheDropdownsAndChooseTheRival()
    {
        JoinLobby();
        NetworkManager network = PhotonSingleton<NetworkManager>.Instance;
        menu.OnDropdownValueChange(0);
        // Dropdown index 0 gives level 1, and index 3 gives level 3.
        Assert.Equal(1, network.UserLevel);
        menu.OnDropdownValueChange(3);
        Assert.Equal(3, network.UserLevel);
        menu.OnGameModeDropdownValueChange(1);
        Assert.Equal(GameMode.PieceBase, network.UserGameMode);
        menu.OnGameModeDropdownValueChange(2);
        // Indexes 1 and 2 both give PieceBase, and 0 gives TimeBase.
        Assert.Equal(GameMode.PieceBase, network.UserGameMode);
        menu.OnGameModeDropdownValueChange(0);
        Assert.Equal(GameMode.TimeBase, network.UserGameMode);
        // A player who searched another level is not matched into this player's room.
        menu.Connect("0");
        Engine.Run(3);
        // The second argument gives the rival's lobby, mode and level. A level 1 search stays out,
        // and the level 3 one joins.
        PhotonNetwork.SimulatePlayerEntered("Other", "0_TimeBase_1");
        Engine.Run(2);
        Assert.Equal(1, PhotonNetwork.CurrentRoom.PlayerCount);
        PhotonNetwork.SimulatePlayerEntered("Rival", "0_TimeBase_3");
        Engine.Run(2);
        Assert.Equal(2, PhotonNetwork.CurrentRoom.PlayerCount);
    }

    [Fact]
    public void PlayerNameIsKeptAndSentAsNickName()
    {
        StartGame();
        PlayerPrefs.SetString("PlayerName", "Ann");
        GameObject nameField = new GameObject("PlayerName");
        InputField field = nameField.AddComponent<InputField>();
        PlayerNameInputField name = nameField.AddComponent<PlayerNameInputField>();
        Engine.Run(1);
        Assert.Equal("Ann", field.text);
        Assert.Equal("Ann", PhotonNetwork.NickName);
        name.SetPlayerName("Bea");
        // The nick name gets a trailing space, while the saved preference keeps the name as typed.
        Assert.Equal("Bea ", PhotonNetwork.NickName);
        Assert.Equal("Bea", PlayerPrefs.GetString("PlayerName"));
    }

    [Fact]
    public void LobbyShowsTheServerCounts()
    {
        JoinLobby();
        NetworkStatics stats = menu.LobbyPanel.GetComponent<NetworkStatics>();
        Engine.Run(1);
        // Alone in the lobby: one user online and waiting, no rooms, region "Server: local".
        Assert.Equal(new[] { "1", "0", "1", "0", "Server: local" },
            new[] { stats.txtOnlineUsers.text, stats.txtLiveRooms.text, stats.txtWaitingUsers.text, stats.txtPlayingUsers.text, stats.txtUserRegion.text });
        menu.Connect("2");
        Engine.Run(3);
        PhotonNetwork.SimulatePlayerEntered("Rival");
        Engine.Run(2);
        // The panel is shown again so the counts refresh after the match began.
        menu.LobbyPanel.SetActive(true);
        Engine.Run(1);
        Assert.Equal(new[] { "2", "1", "0", "2" },
            new[] { stats.txtOnlineUsers.text, stats.txtLiveRooms.text, stats.txtWaitingUsers.text, stats.txtPlayingUsers.text });
    }

    // The rival's finish, as its client sends it, ends this board and opens the end screen.
    static GameCompleteScreen RivalFinishes(Player rival, int wins)
    {
        // The rival sets its win count under "GameComplete". This ends this player's board too.
        rival.SetCustomProperties(new Hashtable { { "GameComplete", wins } });
        Engine.Run(2);
        Assert.True(GamePlay.Instance.gameComplete);
        return StackManager.Instance.PeekScreen().GetComponent<GameCompleteScreen>();
    }

    [Fact]
    public void RivalFinishesFirstThenRematchKeepsTheWinsThenLeave()
    {
        JoinLobby();
        int played = UserProfile.Instance.userData.MatchPlayed;
        Player rival = PlayMatch("0");
        Engine.Run(2);
        GameCompleteScreen end = RivalFinishes(rival, 1);
        // The rival finished first: 0 wins against 1, with the rival's nick name shown.
        Assert.Equal(new[] { "You lost!", "0", "1", "Rival" }, new[] { end.txtWinnerMessage.text, end.txtPlayerWins.text, end.txtOtherPlayerWins.text, end.txtOtherPlayerName.text });
        Assert.True(end.BtnRematch.activeSelf);
        end.OnRematchClick();
        // Asking for a rematch shows this player's message and hides the button.
        Assert.Equal("Let's play again!", end.txtPlayerResponse.text);
        Assert.False(end.BtnRematch.activeSelf);
        rival.SetCustomProperties(new Hashtable { { "RematchMessage", "Let's play again!" } });
        Engine.Run(4);
        // Both asked: the master publishes the next puzzle and the match loads again.
        Assert.True(end == null);
        Engine.Run(2);
        // Both matches count, so MatchPlayed rose by two.
        Assert.Equal(played + 2, UserProfile.Instance.userData.MatchPlayed);
        Assert.Equal(1, scene);

        end = RivalFinishes(rival, 2);
        // The wins carry over into the rematch, so the rival's count is now 2.
        Assert.Equal("2", end.txtOtherPlayerWins.text);
        end.OnLeaveGameClick();
        Engine.Run(3);
        // Leaving returns to the menu scene, out of the room and back on the start panel.
        Assert.Equal(0, scene);
        Assert.False(PhotonNetwork.InRoom);
        Assert.True(menu.StartPanel.activeSelf);
    }
}
