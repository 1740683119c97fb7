/*
 * Grants one reward by its type. Coins and tickets go through UserProfile and raise its balance
 * events, XP is added to the profile and saved, and a coin bonus stores its percentage and starts
 * MoreCoinsRewardTimer. Types without a case give nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tournaments running now, and the rewards they give.
/// </summary>
public class TournamentManager : Singleton<TournamentManager>
{
    public List<TournamentTypes> CurrentActiveTournaments = new List<TournamentTypes>();

    // "morecoins" value is "percentage@hours": a coin bonus for that many hours.
    public void GiveReward(RewardDetails reward)
    {
        switch (reward.rewardId)
        {
            case GameRewardType.coin:
                // rewardValue must be a whole-number string here, or int.Parse throws.
                UserProfile.AddCoins(int.Parse(reward.rewardValue), true, "Tournament");
                break;
            case GameRewardType.ticket:
                UserProfile.AddTickets(int.Parse(reward.rewardValue), true, "Tournament");
                break;
            case GameRewardType.xp:
                UserProfile.Instance.userData.currentLevelAchievedExPoints += int.Parse(reward.rewardValue);
                UserProfile.Instance.UpdateUserDataInXml();
                break;
            case GameRewardType.morecoins:
                // For example, "20@2" stores 20 and sets 7200 seconds before StartTimer saves the
                // end time.
                string[] bonus = reward.rewardValue.Split('@');
                PlayerPrefs.SetInt("MoreCoinsPercentage", int.Parse(bonus[0]));
                Singleton<MoreCoinsRewardTimer>.Instance.RemainingTime = double.Parse(bonus[1]) * 3600;
                Singleton<MoreCoinsRewardTimer>.Instance.StartTimer();
                break;
        }
    }
}
