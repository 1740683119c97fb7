using System;
using UnityEngine;

/// <summary>
/// Counts down the coin bonus; its end time is kept in PlayerPrefs so the next start resumes it.
/// When it runs out the bonus is over.
/// </summary>
public class MoreCoinsRewardTimer : Singleton<MoreCoinsRewardTimer>
{
    public double RemainingTime;
    bool isRunning;

    public void StartTimer()
    {
        PlayerPrefs.SetString("MoreCoinsTimerEndTime", UserProfile.Instance.GetCurrentTime().AddSeconds(RemainingTime).ToString());
        isRunning = true;
    }

    void Update()
    {
        if (!isRunning)
            return;
        RemainingTime -= Time.deltaTime;
        if (RemainingTime <= 0)
        {
            isRunning = false;
            RemainingTime = 0;
            PlayerPrefs.DeleteKey("MoreCoinsPercentage");
            PlayerPrefs.DeleteKey("MoreCoinsTimerEndTime");
        }
    }
}
