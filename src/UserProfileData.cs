/*
 * Holds one player's profile as a row of the jigsaw_userprofile DynamoDB table, which is read and
 * written through the DynamoDB object persistence model; that model stores each public member
 * under an attribute of the same name. Dates and times are kept as strings, counters as ints, and
 * play-time figures and the XP multiplier as floats. The fields whose names begin with an
 * underscore count wins and matches for each piece count, split into normal and rotate modes.
 */
using Amazon.DynamoDBv2.DataModel;

[DynamoDBTable("jigsaw_userprofile")]
public class UserProfileData
{
    /// <summary>
    /// UniqueId is the table's hash key, so it must be set before a save, and two profiles with the
    /// same UniqueId address the same row.
    /// </summary>
    [DynamoDBHashKey]
    public string UniqueId;
    /// <summary>
    /// Renaming any of these members changes the attribute name it is stored under, so rows saved
    /// before the rename no longer fill that member on load.
    /// </summary>
    public string FacebookId;
    public string UserName;
    public string UserNickName;
    public string CompletedAchievementIds;
    public string UnlockAvtarId;
    public string UnlockBackgroundId;
    public string AdvertisingId;
    public string Version;
    public string Platform;
    public string LastPlayedDate;
    public string LastOpenTime;
    public string FirstplayedDate;
    public string FirstOpenTime;
    public string UpdatedDateTime;
    public string DeviceInfo;
    public string LanguageCode;
    public string CountryCode;
    public string IpAddress;
    public string PushNotificationId;
    public string InstalledVersion;
    public string RewardEndTime;
    public string SubscribeType;

    public float TotalPlayedTime;
    public float AveragePlayedTime;
    public float XPMultiplier;

    public int UserRank;
    public int TotalPlayingDays;
    public int ActivePlayingDays;
    public int SessionCount;
    public int TicketBalance;
    public int CoinBalance;
    public int WinningCoins;
    public int MatchPlayed;
    public int PieceModeWins;
    public int TimeModeWins;
    public int WinStrike;
    public int SpentCoins;
    public int FreeCoins;
    public int PurchasedCoins;
    public int SpentTickets;
    public int FreeTickets;
    public int PurchasedTickets;
    public int TotalAdSeen;
    public int TotalInApps;
    public int AvtarId;
    public int LongestCombo;
    public int LongestStreak;
    public int CoinsToAdd;
    public int TicketsToAdd;
    public int UserPlayedAgainestAIPlayer;
    public int currentLevelAchievedExPoints;
    public int LastLevelRequiredXPPoints;
    public int LastUnlockRoom;

    /// <summary>
    /// Each name starts with an underscore because a C# identifier cannot begin with a digit; there
    /// are nine win counters per mode, from 15 up to 840.
    /// </summary>
    public int _15PieceNormalWin, _24PieceNormalWin, _35PieceNormalWin, _70PieceNormalWin, _140PieceNormalWin,
        _176PieceNormalWin, _280PieceNormalWin, _630PieceNormalWin, _840PieceNormalWin;
    public int _15PieceRotateWin, _24PieceRotateWin, _35PieceRotateWin, _70PieceRotateWin, _140PieceRotateWin,
        _176PieceRotateWin, _280PieceRotateWin, _630PieceRotateWin, _840PieceRotateWin;

    /// <summary>
    /// The played-count fields cover fewer sizes than the win fields: 24 to 176 in normal mode, and
    /// only 35 to 176 in rotate mode.
    /// </summary>
    public int _24PieceNormalMatchPlayedCount, _35PieceNormalMatchPlayedCount, _70PieceNormalMatchPlayedCount,
        _140PieceNormalMatchPlayedCount, _176PieceNormalMatchPlayedCount;
    public int _35PieceRotateMatchPlayedCount, _70PieceRotateMatchPlayedCount, _140PieceRotateMatchPlayedCount,
        _176PieceRotateMatchPlayedCount;
}
