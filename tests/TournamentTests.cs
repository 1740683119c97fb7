/*
 * Exercises weekly tournaments, level tournaments and the more-coins bonus against DynamoDB
 * tables, writing and reading rows through Cloud's Get, Put, S, N and Db. Each test seeds rows and
 * calls StartGame to boot the game for a player, optionally with a unique id and PlayerPrefs to
 * preset. After calls whose results arrive later, it runs Engine.RunUntilIdle. Keep copies the
 * tournament prefs of the running game, so a following StartGame acts as the same player's next
 * launch. xUnit makes a new instance per test, so each test gets its own persistent data folder,
 * and Dispose restores the previous path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon.DynamoDBv2.Model;
using LannoLin.Controllers;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Cloud;

// Weekly and level tournaments against moto (stubs/services.sh start), with rows put in by the real SDK.
public class TournamentTests : IDisposable
{
    /// <summary>
    /// Ten league names; PutWeekly writes one "&lt;name&gt;Reward" attribute for each, and the
    /// ended-week test joins ten reward strings with ';' in the same order.
    /// </summary>
    static readonly string[] Leagues = { "Brass", "Bronze", "Silver", "Gold", "Platinum", "Amethyst", "Sapphire", "Emerald", "Ruby", "Diamond" };
    /// <summary>
    /// Keep carries only these prefs into the next StartGame.
    /// </summary>
    static readonly string[] KeptPrefs = { "UserUniqueId", "IsDataInserted", "Weekly_TournamentStartTime", "Weekly_TournamentEndTime", "Weekly_TournamentId",
        "Weekly_RewardWorld", "Weekly_TournamentLeagueName", "Weekly_TournamentTotalScore", "Weekly_IsClaim", "WeeklyCompetitionReaward", "LevelTournamentId",
        "LevelTournamentProgress", "LevelTournamentLevelStarted", "TournamentRetries", "IsPlayerResetProgressAvailable", "MoreCoinsPercentage", "MoreCoinsTimerEndTime" };
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the path in force
    /// before the constructor replaces it.
    /// </summary>
    readonly string dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
    /// <summary>
    /// A new GUID per instance, so no test reads files another test wrote.
    /// </summary>
    readonly string myPath = Path.Combine(Path.GetTempPath(), "tournament-tests", Guid.NewGuid().ToString());

    public TournamentTests() => Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", myPath);

    public void Dispose() => Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);

    /// <summary>
    /// UTC now shifted by a number of days, formatted as yyyy-MM-dd HH:mm:ss; the quoted colons
    /// stay ':' whatever the culture's time separator.
    /// </summary>
    static string Time(double days) => DateTime.UtcNow.AddDays(days).ToString("yyyy-MM-dd HH':'mm':'ss");
    static int NewId() => new System.Random().Next(1, 1000000000);
    // A start time of its own, so the slot rows of another test or run are not in its leaderboards.
    static string Start(int id, double days) => Time(days - id % 10000 / 1e5);

    static Dictionary<string, AttributeValue> Slot(string start, string id) => Get("jigsaw_weeklytournamentslot", ("TournamentStartTime", S(start)), ("Unique_id", S(id)));

    static void Clear(string table, string key)
    {
        // Scans the table and deletes each row by the given key, so a later scan for the running
        // weekly tournament finds only rows put afterwards.
        foreach (var item in Db.ScanAsync(new ScanRequest(table)).Result.Items)
            Db.DeleteItemAsync(table, new Dictionary<string, AttributeValue> { { key, item[key] } }).Wait();
    }

    // Each league wins tickets: 10 for first place, 5 up to the second; the world list coins: 500 first, 200 up to the third.
    static void PutWeekly(int id, string start, string end) => Put("jigsaw_weeklytournament", new Dictionary<string, AttributeValue>(
        Leagues.Select(l => new KeyValuePair<string, AttributeValue>(l + "Reward", S("ticket_10_1,ticket_5_2"))))
        { { "TournamentId", N(id) }, { "StartTime", S(start) }, { "EndTime", S(end) }, { "RewardWord", S("coin_500_1,coin_200_3") } });

    /// <summary>
    /// One player's row in a week; isClaim starts at 0, and CurrentLevel, FbId and AvtarId get
    /// fixed values.
    /// </summary>
    static void PutSlot(string start, string id, int score, string league, string name = "P") => Put("jigsaw_weeklytournamentslot", new Dictionary<string, AttributeValue>
    {
        { "TournamentStartTime", S(start) }, { "Unique_id", S(id) }, { "Score", N(score) }, { "LeaguName", S(league) }, { "isClaim", N(0) },
        { "CurrentLevel", N(1) }, { "UserName", S(name) }, { "FbId", S("1") }, { "AvtarId", N(2) }
    });

    /// <summary>
    /// Active from a day ago to a day ahead. exclude is put before ",0.0.1", so passing
    /// Application.version lists the running build as excluded, and the empty default gives
    /// ",0.0.1".
    /// </summary>
    static void PutLevel(int id, string type, string rewards, string exclude = "") => Put("jigsaw_level_tournament", new Dictionary<string, AttributeValue>
    {
        { "Id", N(id) }, { "EventType", S(type) }, { "StartDate", S(Time(-1)) }, { "EndDate", S(Time(1)) }, { "Rewards", S(rewards) },
        { "TotalUsers", N(0) }, { "UserLimit", N(50) }, { "GoogleExcludeVersions", S(exclude + ",0.0.1") }
    });

    /// <summary>
    /// A key stored as an int makes GetString fall back to the null default, so its int value is
    /// taken instead.
    /// </summary>
    static Dictionary<string, object> Keep() => KeptPrefs.Where(PlayerPrefs.HasKey)
        .ToDictionary(k => k, k => PlayerPrefs.GetString(k, null) ?? (object)PlayerPrefs.GetInt(k));

    [Fact]
    public void WeeklyTournamentIsJoinedScoredAndResumedOnTheNextStart()
    {
        Clear("jigsaw_weeklytournament", "TournamentId");
        int id = NewId();
        // Start shifts the start by id % 10000 / 1e5 days; for example, id 123456789 gives 6789 /
        // 1e5 = 0.06789 days, about 1.6 hours earlier than one day ago. The week ends in six days,
        // so the remaining time is just under 6 * 86400 seconds.
        string start = Start(id, -1);
        PutWeekly(id, start, Time(6));
        // The first start finds this week and joins the player to the first league, Brass, with a
        // zero-score slot.
        DataBaseManager db = StartGame();
        Dictionary<string, AttributeValue> slot = Slot(start, db.UniqueId);
        Assert.Equal("0", slot["Score"].N);
        Assert.Equal("Brass_" + id, slot["LeaguName"].S);
        Assert.Equal(start, PlayerPrefs.GetString("Weekly_TournamentStartTime"));
        Assert.InRange(Singleton<WeeklyTournamentTimerController>.Instance.TournamentRemainingTime, 5.9 * 86400, 6 * 86400);

        // The score is written to the player's slot and mirrored into the
        // Weekly_TournamentTotalScore pref.
        db.WeeklyTournamentScoreUpdate(start, db.UniqueId, 120, 4);
        Engine.RunUntilIdle();
        Assert.Equal("120", Slot(start, db.UniqueId)["Score"].N);
        Assert.Equal(120, PlayerPrefs.GetInt("Weekly_TournamentTotalScore"));

        // A new week in the same session: the week reset, then a new scan (as at the start) joins the new week.
        id = NewId(); start = Start(id, -1);
        Clear("jigsaw_weeklytournament", "TournamentId"); PutWeekly(id, start, Time(6));
        // The reset comes before the new details call, which then stores the new week's start
        // time.
        Singleton<WeeklyTournamentController>.Instance.ResetWeeklyTournamentData();
        db.GetWeeklyTournamentDetailsHelper(null);
        Engine.RunUntilIdle();
        Assert.Equal(start, PlayerPrefs.GetString("Weekly_TournamentStartTime"));

        // Scored on another device meanwhile: the next start resumes with the slot's score, without a new scan.
        Clear("jigsaw_weeklytournament", "TournamentId");
        // The tournament table is empty now, so only this slot row can supply the 150 that the
        // resumed start reads.
        PutSlot(start, db.UniqueId, 150, "Brass_" + id);
        StartGame(db.UniqueId, Keep());
        Assert.Equal(150, Singleton<WeeklyTournamentController>.Instance.Weekly_TournamentTotalScore);
        Assert.False(Singleton<WeeklyTournamentController>.Instance.IsWeeklyTournamentComplete);
        Assert.InRange(Singleton<WeeklyTournamentTimerController>.Instance.TournamentRemainingTime, 5.9 * 86400, 6 * 86400);
    }

    [Fact]
    public void LeaderboardsRankThePlayerAndOpenAnotherPlayersProfile()
    {
        Clear("jigsaw_weeklytournament", "TournamentId");
        int id = NewId();
        string start = Start(id, -1), league = "Brass_" + id, other = Profile(12);
        PutWeekly(id, start, Time(6));
        PutSlot(start, other, 300, league, "Ann");
        PutSlot(start, "us-east-1:b", 100, league);
        // Three other players: Ann with 300 and one with 100 in this Brass league, and one with
        // 200 in Gold; all four share the start time, so the world list holds four rows.
        PutSlot(start, "us-east-1:c", 200, "Gold_" + id);
        DataBaseManager db = StartGame();
        int coins = UserProfile.Instance.userData.CoinBalance, worldRank = 0, leagueRank = 0;
        // With 150 the player ranks 3rd of 300, 200, 150, 100 in the world and 2nd of 300, 150,
        // 100 in Brass.
        db.WeeklyTournamentScoreUpdate(start, db.UniqueId, 150, 1);
        Engine.RunUntilIdle();
        // The ranks arrive through static events, so the handlers are removed in finally whatever
        // the fetch does.
        Action<int> onWorld = r => worldRank = r, onLeague = r => leagueRank = r;
        WeeklyTournamentController.OnTournamentUserListFetched += onWorld;
        WeeklyTournamentController.OnTournamentLeagueListFetched += onLeague;
        try
        {
            db.GetWeeklyTournamentWorldList(start);
            db.GetWeeklyTournamentLeagueList(league);
            Engine.RunUntilIdle();
        }
        finally
        {
            WeeklyTournamentController.OnTournamentUserListFetched -= onWorld;
            WeeklyTournamentController.OnTournamentLeagueListFetched -= onLeague;
        }
        WeeklyTournamentController weekly = Singleton<WeeklyTournamentController>.Instance;
        Assert.Equal((3, 2), (worldRank, leagueRank));
        Assert.Equal(new[] { 300, 200, 150, 100 }, weekly.WeeklyTournamentWorldPlayerList.Select(p => p.Score));
        Assert.Equal(new[] { 300, 150, 100 }, weekly.WeeklyTournamentLeaguePlayerList.Select(p => p.Score));
        Assert.True(weekly.IsWorldDataFetch && weekly.IsLeagueDataFetch);
        // Fetching the lists of a running week leaves the coin balance unchanged.
        Assert.Equal(coins, UserProfile.Instance.userData.CoinBalance);

        // Tapping Ann's row: her profile fills the popup.
        OpponentProfilePopup popup = StackManager.Instance.SpawnUIScreen("OpponentProfilePopup", false).GetComponent<OpponentProfilePopup>();
        // Row 0 of the world list is the top score, Ann's, whose id came from Profile(12); the
        // popup shows level 12.
        db.WeeklyCompitation_FetchOtherUserData(weekly.WeeklyTournamentWorldPlayerList[0].Unique_id, weekly.WeeklyTournamentWorldPlayerList[0].UserName);
        Engine.RunUntilIdle();
        Assert.Equal(("Ann", "12", "avatar1"), (popup.txtName.text, popup.txtLevel.text, popup.avatar.sprite.name));
    }

    [Fact]
    public void AnEndedWeekGivesTheRankRewardsOnceAndIsClearedOnTheNextStart()
    {
        int id = NewId();
        // Started eight days ago; the joined prefs below give an end time of one day ago, so the
        // week is over at the start.
        string start = Start(id, -8), league = "Brass_" + id, me = Profile(5);
        // No weekly tournament row is put for this id, so the ended week comes from the prefs
        // below.
        PutSlot(start, me, 150, league);
        PutSlot(start, "us-east-1:a", 300, league);
        PutSlot(start, "us-east-1:b", 100, league);
        PutSlot(start, "us-east-1:c", 200, "Gold_" + id);
        // As saved when the player joined that week.
        var joined = new Dictionary<string, object>
        {
            { "Weekly_TournamentStartTime", start }, { "Weekly_TournamentEndTime", Time(-1) }, { "Weekly_TournamentId", id },
            { "Weekly_RewardWorld", "coin_500_1,coin_200_3" }, { "Weekly_TournamentLeagueName", league }, { "Weekly_TournamentTotalScore", 150 },
            { "Weekly_IsClaim", 0 }, { "WeeklyCompetitionReaward", string.Join(";", Leagues.Select(l => "ticket_10_1,ticket_5_2")) }
        };
        // The rewards are granted during this start, and then both the slot row and the controller
        // mark them claimed with 1.
        StartGame(me, joined);
        // World rank 3 of 4: 200 coins; league rank 2 of 3: 5 tickets.
        Assert.Equal((900, 15), (UserProfile.Instance.userData.CoinBalance, UserProfile.Instance.userData.TicketBalance));
        Assert.Equal("1", Slot(start, me)["isClaim"].N);
        Assert.Equal(1, Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_isClaim);

        StartGame(me, Keep());
        // The next start with the kept prefs clears the ended week's data.
        Assert.False(PlayerPrefs.HasKey("Weekly_TournamentStartTime"));
    }

    [Fact]
    public void LevelTournamentStartsUnlessExcludedAndItsIntroShowsRewardsAndProgress()
    {
        Clear("jigsaw_level_tournament", "Id");
        int id = NewId();
        // Rewards read as <type>_<amount>_<level>: entries at level 0 appear in the rewards
        // container, and the others on the progress track at their level. This first put excludes
        // the running build.
        PutLevel(id, "Level_15", "coin_100_0,ticket_5_3,xp_50_5,morecoins_50@2_0", Application.version);
        StartGame();
        Assert.Null(Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails);
        Assert.Equal("EpisodeScreen", StackManager.Instance.PeekScreen().name);

        // The same Id is put again, now without exclusion, and the put replaces the first row.
        PutLevel(id, "Level_15", "coin_100_0,ticket_5_3,xp_50_5,morecoins_50@2_0");
        // A saved id and progress 3 resume the tournament, so the intro shows 3 of 15 and marks
        // Level-3 done.
        StartGame(null, new Dictionary<string, object> { { "LevelTournamentId", id.ToString() }, { "LevelTournamentProgress", 3 } });
        Assert.Equal(TournamentTypes.Level_15, Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType);
        Assert.Contains(TournamentTypes.Level_15, Singleton<TournamentManager>.Instance.CurrentActiveTournaments);
        Transform intro = StackManager.Instance.PeekScreen().transform;
        Assert.Equal("LevelTournament_Intro", intro.name);
        Transform rewards = intro.Find("rewardsContainer"), track = intro.Find("ProgressContainer");
        Assert.Equal(new[] { "coin", "morecoins" }, rewards.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        // morecoins_50@2 is shown as 50 bonus coins for 2 hours.
        Assert.Equal(("100 Coins", "50 Bonus Coins", "2 hr"), (rewards.Find("coin/txt-count").GetComponent<Text>().text,
            rewards.Find("morecoins/txt-count").GetComponent<Text>().text, rewards.Find("morecoins/gift/txt-hr").GetComponent<Text>().text));
        Assert.True(track.Find("Level-3/LevelReward/ticket").gameObject.activeSelf);
        Assert.True(track.Find("Level-5/LevelReward/xp").gameObject.activeSelf);
        Assert.Equal("3 / 15", intro.Find("CurrentProgress").GetComponent<Text>().text);
        Assert.True(track.Find("Level-3/right-mark").gameObject.activeSelf);

        intro.GetComponent<LevelTournament_Intro>().OnClosePressed(intro);
        Engine.RunUntilIdle();
        Assert.Equal("EpisodeScreen", StackManager.Instance.PeekScreen().name);

        // Opened again; Play starts piece mode online and closes the intro.
        intro = StackManager.Instance.SpawnUIScreen("LevelTournament_Intro", false).transform;
        Engine.RunUntilIdle();
        intro.GetComponent<LevelTournament_Intro>().OnPlayPressed(intro.Find("play"));
        Engine.RunUntilIdle();
        Assert.Equal(GameMode.PieceBase, PhotonSingleton<NetworkManager>.Instance.UserGameMode);
        Assert.True(PhotonNetwork.IsConnected);
        Assert.Equal("EpisodeScreen", StackManager.Instance.PeekScreen().name);
    }

    [Fact]
    public void MoreCoinsTimerResumesAfterARestartAndEndsTheBonus()
    {
        StartGame();
        // A morecoins reward of "50@2" starts a two-hour, 7200-second bonus timer.
        Singleton<TournamentManager>.Instance.GiveReward(new RewardDetails(GameRewardType.morecoins, "50@2", 0));
        StartGame(null, Keep());
        MoreCoinsRewardTimer timer = Singleton<MoreCoinsRewardTimer>.Instance;
        // Some seconds pass before the restart reads the timer, hence the range below 7200.
        Assert.InRange(timer.RemainingTime, 7100, 7200);
        // Each engine frame now counts 60 seconds: 100 frames are 6000 s, still inside 7200, and
        // 25 more reach 7500 s, past the bonus end, which removes the pref.
        Engine.DeltaTime = 60f;
        Engine.Run(100);
        Assert.True(PlayerPrefs.HasKey("MoreCoinsPercentage"));
        Engine.Run(25);
        Assert.False(PlayerPrefs.HasKey("MoreCoinsPercentage"));
    }
}
