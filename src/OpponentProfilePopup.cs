/*
 * Fills the popup's avatar, name and stats from one profile record. Instance points at the most
 * recently awakened popup, so the code that receives the profile can reach it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Another player's profile, opened from a weekly tournament leaderboard; filled when the profile arrives.
/// </summary>
public class OpponentProfilePopup : MonoBehaviour
{
    public static OpponentProfilePopup Instance;
    public Image avatar;
    public Text txtName;
    public Text txtLevel;
    public Text txtMatchPlayed;
    public Text txtWins;
    public Text txtWinningCoins;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        // Clearing only when this is still the Instance keeps a newer popup's reference alive when
        // an older one is destroyed.
        if (Instance == this)
            Instance = null;
    }

    public void OtherPlayerWeeklyTournamentData(OtherPlayerProfileData data, string nickName)
    {
        avatar.sprite = Resources.Load<Sprite>("Avatars/avatar" + data.AvtarId);
        txtName.text = string.IsNullOrEmpty(nickName) ? data.UserName : nickName;
        txtLevel.text = data.UserRank.ToString();
        txtMatchPlayed.text = data.MatchPlayed.ToString();
        // Wins add both modes: for example, 4 piece-mode wins and 6 time-mode wins show 10.
        txtWins.text = (data.PieceModeWins + data.TimeModeWins).ToString();
        txtWinningCoins.text = data.WinningCoins.ToString();
    }
}
