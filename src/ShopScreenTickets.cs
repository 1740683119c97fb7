using UnityEngine;

/// <summary>
/// The ticket shop screen; isFromNotEnoughTickets is set when a purchase ran short of tickets.
/// </summary>
public class ShopScreenTickets : MonoBehaviour
{
    public bool isFromNotEnoughTickets;
}
