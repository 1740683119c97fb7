/*
 * Holds the coin and ticket counts carried by a gift.
 */
using UnityEngine;
public class GiftNotificationData
{
	public int coinCount;
	public int tickerCount;

	public GiftNotificationData(int _coinCount, int _ticketCount) 
	{
		coinCount = _coinCount;
		tickerCount = _ticketCount;
	}
}
