/// <summary>
/// One weekly tournament (a jigsaw_weeklytournament row). Times are server time "yyyy-MM-dd HH:mm:ss";
/// each reward is "Type_Value_Rank" entries joined with ',' (a rank gets the first entry whose Rank it does not exceed).
/// </summary>
public class WeeklyTournament
{
    public int TournamentId;
    public string StartTime;
    public string EndTime;
    public string RewardWorld;
    public string BrassReward;
    public string BronzeReward;
    public string SilverReward;
    public string GoldReward;
    public string PlatinumReward;
    public string AmethystReward;
    public string SapphireReward;
    public string EmeraldReward;
    public string RubyReward;
    public string DiamondReward;
}
