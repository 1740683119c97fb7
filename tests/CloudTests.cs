using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using UnityEngine;
using Xunit;

// Cloud profile sync against moto (stubs/services.sh start); records are read back with the real SDK.
public class CloudTests : IDisposable
{
    static readonly string Installs = Path.Combine(Path.GetTempPath(), "cloud-tests");
    readonly string dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        Directory.Delete(Installs, true);
    }

    static readonly AmazonDynamoDBClient Db = new AmazonDynamoDBClient(new BasicAWSCredentials("test", "test"), RegionEndpoint.USEast1);

    static string NewId() => "us-east-1:" + Guid.NewGuid();

    static AttributeValue N(int n) => new AttributeValue { N = n.ToString() };

    static Dictionary<string, AttributeValue> Item(string id, string table = "jigsaw_userprofile", string key = "UniqueId")
        => Db.GetItemAsync(table, new Dictionary<string, AttributeValue> { { key, new AttributeValue(id) } }).Result.Item;

    static void Put(Dictionary<string, AttributeValue> item, string table = "jigsaw_userprofile") => Db.PutItemAsync(table, item).Wait();

    static Dictionary<string, AttributeValue> Profile(string id, int rank, int xp = 0) => new Dictionary<string, AttributeValue>
    {
        { "UniqueId", new AttributeValue(id) }, { "UserRank", N(rank) }, { "currentLevelAchievedExPoints", N(xp) },
        { "CoinBalance", N(700) }, { "CoinsToAdd", N(50) }, { "UnlockAvtarId", new AttributeValue("1") }, { "AvtarId", N(1) }, { "TimeModeWins", N(4) }
    };

    // The game's start on a fresh install (or a known one): the profile, then DataBaseManager, whose Start sets the sync going.
    static DataBaseManager StartGame(string knownId = null, Action<UserProfileData> local = null)
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Installs, Guid.NewGuid().ToString()));
        if (knownId != null)
        {
            PlayerPrefs.SetString("UserUniqueId", knownId);
            PlayerPrefs.SetInt("IsDataInserted", 1);
        }
        new GameObject("UserProfile").AddComponent<UserProfile>();
        new GameObject("DiscoveryScreenManager").AddComponent<DiscoveryScreenManager>();
        local?.Invoke(UserProfile.Instance.userData);
        DataBaseManager db = new GameObject("DataBaseManager").AddComponent<DataBaseManager>();
        Engine.RunUntilIdle();
        return db;
    }

    [Fact]
    public void FirstStartInsertsTheProfile()
    {
        DataBaseManager db = StartGame();
        Assert.StartsWith("us-east-1:", db.UniqueId);
        Assert.Equal(db.UniqueId, PlayerPrefs.GetString("UserUniqueId"));
        Assert.Equal(1, PlayerPrefs.GetInt("IsDataInserted"));
        Dictionary<string, AttributeValue> item = Item(db.UniqueId);
        Assert.Equal("1", item["TotalPlayingDays"].N);
        Assert.Equal(UserProfile.Instance.userData.CoinBalance.ToString(), item["CoinBalance"].N);
        Assert.Equal(UserProfile.Instance.AppVersion, item["InstalledVersion"].S);
    }

    [Fact]
    public void LaterStartLoadsAndMergesByRankAndXp()
    {
        // Higher cloud rank: the cloud profile comes down, pending coins are credited and written back.
        string ahead = NewId();
        Put(Profile(ahead, 5));
        StartGame(ahead);
        Assert.Equal(5, UserProfile.Instance.userData.UserRank);
        Assert.Equal(750, UserProfile.Instance.userData.CoinBalance);
        Assert.Equal(4, UserProfile.Instance.userData.TimeModeWins);
        Assert.Equal("750", Item(ahead)["CoinBalance"].N);
        Assert.Equal("0", Item(ahead)["CoinsToAdd"].N);

        // Same rank, more XP on the device: the local profile goes up.
        string behind = NewId();
        Put(Profile(behind, 1, 3));
        StartGame(behind, local => { local.UserRank = 1; local.currentLevelAchievedExPoints = 9; local.CoinBalance = 40; });
        Assert.Equal("9", Item(behind)["currentLevelAchievedExPoints"].N);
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
        Assert.Equal(expected, expected.Select(e => e.Split('=')[0]).Select(k => k + "=" + (item[k].S ?? item[k].N)));
    }

    [Fact]
    public void TournamentCountersAreKeyedByUniqueId()
    {
        DataBaseManager db = StartGame();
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
        new GameObject("InAppDataManager").AddComponent<InAppDataManager>();
        Engine.RunUntilIdle();
        string order = "GPA." + Guid.NewGuid();
        InAppDataManager.instance.OrderReceiptId = order;
        PlayerPrefs.SetString("ProductId", "com.lannolin.jigsaw.puzzles.coins1");
        DataBaseManager.RequestStatus? status = null;
        db.InsertUserPurchaseData(false, s => status = s);
        Engine.RunUntilIdle();
        db.UpdateUserPurchaseData(1);
        Engine.RunUntilIdle();
        Assert.Equal(DataBaseManager.RequestStatus.Success, status);
        Dictionary<string, AttributeValue> item = Item(order, "jigsaw_userpurchase", "Order_Id");
        Assert.Equal(db.UniqueId, item["Unique_Id"].S);
        Assert.Equal("com.lannolin.jigsaw.puzzles.coins1", item["Sku"].S);
        Assert.Equal("Consumable", item["InAppType"].S);
        Assert.Equal("1", item["AFVarifyStatus"].N);
    }

    [Fact]
    public void GetAllConstantsValuesFlagsAnAvailableUpdate()
    {
        Put(new Dictionary<string, AttributeValue> { { "ConstantName", new AttributeValue("Google_Update_Version") }, { "ConstantValue", new AttributeValue("999.9") } }, "Jigsaw_Constants");
        try
        {
            StartGame();
            Assert.Equal(1, PlayerPrefs.GetInt("UpdateAvailable"));
            Assert.Equal("999.9", PlayerPrefs.GetString("AvailableAppVersion"));
            Assert.True(UserProfile.Instance.doShowUpdateScreen);
        }
        finally
        {
            Db.DeleteItemAsync("Jigsaw_Constants", new Dictionary<string, AttributeValue> { { "ConstantName", new AttributeValue("Google_Update_Version") } }).Wait();
        }
    }

    [Fact]
    public void CheckIfUserProfileExistAndGetFriendDetailsAfterAFacebookIdIsSet()
    {
        string fb = "fb" + Guid.NewGuid(), friend = "fb" + Guid.NewGuid(), low = NewId(), high = NewId();
        Dictionary<string, AttributeValue> best = Profile(high, 7);
        best["FacebookId"] = new AttributeValue(fb);
        best["Level_7_Tournament_Retries"] = N(2);
        Put(best);
        Dictionary<string, AttributeValue> other = Profile(low, 3);
        other["FacebookId"] = new AttributeValue(fb);
        Put(other);
        Dictionary<string, AttributeValue> pal = Profile(NewId(), 9);
        pal["FacebookId"] = new AttributeValue(friend);
        pal["UserNickName"] = new AttributeValue("Pal");
        Put(pal);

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
        Put(new Dictionary<string, AttributeValue> { { "AdvertiseId", new AttributeValue(listed) } }, "DevicesInfo");
        Environment.SetEnvironmentVariable("UNITY_ADVERTISING_ID", listed);
        try
        {
            DataBaseManager db = StartGame();
            Assert.Equal(1, PlayerPrefs.GetInt("isLocalTestDevice", -1));
            Assert.True(db.isTestDevice());
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_ADVERTISING_ID", adId);
            Db.DeleteItemAsync("DevicesInfo", new Dictionary<string, AttributeValue> { { "AdvertiseId", new AttributeValue(listed) } }).Wait();
        }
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
        Assert.Equal(string.Empty, db.UniqueId);
        Assert.Equal(string.Empty, PlayerPrefs.GetString("UserUniqueId"));
        Assert.Equal(0, UserProfile.Instance.userData.CoinBalance);
        Assert.NotEmpty(Item(id));
    }

    [Fact]
    public void WithNoConnectionNothingIsSent()
    {
        string known = NewId();
        Put(Profile(known, 5));
        try
        {
            DataBaseManager db = StartGame(known, local => Application.internetReachability = NetworkReachability.NotReachable);
            UserProfile.Instance.userData.CoinBalance = 5;
            db.UpdateUserProfileData(UserProfile.Instance.userData);
            db.UpdateNickNameData();
            DataBaseManager.RequestStatus? status = null;
            db.InsertUserPurchaseData(false, s => status = s);
            Engine.RunUntilIdle();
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
