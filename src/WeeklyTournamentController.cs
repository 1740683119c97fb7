/*
 * Keeps the player's weekly tournament score (saved in PlayerPrefs), the leaderboard lists and the
 * rewards at the end of the week. When the week ends, InitTournament reloads the saved score and
 * claim flag, works out the league reward string and asks DataBaseManager for both leaderboards.
 * Weekly_ResultComplete and Weekly_LeagueResult each store one rank and call ClaimReward, so
 * whichever arrives second pays out. ResetWeeklyTournamentData deletes the saved keys and clears
 * the in-memory state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's weekly tournament: score, leaderboards (world and league, the player's rank in each),
/// and at the end of the week the rewards for both ranks, claimed once.
/// </summary>
public class WeeklyTournamentController : Singleton<WeeklyTournamentController>
{
    // The player's rank in the list just fetched (101: not in the first 100).
    public static event Action<int> OnTournamentUserListFetched;
    public static event Action<int> OnTournamentLeagueListFetched;

    // Leagues in the order of the rewards kept in "WeeklyCompetitionReaward".
    static readonly string[] Leagues = { "Brass", "Bronze", "Silver", "Gold", "Platinum", "Amethyst", "Sapphire", "Emerald", "Ruby", "Diamond" };

    /// <summary>
    /// These lists are only cleared in this class, by ResetWeeklyTournamentData; nothing here fills
    /// them.
    /// </summary>
    public List<WeeklyTournamentWorldPlayerDetails> WeeklyTournament_CommonList = new List<WeeklyTournamentWorldPlayerDetails>();
    public List<WeeklyTournamentWorldPlayerDetails> WeeklyTournament_CommonListLeague = new List<WeeklyTournamentWorldPlayerDetails>();
    public List<WeeklyTournamentWorldPlayerDetails> WeeklyTournament_UserInfoList = new List<WeeklyTournamentWorldPlayerDetails>();
    public List<WeeklyTournamentWorldPlayerDetails> WeeklyTournament_UserInfoListLeague = new List<WeeklyTournamentWorldPlayerDetails>();
    public List<WeeklyTournamentWorldPlayerDetails> WeeklyTournamentWorldPlayerList = new List<WeeklyTournamentWorldPlayerDetails>();
    public List<WeeklyTournamentWorldPlayerDetails> WeeklyTournamentLeaguePlayerList = new List<WeeklyTournamentWorldPlayerDetails>();

    public int Weekly_TournamentTotalScore;
    /// <summary>
    /// Mirrors "Weekly_IsClaim" as InitTournament loads it; ClaimReward reads the PlayerPrefs key,
    /// not this field.
    /// </summary>
    public int WeeklyTournament_isClaim;
    public bool IsWeeklyTournamentComplete;
    public bool IsWorldDataFetch;
    public bool IsLeagueDataFetch;
    /// <summary>
    /// The player's league reward as "Type_Value_Rank" entries; empty until SetLeagueReward or
    /// InitTournament sets it.
    /// </summary>
    string LeagueReward = string.Empty;
    /// <summary>
    /// 0 means the rank is not known yet, and ClaimReward waits until both ranks are non-zero.
    /// </summary>
    int WorldRank;
    int LeagueRank;

    // The score last sent to the server is the player's score, also on the next start.
    public int TotalScore
    {
        get { return Weekly_TournamentTotalScore; }
        set
        {
            Weekly_TournamentTotalScore = value;
            // Saved on every set, so InitTournament restores the same score after a restart.
            PlayerPrefs.SetInt("Weekly_TournamentTotalScore", value);
        }
    }

    public void SetLeagueReward(WeeklyTournament weeklyTournament, string leagueName)
    {
        string[] rewards = { weeklyTournament.BrassReward, weeklyTournament.BronzeReward, weeklyTournament.SilverReward, weeklyTournament.GoldReward,
            weeklyTournament.PlatinumReward, weeklyTournament.AmethystReward, weeklyTournament.SapphireReward, weeklyTournament.EmeraldReward,
            weeklyTournament.RubyReward, weeklyTournament.DiamondReward };
        // Only the part of the league name before '_' counts; for example, "Gold_4" gives "Gold",
        // which is index 3, so GoldReward is used.
        LeagueReward = rewards[Array.IndexOf(Leagues, leagueName.Split('_')[0])];
    }

    // The player has just joined.
    public void WeeklyTournamentStart()
    {
        // Going through the property also saves 0 to PlayerPrefs; the other fields are reset only
        // in memory.
        TotalScore = 0;
        WeeklyTournament_isClaim = 0;
        IsWeeklyTournamentComplete = false;
        WorldRank = LeagueRank = 0;
    }

    // The player's tournament as saved; once it is over, both leaderboards are fetched for the final ranks.
    public void InitTournament()
    {
        Weekly_TournamentTotalScore = PlayerPrefs.GetInt("Weekly_TournamentTotalScore", 0);
        WeeklyTournament_isClaim = PlayerPrefs.GetInt("Weekly_IsClaim", 0);
        string leagueName = PlayerPrefs.GetString("Weekly_TournamentLeagueName", string.Empty);
        // Runs only if SetLeagueReward has not already filled LeagueReward. The saved string holds
        // the league rewards joined with ';' in Leagues order, so league "Silver_2" takes element
        // 2.
        if (string.IsNullOrEmpty(LeagueReward) && leagueName != string.Empty)
        {
            LeagueReward = PlayerPrefs.GetString("WeeklyCompetitionReaward", string.Empty).Split(';')[Array.IndexOf(Leagues, leagueName.Split('_')[0])];
        }
        if (IsWeeklyTournamentComplete)
        {
            // Clearing the ranks makes ClaimReward wait for both new leaderboard results rather
            // than use stale ranks.
            WorldRank = LeagueRank = 0;
            DataBaseManager.Instance.GetWeeklyTournamentWorldList(PlayerPrefs.GetString("Weekly_TournamentStartTime"));
            DataBaseManager.Instance.GetWeeklyTournamentLeagueList(leagueName);
        }
    }

    public void ResetWeeklyTournamentData()
    {
        foreach (string key in new[] { "Weekly_TournamentStartTime", "Weekly_TournamentEndTime", "Weekly_TournamentId", "Weekly_RewardWorld",
            "Weekly_TournamentLeagueName", "Weekly_TournamentTotalScore", "Weekly_IsClaim", "WeeklyCompetitionReaward" })
        {
            PlayerPrefs.DeleteKey(key);
        }
        // Assigned to the field, not through TotalScore, so the key deleted above is not written
        // back.
        Weekly_TournamentTotalScore = 0;
        WeeklyTournament_isClaim = 0;
        IsWeeklyTournamentComplete = false;
        LeagueReward = string.Empty;
        WorldRank = LeagueRank = 0;
        WeeklyTournament_CommonList.Clear();
        WeeklyTournament_CommonListLeague.Clear();
        WeeklyTournament_UserInfoList.Clear();
        WeeklyTournament_UserInfoListLeague.Clear();
        WeeklyTournamentWorldPlayerList.Clear();
        WeeklyTournamentLeaguePlayerList.Clear();
    }

    public void InvokeOnTournamentUserListFetched(int rank)
    {
        OnTournamentUserListFetched?.Invoke(rank);
    }

    public void InvokeOnTournamentLeagueListFetched(int rank)
    {
        OnTournamentLeagueListFetched?.Invoke(rank);
    }

    public void Weekly_ResultComplete(int rank)
    {
        WorldRank = rank;
        ClaimReward();
    }

    public void Weekly_LeagueResult(int rank)
    {
        LeagueRank = rank;
        ClaimReward();
    }

    // Once the week is over and both final ranks are known: the world and league rewards, then the slot is marked claimed.
    void ClaimReward()
    {
        // Example: world rank 5 arrives while LeagueRank is still 0, so the method returns. League
        // rank 12 arrives next and both rewards are paid. A saved claim flag of 1 blocks any later
        // payout.
        if (!IsWeeklyTournamentComplete || WorldRank == 0 || LeagueRank == 0 || PlayerPrefs.GetInt("Weekly_IsClaim", 0) == 1)
            return;
        // The flag is set before the rewards are given, so a repeated call stops at the guard
        // above.
        PlayerPrefs.SetInt("Weekly_IsClaim", 1);
        GiveRankReward(PlayerPrefs.GetString("Weekly_RewardWorld"), WorldRank);
        GiveRankReward(LeagueReward, LeagueRank);
        DataBaseManager.Instance.WeeklyTournament_CompleteStatusUpdate(PlayerPrefs.GetString("Weekly_TournamentStartTime"), DataBaseManager.Instance.UniqueId);
    }

    void GiveRankReward(string rewards, int rank)
    {
        // Takes the first entry whose rewardLevel is at least the rank. With levels 1, 3 and 10,
        // rank 5 gets the level-10 entry; rank 11 matches none and gets no reward.
        RewardDetails reward = DataBaseManager.Instance.GetRewardsList(rewards.Split(',')).Find(r => rank <= r.rewardLevel);
        if (reward != null)
        {
            Singleton<TournamentManager>.Instance.GiveReward(reward);
        }
    }
}
