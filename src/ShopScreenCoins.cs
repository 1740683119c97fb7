using UnityEngine;

/// <summary>
/// The coin shop screen; isFromNotEnoughCoins is set when a purchase ran short of coins.
/// </summary>
public class ShopScreenCoins : MonoBehaviour
{
    public bool isFromNotEnoughCoins;
}
