using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the chest slots in PlayerPrefs, one entry a slot: the chest as JSON, its unlock time
/// (ticks) and unlock start (DateTime.ToBinary), which JsonUtility does not write.
/// </summary>
public static class ChestBoxStatusManager
{
    const int slotCount = 4;

    public static List<ChestBox> RestoreChestBoxStatus()
    {
        List<ChestBox> boxes = new List<ChestBox>();
        for (int i = 0; i < slotCount; i++)
        {
            string json = PlayerPrefs.GetString("chestboxSlot_" + i, string.Empty);
            ChestBox box = json == string.Empty ? new ChestBox() : JsonUtility.FromJson<ChestBox>(json);
            box.slotId = i;
            box.unlockTime = new TimeSpan(long.Parse(PlayerPrefs.GetString("chestboxSlot_unlockTime_" + i, "0")));
            box.unlockStartTime = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("chestboxSlot_unlockStart_" + i, "0")));
            // Time since the unlock started, also while the game was closed, is taken off.
            box.remainingTime = box.status == ChestBoxStatus.Unlocking ? box.unlockTime - (GetCurrentTime() - box.unlockStartTime) : box.unlockTime;
            boxes.Add(box);
        }
        return boxes;
    }

    public static void SaveChestBoxStatus(List<ChestBox> boxes)
    {
        for (int i = 0; i < boxes.Count; i++)
        {
            PlayerPrefs.SetString("chestboxSlot_" + i, JsonUtility.ToJson(boxes[i]));
            PlayerPrefs.SetString("chestboxSlot_unlockTime_" + i, boxes[i].unlockTime.Ticks.ToString());
            PlayerPrefs.SetString("chestboxSlot_unlockStart_" + i, boxes[i].unlockStartTime.ToBinary().ToString());
        }
    }

    public static DateTime GetCurrentTime()
    {
        return DateTime.Now;
    }

    public static void ResetAll()
    {
        for (int i = 0; i < slotCount; i++)
        {
            PlayerPrefs.DeleteKey("chestboxSlot_" + i);
            PlayerPrefs.DeleteKey("chestboxSlot_unlockTime_" + i);
            PlayerPrefs.DeleteKey("chestboxSlot_unlockStart_" + i);
        }
    }
}
