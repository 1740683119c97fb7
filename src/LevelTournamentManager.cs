using System;
using UnityEngine;

/// <summary>
/// The running level tournament: win its 7 (or 15) tournament levels in a row. A lost level, or one left
/// unfinished when the app was closed, sets the progress back to 0 and counts a retry. Rewards tied to a
/// level (Level_15) come on reaching it, the others when the last level is won.
/// </summary>
public class LevelTournamentManager : Singleton<LevelTournamentManager>
{
    public LevelTournamentData CurrentTournamentDetails;
    LevelTournamentDetails tournament;

    public void StartLevelTournament(LevelTournamentDetails details)
    {
        bool isNewEvent = PlayerPrefs.GetString("LevelTournamentId", "0") != details.Id.ToString();
        // A full event takes no new players.
        if (isNewEvent && details.TotalUsers >= details.UserLimit)
            return;
        tournament = details;
        CurrentTournamentDetails = new LevelTournamentData
        {
            rewards = DataBaseManager.Instance.GetRewardsList(details.Rewards.Split(',')),
            tournamentType = (TournamentTypes)Enum.Parse(typeof(TournamentTypes), details.EventType)
        };
        Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Add(CurrentTournamentDetails.tournamentType);
        PlayerPrefs.SetString("LevelTournamentEndTime", details.EndDate);
        if (isNewEvent)
        {
            // The player takes part from level 0.
            PlayerPrefs.SetString("LevelTournamentId", details.Id.ToString());
            PlayerPrefs.SetInt("LevelTournamentProgress", 0);
            PlayerPrefs.SetInt("LevelTournamentLevelStarted", 0);
            DataBaseManager.Instance.UpdateLevelTournamentUserCount(details.Id);
            DataBaseManager.Instance.UpdateUserTournamentCount(details.EventType);
        }
        // The intro shows once after each fetch of the event.
        if (PlayerPrefs.GetInt("LevelTournamentPopup", 0) == 0)
        {
            PlayerPrefs.SetInt("LevelTournamentPopup", 1);
            LannoLin.Controllers.StackManager.Instance.SpawnUIScreen("LevelTournament_Intro", false);
        }
    }

    public void StopTournament()
    {
        if (CurrentTournamentDetails != null)
        {
            Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Remove(CurrentTournamentDetails.tournamentType);
        }
        CurrentTournamentDetails = null;
        tournament = null;
    }

    public int GetCurrentProgressStatus()
    {
        return PlayerPrefs.GetInt("LevelTournamentProgress", 0);
    }

    public void OnTournamentLevelStarted()
    {
        PlayerPrefs.SetInt("LevelTournamentLevelStarted", 1);
    }

    public void OnTournamentLevelFinished(bool won)
    {
        PlayerPrefs.SetInt("LevelTournamentLevelStarted", 0);
        if (!won)
        {
            LoseProgress();
            return;
        }
        int progress = GetCurrentProgressStatus() + 1;
        PlayerPrefs.SetInt("LevelTournamentProgress", progress);
        bool isLastLevel = progress == (CurrentTournamentDetails.tournamentType == TournamentTypes.Level_15 ? 15 : 7);
        foreach (RewardDetails reward in CurrentTournamentDetails.rewards)
        {
            bool onTrack = reward.rewardLevel != 0 && CurrentTournamentDetails.tournamentType == TournamentTypes.Level_15;
            if (onTrack ? reward.rewardLevel == progress : isLastLevel)
            {
                Singleton<TournamentManager>.Instance.GiveReward(reward);
            }
        }
        if (isLastLevel)
        {
            // Done for this event until it ends; the server is told now, or at the next start if this fails.
            PlayerPrefs.SetInt("LevelTournamentCompleted", 1);
            PlayerPrefs.SetString("LevelTournamentStatus", tournament.EndDate);
            DataBaseManager.Instance.UpdateLevelTournamentCompleteUser(tournament.Id.ToString());
            StopTournament();
        }
    }

    // A level left unfinished when the app was closed counts as lost.
    public bool ResetProgressTournamentLevels()
    {
        if (PlayerPrefs.GetInt("LevelTournamentLevelStarted", 0) == 0)
            return false;
        PlayerPrefs.SetInt("LevelTournamentLevelStarted", 0);
        LoseProgress();
        return true;
    }

    // IsPlayerResetProgressAvailable: progress was lost, so the intro shows the loss screen.
    void LoseProgress()
    {
        PlayerPrefs.SetInt("IsPlayerResetProgressAvailable", GetCurrentProgressStatus() > 0 ? 1 : 0);
        PlayerPrefs.SetInt("LevelTournamentProgress", 0);
        PlayerPrefs.SetInt("TournamentRetries", PlayerPrefs.GetInt("TournamentRetries", 0) + 1);
    }
}
