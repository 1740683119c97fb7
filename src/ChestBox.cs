/*
 * Holds the data for one chest: its type, slot, status, rewards, source room and single-player
 * flag, plus the unlock timer fields. Unlock sets the status to Unlocking, takes the start time
 * from ChestBoxStatusManager and resets remainingTime to the full unlockTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChestBox
{
    public ChestBoxType type;
    /// <summary>
    /// Stays -1 when the parameterless constructor is used.
    /// </summary>
    public int slotId = -1;
    public ChestBoxStatus status;
    public TimeSpan unlockTime = new TimeSpan(0, 0, 0);
    public DateTime unlockStartTime;
    public TimeSpan remainingTime;
    public List<ChestBoxReward> reward = new List<ChestBoxReward>();
    public string roomName = RoomName.Beginner.ToString();
    public bool isSinglePlayer;


    public ChestBox()
    {
    }

    public ChestBox(ChestBoxType _type, ChestBoxStatus _status, int _slotId, TimeSpan _unlockTime, List<ChestBoxReward> _reward, string _roomName, bool _isSinglePlayer = false)
    {
        type = _type;
        status = _status;
        slotId = _slotId;
        unlockTime = _unlockTime;
        // The list is stored by reference, so later changes by the caller show up here.
        reward = _reward;
        roomName = _roomName;
        isSinglePlayer = _isSinglePlayer;
    }

    public void Unlock()
    {
        status = ChestBoxStatus.Unlocking;
        unlockStartTime = ChestBoxStatusManager.GetCurrentTime();
        remainingTime = unlockTime;
    }
}
