/// <summary>
/// One level tournament event (a jigsaw_level_tournament row). EventType is a TournamentTypes name;
/// Rewards is "Type_Value_Level" entries joined with ',' (level 0: given when the tournament is completed).
/// </summary>
public class LevelTournamentDetails
{
    public int Id;
    public string EventType;
    public string StartDate;
    public string EndDate;
    public string Rewards;
    public int TotalUsers;
    public int UserLimit;
    public string GoogleExcludeVersions;
    public string AmazonExcludeVersions;
    public string IosExcludeVersions;
    public string SamsungExcludeVersions;
}
