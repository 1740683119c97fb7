using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the next chest. The first four follow the cycle by the chest count, later ones by the
/// current room's count (ChestBoxController.AddChestBox keeps both).
/// </summary>
public static class ChestBoxRewardManager
{
    static readonly ChestBoxType[] chestCycle = { ChestBoxType.Wooden, ChestBoxType.Silver, ChestBoxType.Wooden, ChestBoxType.Golden };
    // By ChestBoxType: Undefined, Wooden, Silver, Golden.
    static readonly int[] unlockMinutes = { 0, 30, 180, 480 };
    static readonly int[] rewardCoins = { 0, 50, 150, 400 };
    static readonly int[] rewardTickets = { 0, 0, 1, 3 };

    public static ChestBox GetNewChestBox(int slotIndex)
    {
        RoomName room = ChestBoxController.GetCurrenRoom();
        int count = PlayerPrefs.GetInt("chestboxIndex", 0);
        if (count > 3)
            count = PlayerPrefs.GetInt("chestboxIndex_" + room, 1);
        ChestBoxType type = chestCycle[count % chestCycle.Length];

        List<ChestBoxReward> rewards = new List<ChestBoxReward>();
        rewards.Add(new ChestBoxReward(GameRewardType.coin, rewardCoins[(int)type]));
        if (rewardTickets[(int)type] > 0)
            rewards.Add(new ChestBoxReward(GameRewardType.ticket, rewardTickets[(int)type]));

        ChestBox box = new ChestBox(type, ChestBoxStatus.Locked, slotIndex, TimeSpan.FromMinutes(unlockMinutes[(int)type]), rewards, room.ToString());
        box.remainingTime = box.unlockTime;
        return box;
    }
}
