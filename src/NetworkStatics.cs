/*
 * Shows Photon lobby statistics as text, refreshed on every fixed update. These include player
 * counts online, on the master server and in rooms, the room count and the cloud region. The
 * statistics are switched on in OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public class NetworkStatics : MonoBehaviourPunCallbacks
{
    public Text txtOnlineUsers;
    public Text txtLiveRooms;
    public Text txtWaitingUsers;
    public Text txtPlayingUsers;
    public Text txtUserRegion;

    void OnEnable()
    {
        PhotonNetwork.NetworkingClient.EnableLobbyStatistics = true;
    }

    private void FixedUpdate()
    {
        txtOnlineUsers.text = PhotonNetwork.CountOfPlayers.ToString();
        txtLiveRooms.text = PhotonNetwork.CountOfRooms.ToString();
        txtWaitingUsers.text = PhotonNetwork.CountOfPlayersOnMaster.ToString();
        txtPlayingUsers.text = PhotonNetwork.CountOfPlayersInRooms.ToString();
        txtUserRegion.text = "Server: " + PhotonNetwork.NetworkingClient.CloudRegion;
    }
}
