/// <summary>
/// Pairs a reward type with a string value and a level; the constructor copies all three.
/// </summary>
public class RewardDetails
{
    public GameRewardType rewardId;
    public string rewardValue;
    public int rewardLevel;

    public RewardDetails(GameRewardType _rewardId, string _rewardValue, int _rewardLevel)
    {
        rewardId = _rewardId;
        rewardValue = _rewardValue;
        rewardLevel = _rewardLevel;
    }
}
