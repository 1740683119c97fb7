/// <summary>
/// One player's entry in a weekly tournament (a jigsaw_weeklytournamentslot row).
/// </summary>
public class WeeklyTournamentWorldPlayerDetails
{
    public string Unique_id;
    public string UserName;
    public string FbId;
    public string LeaguName;
    public int Score;
    public int CurrentLevel;
    public int AvtarId;
    public int isClaim;
}
