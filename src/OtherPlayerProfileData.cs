/// <summary>
/// Another player's profile, as read from the user table.
/// </summary>
public class OtherPlayerProfileData
{
    public string UniqueId;
    public string FacebookId;
    public string UserName;
    public string CountryCode;
    public int AvtarId;
    public int MatchPlayed;
    public int PieceModeWins;
    public int TimeModeWins;
    public int UserRank;
    public int WinningCoins;
    public int WinStrike;
    public float TotalPlayedTime;
}
