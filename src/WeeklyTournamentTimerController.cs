using UnityEngine;

/// <summary>
/// Counts down the weekly tournament; when the week is over its results are fetched and its rewards claimed.
/// </summary>
public class WeeklyTournamentTimerController : Singleton<WeeklyTournamentTimerController>
{
    public double TournamentRemainingTime;
    bool isRunning;

    public void StartTimer()
    {
        isRunning = true;
    }

    void Update()
    {
        if (isRunning && MoreCoinsRewardTimer.CountDown(ref TournamentRemainingTime))
        {
            isRunning = false;
            Singleton<WeeklyTournamentController>.Instance.IsWeeklyTournamentComplete = true;
            Singleton<WeeklyTournamentController>.Instance.InitTournament();
        }
    }
}
