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
        if (isRunning && CountDown(ref RemainingTime))
        {
            isRunning = false;
            PlayerPrefs.DeleteKey("MoreCoinsPercentage");
            PlayerPrefs.DeleteKey("MoreCoinsTimerEndTime");
        }
    }

    // Takes the frame's time off a countdown; true once it has run out (it stays at 0).
    public static bool CountDown(ref double remainingTime)
    {
        remainingTime = Math.Max(0, remainingTime - Time.deltaTime);
        return remainingTime == 0;
    }
}
