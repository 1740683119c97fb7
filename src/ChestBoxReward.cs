using System;

/// <summary>
/// One reward a chest gives when collected.
/// </summary>
[Serializable]
public class ChestBoxReward
{
    public GameRewardType rewardType;
    public int rewardValue;

    public ChestBoxReward(GameRewardType _rewardType, int _rewardValue)
    {
        rewardType = _rewardType;
        rewardValue = _rewardValue;
    }
}
