/// <summary>
/// Four game modes, numbered 0 to 3 in declared order.
/// </summary>
public enum GameMode
{
    Challenge,
    Adventure,
    TimeBase,
    PieceBase
}
