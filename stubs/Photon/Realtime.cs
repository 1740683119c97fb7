// Stands in for Photon Realtime (Photon.Realtime): the client, rooms, players and matchmaking options of the in-process Photon stand-in.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public enum DisconnectCause { DisconnectByClientLogic }

    public enum LobbyType { Default }

    public enum MatchmakingMode { FillRoom }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby(null, LobbyType.Default);
        public string Name;
        public LobbyType Type;

        public TypedLobby(string name, LobbyType type)
        {
            Name = name;
            Type = type;
        }
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
    }

    public class Player
    {
        public int ActorNumber;
        public string NickName = string.Empty;
        public bool IsLocal;
        public Hashtable CustomProperties = new Hashtable();

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            PhotonNetwork.Send(() =>
            {
                // A null value is stored here as a key, whereas Photon deletes a property that is
                // set to null.
                foreach (KeyValuePair<object, object> p in (Dictionary<object, object>)propertiesToSet) CustomProperties[p.Key] = p.Value;
                PhotonNetwork.Call(c => c.OnPlayerPropertiesUpdate(this, propertiesToSet));
            });
            return true;
        }
    }

    public class Room
    {
        public string Name;
        public bool IsOpen = true;
        public bool IsVisible = true;
        public byte MaxPlayers;
        public Hashtable CustomProperties = new Hashtable();
        internal string LobbyName;
        internal int MasterClientId;
        internal int NextActorNumber = 1;
        internal List<Player> Players = new List<Player>();

        public int PlayerCount { get { return Players.Count; } }

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            PhotonNetwork.Send(() =>
            {
                // As with players, a null value stays stored here instead of removing the key as
                // Photon does.
                foreach (KeyValuePair<object, object> p in (Dictionary<object, object>)propertiesToSet) CustomProperties[p.Key] = p.Value;
                PhotonNetwork.Call(c => c.OnRoomPropertiesUpdate(propertiesToSet));
            });
            return true;
        }

        internal void Add(Player player)
        {
            player.ActorNumber = NextActorNumber++;
            if (Players.Count == 0) MasterClientId = player.ActorNumber;
            Players.Add(player);
        }
    }

    // The client side of the connection; the in-process server's rooms live beside it.
    public class LoadBalancingClient
    {
        public bool EnableLobbyStatistics;
        public string CloudRegion;
        internal bool IsConnected;
        internal bool InLobby;
        internal Room CurrentRoom;
        internal Player LocalPlayer = new Player { IsLocal = true };
        internal string GameVersion;
        internal bool AutomaticallySyncScene;
        internal List<Room> Rooms = new List<Room>();

        public bool OpLeaveRoom(bool becomeInactive)
        {
            if (CurrentRoom == null) return false;
            PhotonNetwork.Send(() =>
            {
                if (CurrentRoom == null) return;
                Leave();
                PhotonNetwork.Call(c => c.OnLeftRoom());
                PhotonNetwork.Call(c => c.OnConnectedToMaster());
            });
            return true;
        }

        // The server drops the local player from its room; an empty room is closed, else the lowest actor left becomes master.
        internal void Leave()
        {
            Room room = CurrentRoom;
            CurrentRoom = null;
            room.Players.Remove(LocalPlayer);
            if (room.Players.Count == 0) Rooms.Remove(room);
            else if (room.MasterClientId == LocalPlayer.ActorNumber) room.MasterClientId = room.Players[0].ActorNumber;
        }
    }
}
