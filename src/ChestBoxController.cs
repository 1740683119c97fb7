/*
 * Keeps a fixed set of chest box slots, reloads them from saved state a second after start and
 * half a second after each resume, and counts down the box that is unlocking once per second until
 * it becomes collectable. Slot changes go through the AddChestBox variants, UnlockChestBox,
 * SetAvailableToCollect and CollectChestBox, which raise OnChestBoxStatusUpdated and save the
 * whole list through ChestBoxStatusManager. The add methods also bump PlayerPrefs counters keyed
 * by box type and room and store the reward time. Badge categories are read as a comma-joined
 * string in Start and written back in OnDisable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChestBoxController : Singleton<ChestBoxController>
{
	public static event Action OnChestBoxInitialized;
	public static event Action<ChestBox> OnChestBoxStatusUpdated;
	public static event Action OnChestBoxGenerated_MainMenu;
	ChestBoxStatus status;
	public List<ChestBox> allChestBoxes = new List<ChestBox>();

	[SerializeField]
	public List<PuzzlePieceData> allRunningPuzzleData = new List<PuzzlePieceData>();
    public List<int> AvailablePuzzlePieces = new List<int> { 15 };
    private void Start()
	{
        // Reads the badge categories that OnDisable saved as one comma-joined string; an empty
        // string leaves the list empty.
        string str = PlayerPrefs.GetString("Puzzle_Badge_cdiscovery", string.Empty);
        if (str!= string.Empty && str.Split(',').Length > 0)
        {
            Badge_Categories = str.Split(',').ToList<string>();


        }

        // Slot setup runs one second later through Invoke by method name, so renaming
        // InitializeChestBoxSlots would stop this call without a compile error.
        Invoke("InitializeChestBoxSlots", 1f);
	}
	private int maxChestBoxSlots = 4;
	void InitializeChestBoxSlots()
	{
		allChestBoxes = new List<ChestBox>();
		// The restored list replaces the current one; the add methods write into it by slot index,
		// so it must hold one entry per slot.
		allChestBoxes = ChestBoxStatusManager.RestoreChestBoxStatus();
		// When the instant help flag is 0, one chest box is granted into the lowest empty slot and
		// the flag becomes 1, so this grant happens once. If no slot is free the index is -1 and
		// AddChestBox adds nothing.
		if (PlayerPrefs.GetInt("DoEnablehelpFlow_Instant", -1) == 0)
		{
			PlayerPrefs.SetInt("ChestHelpDone", 1);
			PlayerPrefs.SetInt("ChestBoxHelp_mainmenu", 0);
			int index = Singleton<ChestBoxController>.Instance.GetEmptySlotIndex(false);
			ChestBox box = ChestBoxRewardManager.GetNewChestBox(index);
			var status = Singleton<ChestBoxController>.Instance.AddChestBox(box, index);
			PlayerPrefs.SetInt("DoEnablehelpFlow_Instant", 1);
		}
		// The IsInvoking guard keeps repeated initialization, such as after each resume, from
		// stacking extra one-second ticks.
		StartChestBoxTimer();
		if (OnChestBoxInitialized != null)
			OnChestBoxInitialized();
	}

	void OnApplicationPause(bool state)
	{
		if (!state)
		{
			// Resuming (state false) reloads the saved slots, replacing the in-memory list.
			Invoke("InitializeChestBoxSlots", .5f);
		}
	}

	public void InvokeChestBoxGenerated_MainMenuEvent()
	{
		if (OnChestBoxGenerated_MainMenu != null)
			OnChestBoxGenerated_MainMenu();

	}

	private void StartChestBoxTimer()
	{
		if (!IsInvoking("ChestBoxTimer"))
			InvokeRepeating("ChestBoxTimer", 1f, 1f);
	}

	TimeSpan substractTimeSpan = new TimeSpan(0, 0, 1);
	/// <summary>
	/// Each tick takes one second off every Unlocking box; when the remaining time reaches zero or
	/// below the box becomes Unlocked, so 00:00:01 turns 00:00:00 and is made collectable on that
	/// same tick and is not counted down again.
	/// </summary>
	void ChestBoxTimer()
	{
		foreach (var item in allChestBoxes)
		{
			if (item.status == ChestBoxStatus.Unlocking)
			{
				item.remainingTime = item.remainingTime.Subtract(substractTimeSpan);
				if (item.remainingTime.TotalSeconds <= 0)
					SetAvailableToCollect(item);
			}
		}
	}

	/// <summary>
	/// To get the empty slot index for insertion
	/// </summary>
	/// <returns>The empty slot index.</returns>
	public int GetEmptySlotIndex(bool allowRandom = false)
	{
		// Without allowRandom the lowest free index wins; for example, with slots 1 and 2 free
		// this returns 1. Returns -1 when no slot is free.
		List<int> indexes = GetAllEmptyChectBoxIndex();
		if (indexes.Count > 0)
		{

			if (allowRandom)
				return indexes[UnityEngine.Random.Range(0, indexes.Count)];
			else
				return indexes[0];
		}
		return -1;
	}

	/// <summary>
	/// Adds the chest box to the given slot
	/// </summary>
	/// <param name="chestBox">Chest box.</param>
	/// <param name="slotId">Slot identifier.</param>
	public bool AddChestBox(ChestBox chestBox, int slotId)
	{
		// A negative slot, such as the -1 from GetEmptySlotIndex, is rejected with false; an index
		// past the end of the list throws.
		if (slotId >= 0)
		{
			allChestBoxes[slotId] = chestBox;
			if (OnChestBoxStatusUpdated != null)
				OnChestBoxStatusUpdated(allChestBoxes[slotId]);

			ChestBoxStatusManager.SaveChestBoxStatus(allChestBoxes);

			// chestboxIndex counts every box added here; since it is read before the increment,
			// the per-room counter only moves from the fifth box on.
			var chestboxIndex = PlayerPrefs.GetInt("chestboxIndex", 0);
			PlayerPrefs.SetInt("chestboxIndex", chestboxIndex + 1);

			// Clears this slot's main menu animation flag so the new box is treated as not yet
			// animated.
			PlayerPrefs.SetInt("chestbox_menuanim_" + slotId, 0);

			Singleton<ChestBoxController>.Instance.InvokeChestBoxGenerated_MainMenuEvent();
			if (chestboxIndex > 3)
            {
				RoomName roomType = ChestBoxController.GetCurrenRoom();
				var roomChestBoxIndex = PlayerPrefs.GetInt("chestboxIndex_" + roomType, 1);
				PlayerPrefs.SetInt("chestboxIndex_" + roomType, roomChestBoxIndex + 1);
			}

            // Per-type count and the reward time, saved as the DateTime.ToBinary value in text
            // form.
            var currentboxCount = PlayerPrefs.GetInt("chestbox_" + chestBox.type.ToString(), 0);
            PlayerPrefs.SetInt("chestbox_" + chestBox.type.ToString(), currentboxCount + 1);

			PlayerPrefs.SetString("lastChestRewardTime_"+ chestBox.type.ToString(), ChestBoxStatusManager.GetCurrentTime().ToBinary().ToString());

			return true;
		}
		return false;
	}

    /// <summary>
    /// Same steps as AddChestBox but with singlePlayer_ keys and the room taken from the box. The
    /// shared chestboxIndex stops rising at 4, so once it is reached the per-room branch runs on
    /// every add.
    /// </summary>
    public bool AddChestBox_SinglePlayer(ChestBox chestBox, int slotId)
    {
        if (slotId >= 0)
        {
            allChestBoxes[slotId] = chestBox;
            if (OnChestBoxStatusUpdated != null)
                OnChestBoxStatusUpdated(allChestBoxes[slotId]);

            ChestBoxStatusManager.SaveChestBoxStatus(allChestBoxes);

            var chestboxIndex = PlayerPrefs.GetInt("chestboxIndex", 0); // for single player chestbox rewarding 
			if (chestboxIndex <=3)
				PlayerPrefs.SetInt("chestboxIndex", chestboxIndex + 1);

			var singlePlayer_chestboxIndex = PlayerPrefs.GetInt("singlePlayer_chestboxIndex", 0);
			PlayerPrefs.SetInt("singlePlayer_chestboxIndex", singlePlayer_chestboxIndex + 1);

            PlayerPrefs.SetInt("chestbox_menuanim_" + slotId, 0);

            Singleton<ChestBoxController>.Instance.InvokeChestBoxGenerated_MainMenuEvent();
            if (chestboxIndex > 3)
            {
                var roomChestBoxIndex = PlayerPrefs.GetInt("singlePlayer_chestboxIndex_" + chestBox.roomName, 1); // for single player chestbox rewarding 
                PlayerPrefs.SetInt("singlePlayer_chestboxIndex_" + chestBox.roomName, roomChestBoxIndex + 1);
            }

            var currentboxCount = PlayerPrefs.GetInt("singlePlayer_chestbox_" + chestBox.type.ToString(), 0);
            PlayerPrefs.SetInt("singlePlayer_chestbox_" + chestBox.type.ToString(), currentboxCount + 1);

            PlayerPrefs.SetString("singlePlayer_lastChestRewardTime_" + chestBox.type.ToString(), ChestBoxStatusManager.GetCurrentTime().ToBinary().ToString());

            return true;
        }
        return false;
    }


    /// <summary>
    /// Same steps as AddChestBox_SinglePlayer, with every counter and time key prefixed rotate_.
    /// </summary>
    public bool AddChestBox_SinglePlayer_Rotate(ChestBox chestBox, int slotId)
    {
        if (slotId >= 0)
        {
            allChestBoxes[slotId] = chestBox;
            if (OnChestBoxStatusUpdated != null)
                OnChestBoxStatusUpdated(allChestBoxes[slotId]);

            ChestBoxStatusManager.SaveChestBoxStatus(allChestBoxes);

            var chestboxIndex = PlayerPrefs.GetInt("chestboxIndex", 0); // for single player chestbox rewarding 
            if (chestboxIndex <= 3)
                PlayerPrefs.SetInt("chestboxIndex", chestboxIndex + 1);

            var singlePlayer_chestboxIndex = PlayerPrefs.GetInt("rotate_singlePlayer_chestboxIndex", 0);
            PlayerPrefs.SetInt("rotate_singlePlayer_chestboxIndex", singlePlayer_chestboxIndex + 1);

            PlayerPrefs.SetInt("chestbox_menuanim_" + slotId, 0);

            Singleton<ChestBoxController>.Instance.InvokeChestBoxGenerated_MainMenuEvent();
            if (chestboxIndex > 3)
            {
                var roomChestBoxIndex = PlayerPrefs.GetInt("rotate_singlePlayer_chestboxIndex_" + chestBox.roomName, 1); // for single player chestbox rewarding 
                PlayerPrefs.SetInt("rotate_singlePlayer_chestboxIndex_" + chestBox.roomName, roomChestBoxIndex + 1);

            }

            var currentboxCount = PlayerPrefs.GetInt("rotate_singlePlayer_chestbox_" + chestBox.type.ToString(), 0);
            PlayerPrefs.SetInt("rotate_singlePlayer_chestbox_" + chestBox.type.ToString(), currentboxCount + 1);

            PlayerPrefs.SetString("rotate_singlePlayer_lastChestRewardTime_" + chestBox.type.ToString(), ChestBoxStatusManager.GetCurrentTime().ToBinary().ToString());

            return true;
        }
        return false;
    }


    bool isChestBoxEmpty(int index)
	{
		// Received counts as free, matching the test in GetAllEmptyChectBoxIndex.
		if (allChestBoxes[index].status == ChestBoxStatus.Empty || allChestBoxes[index].status == ChestBoxStatus.Received)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Starts Unlocking of ChestBox
	/// </summary>
	/// <param name="chestBox">Chest box.</param>
	public bool UnlockChestBox(ChestBox chestBox)
	{
		// Only one box may unlock at a time: if any box is already Unlocking, this returns false
		// and leaves chestBox unchanged.
		foreach (var item in allChestBoxes)
		{
			if (item.status == ChestBoxStatus.Unlocking)
				return false;
		}
		chestBox.Unlock();
		// The save sits inside the listener check, so with no subscriber the new status stays in
		// memory only.
		if (OnChestBoxStatusUpdated != null)
		{
			OnChestBoxStatusUpdated(chestBox);
			ChestBoxStatusManager.SaveChestBoxStatus(allChestBoxes);
		}
		return true;
	}
	public List<int> GetAllEmptyChectBoxIndex()
	{
		// Collects the positions of Empty or Received boxes in list order, which GetEmptySlotIndex
		// relies on for its lowest-index pick.
		List<int> emptyBoxes = new List<int>();
		int index = 0;
		foreach (var item in allChestBoxes)
		{
			if (item.status == ChestBoxStatus.Empty || item.status == ChestBoxStatus.Received)
			{
				emptyBoxes.Add(index);
			}
			index++;
		}
		return emptyBoxes;
	}
	/// <summary>
	/// Makes the box collectable at once, whatever time it has left.
	/// </summary>
	public void ForceCollectChestBox(ChestBox box)
	{
		int ticketCost = GetUnlockTicketCost(box);
		SetAvailableToCollect(box);
	}

	/// <summary>
	/// Returns 8 when another timer is running; otherwise the Hours component of the remaining
	/// time, raised to at least 1. For example 2h30m gives 2 and 45 minutes gives 1; days are not
	/// counted, so 1 day 2 hours gives 2.
	/// </summary>
	public int GetUnlockTicketCost(ChestBox box, bool isAnotherTimerRunning = false)
	{
		if (isAnotherTimerRunning)
			return 8;
		int hours = box.remainingTime.Hours;
		hours = Mathf.Clamp(hours, 1, hours);
		return hours;
	}

	/// <summary>
	/// Sets the chestbox to available to collect state
	/// </summary>
	/// <param name="chestBox">Chest box.</param>
	public void SetAvailableToCollect(ChestBox chestBox)
	{
		// Unlocked is the collectable state that CollectChestBox later turns into Received.
		chestBox.status = ChestBoxStatus.Unlocked;
		if (OnChestBoxStatusUpdated != null)
		{
			OnChestBoxStatusUpdated(chestBox);
			ChestBoxStatusManager.SaveChestBoxStatus(allChestBoxes);
		}
	}


	/// <summary>
	/// Updates the chest box status.
	/// </summary>
	/// <param name="chestBox">Chest box.</param>
	public void UpdateChestBoxStatus(ChestBox chestBox)
	{
		if (OnChestBoxStatusUpdated != null)
		{
			OnChestBoxStatusUpdated(chestBox);
			ChestBoxStatusManager.SaveChestBoxStatus(allChestBoxes);
		}
	}

	/// <summary>
	/// Collects the chest box.
	/// </summary>
	/// <param name="chestBox">Chest box.</param>
	public void CollectChestBox(ChestBox chestBox)
	{
		// Received marks the slot free again, and the type is cleared to Undefined so it no longer
		// reads as a box of its old kind.
		chestBox.status = ChestBoxStatus.Received;
		chestBox.type = ChestBoxType.Undefined;
		if (OnChestBoxStatusUpdated != null)
		{
			OnChestBoxStatusUpdated(chestBox);
			ChestBoxStatusManager.SaveChestBoxStatus(allChestBoxes);
		}
	}

	public void ResetAll()
	{
		// Clears saved chest state, then rebuilds the slots a second later as at start.
		ChestBoxStatusManager.ResetAll();
		Invoke("InitializeChestBoxSlots", 1f);
	}

	public static RoomName GetCurrenRoom()
	{
		// The room type text is parsed to an int, with -1 given as the fallback; any value that is
		// not a defined RoomName gives Beginner.
		if (Enum.IsDefined(typeof(RoomName), (RoomName)PhotonSingleton<NetworkManager>.Instance.RoomType.TryParseInt(-1))){
			return (RoomName)PhotonSingleton<NetworkManager>.Instance.RoomType.TryParseInt(-1);
		}
		return RoomName.Beginner;
	}

	public static int GetLevelUpStars()
	{
		// The level-up star count is the player's UserRank.
		return UserProfile.Instance.userData.UserRank;
	}

    public List<string> Badge_Categories = new List<string>();

    private void OnDisable()
    {
        // Joins the categories with commas and no trailing comma so Start can split them again,
        // e.g. [a, b] becomes "a,b"; an empty list saves an empty string.
        string str = string.Empty;
        if(Badge_Categories.Count>0)
        {
            for(int i=0; i<Badge_Categories.Count; i++)
            {
                if (i == Badge_Categories.Count - 1)
                {
                    str += Badge_Categories[i];
                }
                else
                {
                    str += Badge_Categories[i] + ",";
                }
            }
        }
        PlayerPrefs.SetString("Puzzle_Badge_cdiscovery", str);
    }
}
