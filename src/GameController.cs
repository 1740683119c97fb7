using System;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using LannoLin.Controllers;

/// <summary>
/// State of the current match: puzzle size, the opponent, the wins, and the finish and rematch
/// messages the two players send through their player properties.
/// </summary>
public class GameController : PhotonSingleton<GameController>
{
    const string RematchMessageKey = "RematchMessage";
    const string GameCompleteKey = "GameComplete";

    public static event Action<string> OnRematchMessageReceived;
    public static event Action OnPlayerInfoUpdate;

    public int TotalPuzzles = 35;
    public bool isOtherPlayerConnected;
    public string OtherPlayerName = string.Empty;
    public OtherPlayerProfileData otherPlayerProfileData = new OtherPlayerProfileData();
    public string GameCompleteMessage = string.Empty;
    public int PlayerTotalWin;
    public int OtherPlayerTotalWin;
    public bool doRematch;

    public void ResetForNewMatch()
    {
        isOtherPlayerConnected = false;
        OtherPlayerName = string.Empty;
        otherPlayerProfileData = new OtherPlayerProfileData();
        GameCompleteMessage = string.Empty;
        PlayerTotalWin = 0;
        OtherPlayerTotalWin = 0;
        doRematch = false;
    }

    public void InvokPlayerInfoUpdateEvet()
    {
        if (OnPlayerInfoUpdate != null)
        {
            OnPlayerInfoUpdate();
        }
    }

    public void AskForRematch()
    {
        doRematch = true;
        Hashtable message = new Hashtable();
        message.Add(RematchMessageKey, Singleton<LocaleManager>.Instance.GetTextFromID("txt_letsplayAgain"));
        PhotonNetwork.LocalPlayer.SetCustomProperties(message);
    }

    /// <summary>
    /// Ends the match on this board: won when this player fixed the last piece (the rival is told
    /// this player's win count), lost when the rival's finish came first. Opens the end screen.
    /// </summary>
    public void EndMatch(bool won)
    {
        GamePlay.Instance.gameComplete = true;
        GamePlay.Instance.StopHint();
        if (won)
        {
            PlayerTotalWin++;
            PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { GameCompleteKey, PlayerTotalWin } });
        }
        else
        {
            OtherPlayerTotalWin++;
        }
        GameCompleteMessage = Singleton<LocaleManager>.Instance.GetTextFromID(won ? "txt_congratulations" : "txt_youLost");
        StackManager.Instance.SpawnUIScreen("GameCompleteScreen", false);
    }

    public override void OnJoinedRoom()
    {
        if (PhotonNetwork.PlayerListOthers.Length > 0)
        {
            SetOtherPlayer(PhotonNetwork.PlayerListOthers[0]);
        }
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        SetOtherPlayer(newPlayer);
    }

    void SetOtherPlayer(Player player)
    {
        isOtherPlayerConnected = true;
        OtherPlayerName = player.NickName;
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        isOtherPlayerConnected = false;
    }

    public override void OnLeftRoom()
    {
        isOtherPlayerConnected = false;
    }

    public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
    {
        if (!targetPlayer.IsLocal && changedProps.ContainsKey(RematchMessageKey) && OnRematchMessageReceived != null)
        {
            OnRematchMessageReceived(changedProps[RematchMessageKey].ToString());
        }
        if (!targetPlayer.IsLocal && changedProps.ContainsKey(GameCompleteKey) && GamePlay.Instance != null && !GamePlay.Instance.gameComplete)
        {
            EndMatch(false);
        }
    }

    public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        // The master publishes a new start time once both players asked for a rematch; each
        // player that asked then loads the match again.
        if (doRematch && propertiesThatChanged.ContainsKey("StartTime"))
        {
            doRematch = false;
            PhotonNetwork.LoadLevel(1);
        }
    }
}
