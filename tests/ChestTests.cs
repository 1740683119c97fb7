using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ChestTests
{
    // The chest screen listens to slot updates; the controller saves unlock and collect changes only then.
    static readonly List<ChestBox> shown = new List<ChestBox>();

    /// <summary>
    /// The static constructor runs once per process, and nothing ever clears shown, so it keeps
    /// every box announced by every test. That is why only its last entry is compared.
    /// </summary>
    static ChestTests()
    {
        ChestBoxController.OnChestBoxStatusUpdated += box => shown.Add(box);
    }

    // The menu's chest objects, after the controller's one-second slot setup.
    static ChestBoxController Start()
    {
        GameObject menu = new GameObject("ChestBoxController");
        ChestBoxController chests = menu.AddComponent<ChestBoxController>();
        menu.AddComponent<ChestBoxModuleDemo>();
        // Running 1.1 seconds rather than exactly 1 makes sure the setup delay has passed on the
        // engine clock before the test reads any slot.
        Engine.RunSeconds(1.1f);
        return chests;
    }

    static ChestBoxController Restart(ChestBoxController chests)
    {
        UnityEngine.Object.Destroy(chests.gameObject);
        // Unity's Destroy takes effect at the end of a frame, so one frame is run before the
        // rebuild. This keeps the old controller from living alongside the new one.
        Engine.Frame();
        return Start();
    }

    // What a win does: a new chest for the first free slot, added through the mode's own path.
    static bool Win(ChestBoxController chests, Func<ChestBox, int, bool> add)
    {
        // The first free slot both receives the chest and is passed to the reward manager, which
        // builds the chest for that slot.
        int index = chests.GetEmptySlotIndex(false);
        return add(ChestBoxRewardManager.GetNewChestBox(index), index);
    }

    static string Slots(ChestBoxController chests)
    {
        // For example, a fresh start with the tutorial chest gives
        // "Wooden:Locked,Undefined:Empty,Undefined:Empty,Undefined:Empty".
        return string.Join(",", chests.allChestBoxes.ConvertAll(b => b.type + ":" + b.status));
    }

    [Fact]
    public void SlotsRestoredAtStartTutorialChestOnceAndKeptOverRestart()
    {
        Engine.Reset();
        // The flag is set to 0 before the start. The test expects the start to raise it to 1, mark
        // ChestHelpDone and place a single Wooden chest in slot 0.
        PlayerPrefs.SetInt("DoEnablehelpFlow_Instant", 0);
        ChestBoxController chests = Start();
        Assert.Equal("Wooden:Locked,Undefined:Empty,Undefined:Empty,Undefined:Empty", Slots(chests));
        Assert.Equal(1, PlayerPrefs.GetInt("DoEnablehelpFlow_Instant"));
        Assert.Equal(1, PlayerPrefs.GetInt("ChestHelpDone"));

        // A resume restores the slots again without a second tutorial chest.
        Engine.SendApplicationPause(true);
        Engine.SendApplicationPause(false);
        Engine.RunSeconds(1f);
        // Slots 1 to 3 are still empty after the pause and resume, so the resume added no second
        // tutorial chest.
        Assert.Equal(new List<int> { 1, 2, 3 }, chests.GetAllEmptyChectBoxIndex());

        // With this room type, the test expects the next win to give a Silver chest from the
        // Advanced room: three hours to unlock, 150 coins and 1 ticket.
        PhotonSingleton<NetworkManager>.Instance.RoomType = "2";
        Win(chests, chests.AddChestBox);
        Assert.True(chests.UnlockChestBox(chests.allChestBoxes[0]));
        chests = Restart(chests);
        Assert.Equal("Wooden:Unlocking,Silver:Locked,Undefined:Empty,Undefined:Empty", Slots(chests));
        ChestBox silver = chests.allChestBoxes[1];
        Assert.Equal("Advanced", silver.roomName);
        Assert.Equal(TimeSpan.FromHours(3), silver.remainingTime);
        Assert.Equal(new[] { GameRewardType.coin, GameRewardType.ticket }, silver.reward.ConvertAll(r => r.rewardType));
        Assert.Equal(new[] { 150, 1 }, silver.reward.ConvertAll(r => r.rewardValue));
        // The unlock timer counts from its saved start, also across the restart.
        TimeSpan left = chests.allChestBoxes[0].remainingTime;
        // The Wooden chest unlocks over 30 minutes. Restart ran the engine for about a second, so
        // the time left falls just under 30 minutes; a timer that restarted on load would show a
        // full 30.
        Assert.True(left > TimeSpan.FromMinutes(29) && left < TimeSpan.FromMinutes(30));
    }

    [Fact]
    public void WinsFillTheFirstFreeSlotUntilAllAreFull()
    {
        Engine.Reset();
        ChestBoxController chests = Start();
        Assert.True(Win(chests, chests.AddChestBox));
        Assert.True(Win(chests, chests.AddChestBox_SinglePlayer));
        Assert.True(Win(chests, chests.AddChestBox_SinglePlayer_Rotate));
        // Collecting the chest in slot 1 frees that slot, so the next win goes there and not into
        // slot 3.
        chests.CollectChestBox(chests.allChestBoxes[1]);
        Assert.True(Win(chests, chests.AddChestBox_SinglePlayer));
        Assert.True(Win(chests, chests.AddChestBox));
        Assert.Equal("Wooden:Locked,Golden:Locked,Wooden:Locked,Silver:Locked", Slots(chests));
        Assert.Equal(-1, chests.GetEmptySlotIndex(true));
        Assert.False(Win(chests, chests.AddChestBox));
        Assert.False(Win(chests, chests.AddChestBox_SinglePlayer_Rotate));
        Assert.Equal("Wooden:Locked,Golden:Locked,Wooden:Locked,Silver:Locked", Slots(chests));
        // After five successful wins the counters read 5 overall, 2 single-player, 1 rotate and 2
        // Beginner. The two refused wins on full slots left every counter unchanged.
        Assert.Equal(5, PlayerPrefs.GetInt("chestboxIndex"));
        Assert.Equal(2, PlayerPrefs.GetInt("singlePlayer_chestboxIndex"));
        Assert.Equal(1, PlayerPrefs.GetInt("rotate_singlePlayer_chestboxIndex"));
        Assert.Equal(2, PlayerPrefs.GetInt("chestboxIndex_Beginner"));
    }

    [Fact]
    public void OneChestUnlocksAtATimeAndIsCollectedWithItsRewards()
    {
        Engine.Reset();
        // With one-second frames, the half-hour run below stays short in frame count.
        Engine.DeltaTime = 1f;
        ChestBoxController chests = Start();
        Win(chests, chests.AddChestBox);
        Win(chests, chests.AddChestBox);
        ChestBox wooden = chests.allChestBoxes[0], silver = chests.allChestBoxes[1];
        Assert.True(chests.UnlockChestBox(wooden));
        Assert.False(chests.UnlockChestBox(silver));
        Assert.Equal(ChestBoxStatus.Locked, silver.status);

        // At 29 minutes the chest is still unlocking. After 61 more seconds it is unlocked, and
        // the status event has just delivered this same box.
        Engine.RunSeconds(29 * 60);
        Assert.Equal(ChestBoxStatus.Unlocking, wooden.status);
        Engine.RunSeconds(61);
        Assert.Equal(ChestBoxStatus.Unlocked, wooden.status);
        Assert.Same(wooden, shown[shown.Count - 1]);

        Assert.Equal(GameRewardType.coin, wooden.reward[0].rewardType);
        Assert.Equal(50, wooden.reward[0].rewardValue);
        chests.CollectChestBox(wooden);
        // Once the first chest is collected, the next one may start unlocking.
        Assert.True(chests.UnlockChestBox(silver));
        chests = Restart(chests);
        // The collected slot reads Undefined:Received after the restart, yet
        // GetEmptySlotIndex(false) gives 0, so a received slot counts as free.
        Assert.Equal("Undefined:Received,Silver:Unlocking,Undefined:Empty,Undefined:Empty", Slots(chests));
        Assert.Equal(0, chests.GetEmptySlotIndex(false));
    }

    [Fact]
    public void ForceCollectCostsTheHoursLeftInTickets()
    {
        Engine.Reset();
        ChestBoxController chests = Start();
        Win(chests, chests.AddChestBox);
        Win(chests, chests.AddChestBox);
        ChestBox wooden = chests.allChestBoxes[0], silver = chests.allChestBoxes[1];
        chests.UnlockChestBox(silver);
        Engine.RunSeconds(1.5f);
        // These are the costs the test pins. The unlocking silver chest costs 2, a moment into its
        // three hours. The locked wooden chest costs 1, and 8 when the second argument is true.
        Assert.Equal(2, chests.GetUnlockTicketCost(silver));
        Assert.Equal(1, chests.GetUnlockTicketCost(wooden));
        Assert.Equal(8, chests.GetUnlockTicketCost(wooden, true));

        // Force-collecting marks the silver chest Unlocked, which frees the single unlocking place
        // for the wooden chest.
        chests.ForceCollectChestBox(silver);
        Assert.Equal(ChestBoxStatus.Unlocked, silver.status);
        Assert.True(chests.UnlockChestBox(wooden));
    }

    [Fact]
    public void DemoResetEmptiesEverySlot()
    {
        Engine.Reset();
        ChestBoxController chests = Start();
        ChestBoxModuleDemo demo = chests.GetComponent<ChestBoxModuleDemo>();
        demo.AddChestBox();
        demo.AddChestBox();
        chests.UnlockChestBox(chests.allChestBoxes[0]);
        demo.Reset();
        Engine.RunSeconds(1.1f);
        // Reset, followed by the setup delay, empties the slots that held the two demo chests, one
        // of them unlocking.
        Assert.Equal("Undefined:Empty,Undefined:Empty,Undefined:Empty,Undefined:Empty", Slots(chests));
        chests = Restart(chests);
        // All four slots are still empty after the restart, so the reset was saved, not only
        // applied in memory.
        Assert.Equal(new List<int> { 0, 1, 2, 3 }, chests.GetAllEmptyChectBoxIndex());
    }
}
