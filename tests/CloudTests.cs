/*
 * Runs the game's sync methods against a local DynamoDB and checks the stored items by key. Each
 * test gets its own temporary data folder: the constructor points UNITY_PERSISTENT_DATA_PATH at
 * it, and Dispose restores the old value and deletes the folder, so no saved file carries over to
 * another test. A test seeds rows with Profile or Put, starts the menu with StartGame (which
 * resets the engine and runs it until idle), calls DataBaseManager methods and runs until idle
 * again before reading items. Rows shared between tests, and process-wide settings, are undone in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon.DynamoDBv2.Model;
using UnityEngine;
using Xunit;
using static Cloud;

// Cloud profile sync against moto (stubs/services.sh start); records are read back with the real SDK.
public class CloudTests : IDisposable
{
    /// <summary>
    /// The value in force before the test, restored by Dispose.
    /// </summary>
    readonly string dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
    /// <summary>
    /// A new folder name for each test instance, since xUnit builds one instance per test.
    /// </summary>
    readonly string install = Path.Combine(Path.GetTempPath(), "cloud-tests", Guid.NewGuid().ToString());

    public CloudTests() => Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", install);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        Directory.Delete(install, true);
    }

    /// <summary>
    /// jigsaw_userprofile is keyed by UniqueId alone.
    /// </summary>
    static Dictionary<string, AttributeValue> Item(string id) => Get("jigsaw_userprofile", ("UniqueId", S(id)));

    [Fact]
    public void FirstStartInsertsTheProfile()
    {
        DataBaseManager db = StartGame();
        // A fresh install gets a new region-prefixed id, saves it locally and marks the data as
        // inserted.
        Assert.StartsWith("us-east-1:", db.UniqueId);
        Assert.Equal(db.UniqueId, PlayerPrefs.GetString("UserUniqueId"));
        Assert.Equal(1, PlayerPrefs.GetInt("IsDataInserted"));
        Dictionary<string, AttributeValue> item = Item(db.UniqueId);
        // The first insert counts one playing day and carries the local coin balance and installed
        // app version.
        Assert.Equal("1", item["TotalPlayingDays"].N);
        Assert.Equal(UserProfile.Instance.userData.CoinBalance.ToString(), item["CoinBalance"].N);
        Assert.Equal(UserProfile.Instance.AppVersion, item["InstalledVersion"].S);
    }

    [Fact]
    public void LaterStartLoadsAndMergesByRankAndXp()
    {
        // Higher cloud rank: the cloud profile comes down, pending coins are credited and written back.
        string ahead = Profile(5, ("CoinsToAdd", N(50)), ("TimeModeWins", N(4)));
        StartGame(ahead);
        Assert.Equal(5, UserProfile.Instance.userData.UserRank);
        // The cloud balance is 700 and 50 coins are pending, so the loaded balance is 750. The
        // cloud row then holds 750 with CoinsToAdd back at 0, so the credit is not applied again
        // on the next start.
        Assert.Equal(750, UserProfile.Instance.userData.CoinBalance);
        Assert.Equal(4, UserProfile.Instance.userData.TimeModeWins);
        Assert.Equal("750", Item(ahead)["CoinBalance"].N);
        Assert.Equal("0", Item(ahead)["CoinsToAdd"].N);

        // A cloud avatar id that no avatar of the device has: the load still ends, the credited coins go up once.
        string unknownAvatar = Profile(5, ("AvtarId", N(9)), ("CoinsToAdd", N(50)));
        StartGame(unknownAvatar);
        Assert.Equal(9, UserProfile.Instance.userData.AvtarId);
        // A balance of 750 rather than 800 shows the pending 50 was credited a single time, even
        // with the unknown avatar.
        Assert.Equal("750", Item(unknownAvatar)["CoinBalance"].N);
        Assert.Equal("0", Item(unknownAvatar)["CoinsToAdd"].N);

        // Same rank, more XP on the device: the local profile goes up.
        string behind = Profile(1, ("currentLevelAchievedExPoints", N(3)), ("CoinsToAdd", N(50)));
        // The callback runs after UserProfile exists but before DataBaseManager starts, so the
        // sync compares this local profile (rank 1, 9 XP) with the cloud's (rank 1, 3 XP).
        StartGame(behind, local: local => { local.UserRank = 1; local.currentLevelAchievedExPoints = 9; local.CoinBalance = 40; });
        Assert.Equal("9", Item(behind)["currentLevelAchievedExPoints"].N);
        // The local profile wins, yet the pending 50 coins from the cloud are still added to it:
        // 40 + 50 = 90.
        Assert.Equal(90, UserProfile.Instance.userData.CoinBalance);
    }

    [Fact]
    public void UpdateUserProfileDataPushesTheLocalProfile()
    {
        DataBaseManager db = StartGame();
        UserProfileData local = UserProfile.Instance.userData;
        local.CoinBalance = 321;
        local.UserNickName = "Ann";
        local.TotalPlayedTime = 900;
        local.TotalPlayingDays = 3;
        db.UpdateUserProfileData(local);
        Engine.RunUntilIdle();
        Dictionary<string, AttributeValue> item = Item(db.UniqueId);
        Assert.Equal("321", item["CoinBalance"].N);
        Assert.Equal("Ann", item["UserNickName"].S);
        // The expected averages follow from the values set above: 900 played time over 3 days
        // gives 300, and ActivePlayingDays is expected to be 1.
        Assert.Equal("300", item["AveragePlayedTime"].N);
        Assert.Equal("1", item["ActivePlayingDays"].N);
    }

    [Fact]
    public void SingleFieldUpdatesChangeTheirAttributes()
    {
        DataBaseManager db = StartGame();
        UserProfileData d = UserProfile.Instance.userData;
        d.CoinBalance = 11; d.TicketBalance = 12; d.PurchasedCoins = 13; d.PurchasedTickets = 14; d.SpentCoins = 15; d.SpentTickets = 16;
        d.UserNickName = "Nick"; d.AvtarId = 4; d.CompletedAchievementIds = "1_2"; d._35PieceRotateMatchPlayedCount = 7;
        d.UpdatedDateTime = "2030-01-02 03:04:05";
        db.UpdateServerCoinsTicketsData(); db.UpdatePurchasedCoinsData(); db.UpdateSpentCoinsData(); db.UpdatePurchasedTicketsData();
        db.UpdateSpentTicketsData(); db.UpdateNickNameData(); db.UpdateAvtarData(); db.UpdateCompletedAchievementData();
        db.UpdatePlayerPlayData(); db.UpdateVersionUpdateDateTimeData();
        Engine.RunUntilIdle();
        Dictionary<string, AttributeValue> item = Item(db.UniqueId);
        string[] expected = { "CoinBalance=11", "TicketBalance=12", "PurchasedCoins=13", "PurchasedTickets=14", "SpentCoins=15", "SpentTickets=16",
            "UserNickName=Nick", "AvtarId=4", "CompletedAchievementIds=1_2", "_35PieceRotateMatchPlayedCount=7", "UpdatedDateTime=2030-01-02 03:04:05" };
        // Each attribute is rebuilt as "name=value" from whichever of S or N it carries. Comparing
        // the whole arrays makes a failure show which attribute differs.
        Assert.Equal(expected, expected.Select(e => e.Split('=')[0]).Select(k => k + "=" + (item[k].S ?? item[k].N)));
    }

    [Fact]
    public void TournamentCountersAreKeyedByUniqueId()
    {
        DataBaseManager db = StartGame();
        // Three local retries are expected to end up in both retry attributes of the level. The
        // level count becomes 1 and the local retry count is then zeroed.
        PlayerPrefs.SetInt("TournamentRetries", 3);
        db.UpdateUserTournamentCount("Level_7");
        db.UpdateUserTournamentRetries();
        db.UpdateUserTournamentTotalRetries();
        Engine.RunUntilIdle();
        Dictionary<string, AttributeValue> item = Item(db.UniqueId);
        Assert.Equal("1", item["Level_7"].N);
        Assert.Equal("3", item["Level_7_Tournament_Retries"].N);
        Assert.Equal("3", item["Level_7_Tournament_Total_Retries"].N);
        Assert.Equal(0, PlayerPrefs.GetInt("TournamentRetries"));
    }

    [Fact]
    public void InsertAndUpdateUserPurchaseDataRecordAPurchase()
    {
        DataBaseManager db = StartGame();
        // InAppDataManager.instance must exist before the order id can be set on it, so its start
        // is run first.
        new GameObject("InAppDataManager").AddComponent<InAppDataManager>();
        Engine.RunUntilIdle();
        // Order_Id keys the purchase table, so a new id per run avoids an item left from an
        // earlier run.
        string order = "GPA." + Guid.NewGuid();
        InAppDataManager.instance.OrderReceiptId = order;
        PlayerPrefs.SetString("ProductId", "com.lannolin.jigsaw.puzzles.coins1");
        DataBaseManager.RequestStatus? status = null;
        db.InsertUserPurchaseData(false, s => status = s);
        Engine.RunUntilIdle();
        // The update step writes the verify status passed in, which shows as AFVarifyStatus 1.
        db.UpdateUserPurchaseData(1);
        Engine.RunUntilIdle();
        Assert.Equal(DataBaseManager.RequestStatus.Success, status);
        Dictionary<string, AttributeValue> item = Get("jigsaw_userpurchase", ("Order_Id", S(order)));
        Assert.Equal(db.UniqueId, item["Unique_Id"].S);
        Assert.Equal("com.lannolin.jigsaw.puzzles.coins1", item["Sku"].S);
        Assert.Equal("Consumable", item["InAppType"].S);
        Assert.Equal("1", item["AFVarifyStatus"].N);
    }

    [Fact]
    public void GetAllConstantsValuesFlagsAnAvailableUpdate()
    {
        // Versions compare part by part: installed 2.0 is newer than 1.10, so no update is offered.
        Put("Jigsaw_Constants", new Dictionary<string, AttributeValue> { { "ConstantName", S("Google_Update_Version") }, { "ConstantValue", S("1.10") } });
        try
        {
            // The callback sets the installed version before DataBaseManager starts, so the
            // constants fetch compares against 2.0.
            StartGame(local: local => UserProfile.Instance.AppVersion = "2.0");
            Assert.Equal(0, PlayerPrefs.GetInt("UpdateAvailable"));
            Assert.False(UserProfile.Instance.doShowUpdateScreen);

            // 999.9 is newer than the installed version, so this start should flag the update and
            // show the update screen.
            Put("Jigsaw_Constants", new Dictionary<string, AttributeValue> { { "ConstantName", S("Google_Update_Version") }, { "ConstantValue", S("999.9") } });
            StartGame();
            Assert.Equal(1, PlayerPrefs.GetInt("UpdateAvailable"));
            Assert.Equal("999.9", PlayerPrefs.GetString("AvailableAppVersion"));
            Assert.True(UserProfile.Instance.doShowUpdateScreen);
        }
        finally
        {
            // Removing the constant keeps later starts from seeing an update version.
            Db.DeleteItemAsync("Jigsaw_Constants", new Dictionary<string, AttributeValue> { { "ConstantName", S("Google_Update_Version") } }).Wait();
        }
    }

    [Fact]
    public void CheckIfUserProfileExistAndGetFriendDetailsAfterAFacebookIdIsSet()
    {
        string fb = "fb" + Guid.NewGuid(), friend = "fb" + Guid.NewGuid();
        // Two profiles share the account's Facebook id, at ranks 7 and 3. A third profile, under
        // another id, stands for a friend.
        string high = Profile(7, ("FacebookId", S(fb)), ("Level_7_Tournament_Retries", N(2))), low = Profile(3, ("FacebookId", S(fb)));
        Profile(9, ("FacebookId", S(friend)), ("UserNickName", S("Pal")));

        DataBaseManager db = StartGame();
        FacebookManager facebook = Singleton<FacebookManager>.Instance;
        facebook.meId = fb;
        db.CheckIfUserProfileExist(fb, facebook.defaultId);
        Engine.RunUntilIdle();
        // The best of the account's profiles replaces the device's own.
        Assert.Equal(new[] { high, low }, db.lstProfileData.Select(p => p.UniqueId));
        Assert.Equal(high, db.UniqueId);
        Assert.Equal(high, PlayerPrefs.GetString("UserUniqueId"));
        Assert.Equal(7, UserProfile.Instance.userData.UserRank);
        Assert.Equal(2, PlayerPrefs.GetInt("TournamentRetries"));

        // The friend is listed by id only, and GetFriendDetails is expected to fill in that
        // entry's profile from the cloud.
        facebook.lstPlayingFriendsData.Add(new PlayingFriendsData { Id = friend });
        db.GetFriendDetails(friend);
        Engine.RunUntilIdle();
        Assert.Equal("Pal", facebook.lstPlayingFriendsData[0].ProfileData.UserNickName);
        Assert.Equal(9, facebook.lstPlayingFriendsData[0].ProfileData.UserRank);
    }

    [Fact]
    public void IsTestDeviceAsksDevicesInfo()
    {
        // A device whose advertising id DevicesInfo lists is a test device; a new device with an id of its own is not.
        string adId = Environment.GetEnvironmentVariable("UNITY_ADVERTISING_ID");
        string listed = "test-device-" + Guid.NewGuid();
        Put("DevicesInfo", new Dictionary<string, AttributeValue> { { "AdvertiseId", S(listed) } });
        Environment.SetEnvironmentVariable("UNITY_ADVERTISING_ID", listed);
        try
        {
            DataBaseManager db = StartGame();
            // The -1 default tells apart a flag that was never written from one written as 0.
            Assert.Equal(1, PlayerPrefs.GetInt("isLocalTestDevice", -1));
            Assert.True(db.isTestDevice());
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_ADVERTISING_ID", adId);
            Db.DeleteItemAsync("DevicesInfo", new Dictionary<string, AttributeValue> { { "AdvertiseId", S(listed) } }).Wait();
        }
        // The listed row is gone and the old advertising id is back, so a new start is expected to
        // store 0 and report no test device.
        DataBaseManager other = StartGame();
        Assert.Equal(0, PlayerPrefs.GetInt("isLocalTestDevice", -1));
        Assert.False(other.isTestDevice());
    }

    [Fact]
    public void ClearAllLocalDataForgetsTheDeviceProfile()
    {
        DataBaseManager db = StartGame();
        string id = db.UniqueId;
        UserProfile.Instance.userData.CoinBalance = 999;
        db.ClearAllLocalData();
        // Local data is cleared, but the test expects the cloud item for the old id to remain.
        Assert.Equal(string.Empty, db.UniqueId);
        Assert.Equal(string.Empty, PlayerPrefs.GetString("UserUniqueId"));
        Assert.Equal(0, UserProfile.Instance.userData.CoinBalance);
        Assert.NotEmpty(Item(id));
    }

    [Fact]
    public void WithNoConnectionNothingIsSent()
    {
        string known = Profile(5);
        try
        {
            // Setting reachability inside the callback makes it take effect before DataBaseManager
            // starts, so even the first sync sees no connection. The setting is process-wide, so
            // the finally block restores it.
            DataBaseManager db = StartGame(known, local: local => Application.internetReachability = NetworkReachability.NotReachable);
            UserProfile.Instance.userData.CoinBalance = 5;
            db.UpdateUserProfileData(UserProfile.Instance.userData);
            db.UpdateNickNameData();
            DataBaseManager.RequestStatus? status = null;
            db.InsertUserPurchaseData(false, s => status = s);
            Engine.RunUntilIdle();
            // The purchase insert reports Exception. The rank 5 cloud profile never loaded, and
            // the cloud row still holds its seeded coins and no nickname.
            Assert.Equal(DataBaseManager.RequestStatus.Exception, status);
            Assert.NotEqual(5, UserProfile.Instance.userData.UserRank);
            Assert.Equal("700", Item(known)["CoinBalance"].N);
            Assert.False(Item(known).ContainsKey("UserNickName"));
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
