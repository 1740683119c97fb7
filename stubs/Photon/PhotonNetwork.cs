// Stands in for Photon PUN 2 (Photon.Pun.PhotonNetwork) and its server: an in-process server, one player a process;
// every answer reaches the callbacks at the next frame, as the server's reply would.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        static PhotonHandler handler;

        // The client lives on the "PhotonMono" object, as in PUN, so Engine.Reset starts it anew.
        public static LoadBalancingClient NetworkingClient
        {
            get
            {
                if (handler == null)
                {
                    GameObject go = new GameObject("PhotonMono");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    handler = go.AddComponent<PhotonHandler>();
                }
                return handler.Client;
            }
        }

        static List<Room> Rooms { get { return NetworkingClient.Rooms; } }
        public static string GameVersion { get { return NetworkingClient.GameVersion; } set { NetworkingClient.GameVersion = value; } }
        public static bool AutomaticallySyncScene { get { return NetworkingClient.AutomaticallySyncScene; } set { NetworkingClient.AutomaticallySyncScene = value; } }
        public static bool IsConnected { get { return NetworkingClient.IsConnected; } }
        public static bool InLobby { get { return NetworkingClient.InLobby; } }
        public static bool InRoom { get { return CurrentRoom != null; } }
        public static Room CurrentRoom { get { return NetworkingClient.CurrentRoom; } }
        public static Player LocalPlayer { get { return NetworkingClient.LocalPlayer; } }
        public static string NickName { get { return LocalPlayer.NickName; } set { LocalPlayer.NickName = value; } }
        public static bool IsMasterClient { get { return InRoom && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber; } }
        public static Player[] PlayerListOthers { get { return InRoom ? CurrentRoom.Players.Where(p => !p.IsLocal).ToArray() : new Player[0]; } }
        /// <summary>
        /// PUN gives the time synchronized with the server here; this stub gives the local time
        /// since startup, so two processes never agree on it.
        /// </summary>
        public static double Time { get { return IsConnected ? UnityEngine.Time.realtimeSinceStartup : 0d; } }
        public static int CountOfRooms { get { return IsConnected ? Rooms.Count : 0; } }
        public static int CountOfPlayersInRooms { get { return IsConnected ? Rooms.Sum(r => r.PlayerCount) : 0; } }
        /// <summary>
        /// Photon reports every player of the application on the master server; here only the local
        /// player counts.
        /// </summary>
        public static int CountOfPlayersOnMaster { get { return IsConnected && !InRoom ? 1 : 0; } }
        public static int CountOfPlayers { get { return CountOfPlayersInRooms + CountOfPlayersOnMaster; } }

        public static bool ConnectUsingSettings()
        {
            if (IsConnected) return false;
            Send(() =>
            {
                NetworkingClient.IsConnected = true;
                NetworkingClient.CloudRegion = "local";
                Call(c => c.OnConnectedToMaster());
            });
            return true;
        }

        public static void Disconnect()
        {
            if (!IsConnected) return;
            Send(() =>
            {
                bool wasInRoom = InRoom;
                if (wasInRoom) NetworkingClient.Leave();
                NetworkingClient.IsConnected = false;
                NetworkingClient.InLobby = false;
                if (wasInRoom) Call(c => c.OnLeftRoom());
                Call(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        public static bool JoinLobby(TypedLobby typedLobby)
        {
            if (!IsConnected || InRoom) return false;
            Send(() =>
            {
                NetworkingClient.InLobby = true;
                Call(c => c.OnJoinedLobby());
            });
            return true;
        }

        /// <summary>
        /// sqlLobbyFilter and matchingType are ignored, and any custom room property can be
        /// matched, whereas Photon matches only the properties listed for the lobby.
        /// </summary>
        public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter)
        {
            if (!IsConnected || InRoom) return false;
            Send(() =>
            {
                Room room = Rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && r.LobbyName == typedLobby.Name
                    && (r.MaxPlayers == 0 || r.PlayerCount < r.MaxPlayers) && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
                    && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.Keys.All(k => Equals(r.CustomProperties[k], expectedCustomRoomProperties[k]))));
                if (room == null)
                {
                    Call(c => c.OnJoinRandomFailed(32760, "No match found"));
                    return;
                }
                Enter(room);
                Call(c => c.OnJoinedRoom());
            });
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            if (!IsConnected || InRoom) return false;
            Send(() =>
            {
                // No check for a name already in use here; Photon fails such a creation with
                // OnCreateRoomFailed.
                Room room = new Room { Name = roomName ?? Guid.NewGuid().ToString(), MaxPlayers = roomOptions.MaxPlayers, LobbyName = typedLobby.Name };
                Rooms.Add(room);
                Enter(room);
                Call(c => c.OnJoinedRoom());
            });
            return true;
        }

        static void Enter(Room room)
        {
            room.Add(LocalPlayer);
            NetworkingClient.InLobby = false;
            NetworkingClient.CurrentRoom = room;
        }

        public static bool LeaveRoom(bool becomeInactive)
        {
            // becomeInactive is ignored, so the player always leaves for good, while Photon can
            // keep an inactive player in a room that keeps players.
            return NetworkingClient.OpLeaveRoom(becomeInactive);
        }

        public static void LoadLevel(int levelNumber)
        {
            // Only the local scene loads; PUN's LoadLevel also makes the other clients follow when
            // AutomaticallySyncScene is set on the master client.
            SceneManager.LoadScene(levelNumber);
        }

        // Stand-in only: another player joins the local player's room, as a second device would; one
        // that searched another lobby (lobbyName, null for the room's own) is not matched into it.
        public static Player SimulatePlayerEntered(string nickName, string lobbyName = null)
        {
            Player player = new Player { NickName = nickName };
            Send(() =>
            {
                Room room = CurrentRoom;
                if (room == null || !room.IsOpen || (room.MaxPlayers != 0 && room.PlayerCount >= room.MaxPlayers) || (lobbyName != null && lobbyName != room.LobbyName)) return;
                room.Add(player);
                Call(c => c.OnPlayerEnteredRoom(player));
            });
            return player;
        }

        internal static void Send(Action serverReply)
        {
            Engine.Post(serverReply);
        }

        internal static void Call(Action<MonoBehaviourPunCallbacks> callback)
        {
            List<MonoBehaviourPunCallbacks> targets = Engine.AllObjects.SelectMany(go => go.GetComponents<MonoBehaviourPunCallbacks>()).ToList();
            foreach (MonoBehaviourPunCallbacks target in targets)
            {
                if (target != null && target.enabled && target.gameObject.activeInHierarchy) callback(target);
            }
        }
    }

    public class PhotonHandler : MonoBehaviour
    {
        internal LoadBalancingClient Client = new LoadBalancingClient();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
    }
}
