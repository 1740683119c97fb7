using System;
using UnityEngine;

/// <summary>
/// The running level tournament and the player's progress in it. A level left unfinished when the app
/// was closed sets the progress back to 0 and counts a retry.
/// </summary>
public class LevelTournamentManager : Singleton<LevelTournamentManager>
{
    public LevelTournamentData CurrentTournamentDetails;

    public void StartLevelTournament(LevelTournamentDetails details)
    {
        bool isNewEvent = PlayerPrefs.GetString("LevelTournamentId", "0") != details.Id.ToString();
        // A full event takes no new players.
        if (isNewEvent && details.TotalUsers >= details.UserLimit)
            return;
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
    }

    public int GetCurrentProgressStatus()
    {
        return PlayerPrefs.GetInt("LevelTournamentProgress", 0);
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
