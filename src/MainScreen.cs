/*
 * Drives the multiplayer start and lobby panels from the network manager's static Photon response
 * event. The handler is subscribed in OnEnable and removed in OnDisable. Enabling the screen
 * resets the game controller, and it connects to Photon if the client is not already connected.
 * When a room is joined or another player arrives, the master client closes the room, publishes
 * the start time and puzzle settings as room properties, and loads scene 1 after one second. The
 * public methods are UI callbacks that choose the lobby, the player level and the game mode on the
 * network manager.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

public class MainScreen : MonoBehaviour
{
    public GameObject StartPanel;
    public GameObject LobbyPanel;
    public Text progressLabel;
    [SerializeField] GameObject btnLeaveRoom;
    void OnEnable()
    {
        NetworkManager.OnPhotonResponse += NetworkManager_OnPhotonResponse;
        PhotonSingleton<GameController>.Instance.ResetForNewMatch();
        LobbyPanel.SetActive(false);
        btnLeaveRoom.SetActive(false);
        // While not connected, the start panel stays hidden until the OnConnectedToMaster response
        // shows it.
        if (!PhotonNetwork.IsConnected)
        {
            progressLabel.text = "Connecting...";
            PhotonNetwork.GameVersion = PhotonSingleton<NetworkManager>.Instance._gameVersion;
            PhotonNetwork.ConnectUsingSettings();
            StartPanel.SetActive(false);
        }
        else
        {
            progressLabel.text = string.Empty;
            StartPanel.SetActive(true);
        }
    }

    void OnDisable()
    {
        // Removing the handler here pairs with the subscription in OnEnable, so a disabled screen
        // gets no responses and repeated enables do not stack handlers.
        NetworkManager.OnPhotonResponse -= NetworkManager_OnPhotonResponse;
        progressLabel.text = string.Empty;
        StartPanel.SetActive(false);
    }

    private void NetworkManager_OnPhotonResponse(NetworkManager.PhotonResponses obj)
    {
        switch (obj)
        {
            case NetworkManager.PhotonResponses.OnConnectedToMaster:
                progressLabel.text = string.Empty;
                StartPanel.SetActive(true);
                break;
            case NetworkManager.PhotonResponses.OnDisconnectedFromPhoton:
                progressLabel.text = string.Empty;
                StartPanel.SetActive(true);
                LobbyPanel.SetActive(false);
                break;
            case NetworkManager.PhotonResponses.OnJoinedLobby:
                progressLabel.text = string.Empty;
                btnLeaveRoom.SetActive(false);
                StartPanel.SetActive(false);
                LobbyPanel.SetActive(true);
                break;
            case NetworkManager.PhotonResponses.OnJoinedRoom:
            case NetworkManager.PhotonResponses.OnPhotonPlayerConnected:
                UserProfile.Instance.SetGamePuzzleImage();
                StartCoroutine(SetRoomLoadTime());
                break;
        }
    }

    IEnumerator SetRoomLoadTime()
    {
        // Only the master client sets up the room; other clients just run the puzzle image call
        // before this coroutine.
        if (PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.CurrentRoom.IsOpen = false;
            // Waits frame by frame until Photon's time is above almost zero, so StartTime is based
            // on a real server time.
            while (PhotonNetwork.Time < 0.0001f)
            {
                yield return 0;
            }
            Room curRoom = PhotonNetwork.CurrentRoom;
            ExitGames.Client.Photon.Hashtable mOutgoingHashtable = new ExitGames.Client.Photon.Hashtable();
            // StartTime is the current Photon time plus the network manager's countdown.
            mOutgoingHashtable.Add("StartTime", PhotonNetwork.Time + PhotonSingleton<NetworkManager>.Instance.GamePlayCountdown);
            mOutgoingHashtable.Add("PieceFilp", UserProfile.Instance.PieceFilp);
            mOutgoingHashtable.Add("PuzzleImageName", UserProfile.Instance.PuzzleImageName);
            curRoom.SetCustomProperties(mOutgoingHashtable);

            Invoke("LoadGamePlay", 1.0f);
        }
    }

    void LoadGamePlay()
    {
        PhotonNetwork.LoadLevel(1);
    }

    public void ConnetLobby()
    {
        StartPanel.SetActive(false);
        PhotonSingleton<NetworkManager>.Instance.ConnectServer();
    }

    public void Connect(string lobby)
    {
        progressLabel.text = "Connecting to server...";
        LobbyPanel.SetActive(false);
        PhotonSingleton<NetworkManager>.Instance.RoomType = lobby;

        PhotonSingleton<NetworkManager>.Instance.JoinRoom(false);
        // The lobby string sets the puzzle count: "0" gives 35, "1" gives 70, "2" gives 140 and
        // any other value gives 176.
        if (lobby == "0") { PhotonSingleton<GameController>.Instance.TotalPuzzles = 35; }
        else if (lobby == "1") { PhotonSingleton<GameController>.Instance.TotalPuzzles = 70; }
        else if (lobby == "2") { PhotonSingleton<GameController>.Instance.TotalPuzzles = 140; }
        else { PhotonSingleton<GameController>.Instance.TotalPuzzles = 176; }
    }

    public void Disconnect()
    {
        PhotonNetwork.Disconnect();
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom(true);
    }

    public void OnDropdownValueChange(int level)
    {
        // Dropdown index 0 is mapped to 1, so UserLevel is never 0.
        if (level == 0)
            level = 1;
        PhotonSingleton<NetworkManager>.Instance.UserLevel = level;
    }

    public void OnGameModeDropdownValueChange(int index)
    {
        // Index 0 selects time-based play and index 1 selects piece-based play; any other index
        // leaves the mode unchanged.
        if (index == 0)
        {
            PhotonSingleton<NetworkManager>.Instance.SetCurrentMode(GameMode.TimeBase);
        }
        else if (index == 1)
        {
            PhotonSingleton<NetworkManager>.Instance.SetCurrentMode(GameMode.PieceBase);
        }
    }
}
