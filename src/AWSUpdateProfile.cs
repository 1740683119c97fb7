/// <summary>
/// Four values numbered 0 to 3 in order, None the default.
/// </summary>
public enum AWSUpdateProfile
{
    None,
    All,
    SpentCoins,
    SpentTickets
}
