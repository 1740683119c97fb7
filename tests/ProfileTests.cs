/*
 * Checks the player profile through its screens and counters: the balances shown by the currency
 * labels, the nickname popup, and local profile data that has to survive a restart. Each test
 * calls Start, which resets the engine over a wiped DataDir and adds the UserProfile and
 * StackManager components that the screens reach through their Instance properties. Restart shuts
 * the engine down and starts again with the folder kept, so the next UserProfile sees only what
 * the previous one wrote there.
 */
using System;
using System.IO;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests
{
    static readonly string DataDir = Path.Combine(Path.GetTempPath(), "profile-tests");

    static ProfileTests()
    {
        // Runs once before any test of this class; TournamentTests swaps the same variable per
        // instance and puts it back in Dispose.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataDir);
    }

    // A fresh engine over an empty data folder, with the menu managers the profile screens use.
    static void Start(bool clearData = true)
    {
        Engine.Reset();
        // Restart passes false so the files written before the shutdown are loaded again.
        if (clearData && Directory.Exists(DataDir))
        {
            Directory.Delete(DataDir, true);
        }
        Directory.CreateDirectory(DataDir);
        GameObject managers = new GameObject("Managers");
        managers.AddComponent<UserProfile>();
        managers.AddComponent<StackManager>();
        // One frame lets the new managers start before a test reads UserProfile.Instance or
        // StackManager.Instance.
        Engine.Frame();
    }

    static void Restart()
    {
        Engine.Shutdown();
        Start(false);
    }

    static void Type(InputField field, string text)
    {
        field.text = text;
        // Setting text alone does not raise onEndEdit, so the event is invoked by hand with the
        // same string.
        field.onEndEdit.Invoke(text);
    }

    // A button press on the popup's handler, as the popup's button delivers it.
    static void Press(Action<Transform> handler, Component button)
    {
        handler(button.transform);
        // The 0.6 seconds let whatever the press starts finish before the caller checks the screen
        // stack.
        Engine.RunSeconds(0.6f);
    }

    [Fact]
    public void CountersShowBalanceAndFollowAddAndDeduct()
    {
        Start();
        Text coins = new GameObject("Coins").AddComponent<GameCurrency>().txtCurrency;
        Text tickets = new GameObject("Tickets").AddComponent<GameCurrencyTicket>().txtCurrency;
        Engine.RunSeconds(0.1f);
        // Fresh data starts at 500 coins and 10 tickets, and the labels need a short run to show
        // them.
        Assert.Equal("500", coins.text);
        Assert.Equal("10", tickets.text);

        UserProfile.AddCoins(100, true, "free");
        UserProfile.DeductTickets(4);
        Engine.RunSeconds(0.1f);
        Assert.Equal("600", coins.text);
        // 500 + 100 = 600 coins and 10 - 4 = 6 tickets.
        Assert.Equal("6", tickets.text);

        UserProfile.DeductCoins(250);
        Engine.RunSeconds(0.1f);
        Assert.Equal("350", coins.text);
        // 600 - 250 = 350; the 100 added coins are not counted in SpentCoins, so it is 250.
        Assert.Equal(250, UserProfile.Instance.userData.SpentCoins);
    }

    [Fact]
    public void NicknameIsSavedKeptAfterRestartAndAvatarShopOpens()
    {
        Start();
        Text shown = StackManager.Instance.SpawnUIScreen("UserProfilePopup", false, true).GetComponent<UserProfilePopup>().txtNickName;
        Assert.Equal("Player", shown.text);
        AddNickNamePopup popup = StackManager.Instance.SpawnUIScreen("AddNickNamePopup", false, true).GetComponent<AddNickNamePopup>();
        Engine.Frame();
        InputField field = popup.transform.Find("inputField").GetComponent<InputField>();
        Button save = popup.transform.Find("saveButton").GetComponent<Button>();
        Type(field, "Bob");
        // A non-empty name enables Save, and an empty one disables it.
        Assert.True(save.interactable);
        Type(field, "");
        Assert.False(save.interactable);

        Press(popup.OnEditButtonPressed, popup);
        Assert.Equal("ShopScreenAvatars", StackManager.Instance.PeekScreen().name);
        StackManager.Instance.OnBackButtonPressed(true);
        Engine.RunSeconds(0.6f);

        Type(field, "Ann");
        Press(popup.OnSaveButtonPressed, save);
        // Saving updates the label of the profile popup opened first and closes the nickname
        // popup, which leaves UserProfilePopup on top.
        Assert.Equal("Ann", shown.text);
        Assert.Equal("UserProfilePopup", StackManager.Instance.PeekScreen().name);

        Restart();
        Assert.Equal("Ann", UserProfile.Instance.userData.UserNickName);
    }

    [Fact]
    public void LocalDataSurvivesRestart()
    {
        Start();
        UserProfile profile = UserProfile.Instance;
        UserProfile.AddTickets(7, true, "Purchased");
        profile._avatarDetails.Find(a => a.avatarId == "3").isAvatarUnlocked = true;
        // Unlocked ids are kept as an underscore-joined string; fresh data holds "1", so adding
        // "_3" gives "1_3".
        profile.userData.UnlockAvtarId += "_3";
        profile.UpdateAvatarsData(AWSUpdateProfile.None);
        profile.BGDetails.Find(b => b.backgroundId == "4").isBackgroundUnlocked = true;
        profile.userData.UnlockBackgroundId += "_4";
        UserProfile.DeductCoins(100);
        profile.UpdateBackgroundsData(AWSUpdateProfile.SpentCoins);
        profile.UpdateAchievementsProgress(62);
        // Reporting achievement 62 twice leaves it stored once.
        profile.UpdateAchievementsProgress(62);

        Restart();
        profile = UserProfile.Instance;
        Assert.Equal(400, UserProfile.CoinBalance);
        // Traced: coins 500 - 100 = 400; tickets 10 + 7 = 17, and the "Purchased" source also
        // counts the 7 in PurchasedTickets.
        Assert.Equal(17, UserProfile.TicketBalance);
        Assert.Equal(7, profile.userData.PurchasedTickets);
        Assert.True(profile._avatarDetails.Find(a => a.avatarId == "3").isAvatarUnlocked);
        Assert.Equal("1_3", profile.userData.UnlockAvtarId);
        Assert.True(profile.BGDetails.Find(b => b.backgroundId == "4").isBackgroundUnlocked);
        Assert.Equal("1_2_4", profile.userData.UnlockBackgroundId);
        Assert.Equal("62", profile.userData.CompletedAchievementIds);
    }
}
