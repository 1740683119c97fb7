/// <summary>
/// Two tournament kinds, numbered 0 and 1 in declaration order.
/// </summary>
public enum TournamentTypes
{
    Level_7,
    Level_15
}
