/// <summary>
/// Holds one AI opponent's profile as public fields (rank, name, coins, win streak, match and
/// mode-win counts, played time, ids and avatar), filled by a constructor that copies each argument
/// straight into its matching field with no checks.
/// </summary>
public class AIPlayerDetails
{
    public int AIPlayerId;
    public int UserRank;
    public string UserName;
    public int  CoinBalance;
    public int WinningCoins;
    public int WinStrike;
    public int MatchPlayed;
    public int PieceModeWins;
    public int TimeModeWins;
    public int TotalPlayedTime;
    public string UniqueId;
    /// <summary>
    /// Achievement ids are kept as a single string; nothing here splits or parses it.
    /// </summary>
    public string CompletedAchievementIds;
    public int AvtarId;

    /// <summary>
    /// Most parameters are int and must follow the field order, so swapped arguments still compile.
    /// </summary>
    public AIPlayerDetails(int _aiPlayerId, int _userRank, string _userName, int _coinBalance, int _winningCoins, int _winStrike, int _matchPlayed,int _pieceModeWins,int _timeModeWins, int _totalPlayedTime, string _uniqueId, string _completedAchievementIds, int _avtarId)
    {
        AIPlayerId = _aiPlayerId;
        UserRank = _userRank;
        UserName = _userName;
        CoinBalance = _coinBalance;
        WinningCoins = _winningCoins;
        WinStrike = _winStrike;
        MatchPlayed = _matchPlayed;
        PieceModeWins = _pieceModeWins;
        TimeModeWins = _timeModeWins;
        TotalPlayedTime = _totalPlayedTime;
        UniqueId = _uniqueId;
        CompletedAchievementIds = _completedAchievementIds;
        AvtarId = _avtarId;

    }
}
