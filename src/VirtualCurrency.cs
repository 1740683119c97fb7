/// <summary>
/// The two currencies a player holds: coins and tickets.
/// </summary>
public enum VirtualCurrency
{
    Coin,
    Ticket
}
