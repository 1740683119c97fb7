/*
 * Shows the end-of-match result and runs the rematch handshake between the two players. OnEnable
 * fills the score and name texts from GameController and subscribes to the network and rematch
 * events, and OnDisable removes those subscriptions. A rematch begins once both sides have agreed,
 * in either order: the other player's message may arrive after the local click, or the local click
 * may come after the message. Only the master client then writes the next round's start data into
 * the room properties. Leaving the room returns to scene 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public class GameCompleteScreen : MonoBehaviour
{
    public GameObject BtnRematch;
    public GameObject ChatPanel;
    public Text txtPlayerResponse;
    public Text txtOtherPlayerResponse;
    public Text txtWinnerMessage;
    public Text txtPlayerWins;
    public Text txtOtherPlayerWins;
    public Text txtPlayerName;
    public Text txtOtherPlayerName;
    /// <summary>
    /// Set when the other player's rematch message arrives, so a later local click can start the
    /// game at once.
    /// </summary>
    bool gotRematchStatus;
    /// <summary>
    /// Set only by a rematch click made while the opponent is connected; a later disconnect then
    /// shows the can't-play text.
    /// </summary>
    bool didAskForRematch;

    private void OnEnable()
    {
        NetworkManager.OnPhotonResponse += NetworkManager_OnPhotonResponse;
        GameController.OnRematchMessageReceived += GameController_OnRematchMessageReceived;
        // If the opponent is already gone when the screen opens, there is no one to rematch or
        // chat with.
        if (!PhotonSingleton<GameController>.Instance.isOtherPlayerConnected)
        {
            BtnRematch.SetActive(false);
            ChatPanel.SetActive(false);
        }
        UpdateGameCompleteTexts();
    }

    private void GameController_OnRematchMessageReceived(string obj)
    {
        txtOtherPlayerResponse.text = obj;
        txtOtherPlayerResponse.transform.parent.gameObject.SetActive(true);
        gotRematchStatus = true;
        // This matches only after OnRematchClick has set the local text and the received string is
        // identical to it.
        if (txtOtherPlayerResponse.text == txtPlayerResponse.text)
        {
            StartCoroutine("StartGameAgain");
        }
    }

    IEnumerator StartGameAgain()
    {
        if (PhotonNetwork.IsMasterClient)
        {            
            UserProfile.Instance.SetGamePuzzleImage();
            var room = PhotonNetwork.CurrentRoom;
            // add custom properties to the room:
            var setValue = new ExitGames.Client.Photon.Hashtable();
            // Storing Photon server time plus the countdown gives every client one shared moment
            // to start.
            setValue.Add("StartTime", PhotonNetwork.Time + PhotonSingleton<NetworkManager>.Instance.GamePlayCountdown);
            setValue.Add("PieceFilp", UserProfile.Instance.PieceFilp);
            setValue.Add("PuzzleImageName", UserProfile.Instance.PuzzleImageName);
            room.SetCustomProperties(setValue);
        }
        yield return new WaitForSeconds(2);
    }

    void NetworkManager_OnPhotonResponse(NetworkManager.PhotonResponses obj)
    {
        if (obj == NetworkManager.PhotonResponses.OnRoomLeft)
        {
            PhotonNetwork.LoadLevel(0);
        }
        else if (obj == NetworkManager.PhotonResponses.OnPhotonPlayerDisconnected)
        {
            if (didAskForRematch)
            {
                txtOtherPlayerResponse.text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_cantplayAgain");
                txtOtherPlayerResponse.transform.parent.gameObject.SetActive(true);
            }
            ChatPanel.SetActive(false);
            BtnRematch.SetActive(false);
        }
    }

    void UpdateGameCompleteTexts()
    {
        txtWinnerMessage.text = PhotonSingleton<GameController>.Instance.GameCompleteMessage;
        txtPlayerWins.text = PhotonSingleton<GameController>.Instance.PlayerTotalWin.ToString();
        txtOtherPlayerWins.text = PhotonSingleton<GameController>.Instance.OtherPlayerTotalWin.ToString();
        txtPlayerName.text = "You";
        txtOtherPlayerName.text = PhotonSingleton<GameController>.Instance.OtherPlayerName;
    }

    private void OnDisable()
    {
        NetworkManager.OnPhotonResponse -= NetworkManager_OnPhotonResponse;
        GameController.OnRematchMessageReceived -= GameController_OnRematchMessageReceived;
    }

    public void OnLeaveGameClick()
    {
        // The OnRoomLeft response that follows makes the handler load scene 0.
        PhotonNetwork.NetworkingClient.OpLeaveRoom(false);
    }

    public void OnRematchClick()
    {
        if (PhotonSingleton<GameController>.Instance.isOtherPlayerConnected)
        {
            didAskForRematch = true;
            PhotonSingleton<GameController>.Instance.AskForRematch();
            txtPlayerResponse.text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_letsplayAgain");
            txtPlayerResponse.transform.parent.gameObject.SetActive(true);
            if (gotRematchStatus)
            {
                StartCoroutine("StartGameAgain");
            }
        }
        else
        {
            txtOtherPlayerResponse.text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_cantplayAgain");
            txtOtherPlayerResponse.transform.parent.gameObject.SetActive(true);
        }
        // The button is hidden in both branches, so a second request cannot be sent from it.
        BtnRematch.SetActive(false);
    }
}
