using System;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

/// <summary>
/// Photon connection and matchmaking. Passes the Photon callbacks on to the screens as
/// PhotonResponses. Players meet only in a room of the same room type, game mode and level.
/// </summary>
public class NetworkManager : PhotonSingleton<NetworkManager>
{
    public enum PhotonResponses
    {
        OnConnectedToMaster,
        OnDisconnectedFromPhoton,
        OnJoinedLobby,
        OnJoinedRoom,
        OnPhotonPlayerConnected,
        OnRoomLeft,
        OnPhotonPlayerDisconnected
    }

    public static event Action<PhotonResponses> OnPhotonResponse;

    public string _gameVersion = "1";
    public float GamePlayCountdown = 5f;
    public byte MaxPlayersPerRoom = 2;
    public string RoomType = "0";
    public int UserLevel = 1;
    public GameMode UserGameMode = GameMode.TimeBase;

    public void ConnectServer()
    {
        if (PhotonNetwork.IsConnected)
        {
            PhotonNetwork.JoinLobby(TypedLobby.Default);
        }
        else
        {
            PhotonNetwork.GameVersion = _gameVersion;
            PhotonNetwork.ConnectUsingSettings();
        }
    }

    public void SetCurrentMode(GameMode mode)
    {
        UserGameMode = mode;
    }

    /// <summary>
    /// Joins an open room of the chosen room type, mode and level; when none is open, one is made.
    /// </summary>
    public void JoinRoom(bool createNew)
    {
        PhotonNetwork.AutomaticallySyncScene = true;
        if (createNew)
        {
            CreateRoom();
        }
        else
        {
            PhotonNetwork.JoinRandomRoom(null, MaxPlayersPerRoom, MatchmakingMode.FillRoom, RoomLobby(), null);
        }
    }

    TypedLobby RoomLobby()
    {
        return new TypedLobby(RoomType + "_" + UserGameMode + "_" + UserLevel, LobbyType.Default);
    }

    void CreateRoom()
    {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = MaxPlayersPerRoom;
        PhotonNetwork.CreateRoom(null, roomOptions, RoomLobby());
    }

    void SendResponse(PhotonResponses response)
    {
        if (OnPhotonResponse != null)
        {
            OnPhotonResponse(response);
        }
    }

    public override void OnConnectedToMaster()
    {
        SendResponse(PhotonResponses.OnConnectedToMaster);
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        SendResponse(PhotonResponses.OnDisconnectedFromPhoton);
    }

    public override void OnJoinedLobby()
    {
        SendResponse(PhotonResponses.OnJoinedLobby);
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        CreateRoom();
    }

    public override void OnJoinedRoom()
    {
        // A room just made holds only this player, who waits for OnPhotonPlayerConnected; a
        // joiner that fills the room starts at once.
        if (PhotonNetwork.CurrentRoom.PlayerCount == PhotonNetwork.CurrentRoom.MaxPlayers)
        {
            SendResponse(PhotonResponses.OnJoinedRoom);
        }
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        SendResponse(PhotonResponses.OnPhotonPlayerConnected);
    }

    public override void OnLeftRoom()
    {
        SendResponse(PhotonResponses.OnRoomLeft);
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        SendResponse(PhotonResponses.OnPhotonPlayerDisconnected);
    }
}
