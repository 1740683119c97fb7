/*
 * Tests of push messaging between friends. StartGame builds the profile, the UI stack, Messaging
 * and FirebaseController, runs one frame, then raises this device's token. Outgoing pushes are
 * checked through the log the push server writes. Each test counts its lines first, and
 * OnlyPushSince then requires exactly one new request. Incoming pushes are raised with their JSON
 * under "data". Results are read from the popups found in the scene, from profile fields, and from
 * the static gift event.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using Firebase.Messaging;
using LannoLin.Controllers;
using UnityEngine;
using Xunit;

public class MessagingTests
{
    // The menu's push parts as the start joins them; Firebase is ready at the first frame.
    static Messaging StartGame()
    {
        Engine.Reset();
        new GameObject("UserProfile").AddComponent<UserProfile>();
        new GameObject("UIManager").AddComponent<StackManager>().SpawnUIScreen("EpisodeScreen", false);
        Messaging messaging = new GameObject("Messaging").AddComponent<Messaging>();
        new GameObject("FirebaseController").AddComponent<FirebaseController>();
        // The token is raised only after this frame, once the controller has had its first frame.
        Engine.Frame();
        FirebaseMessaging.RaiseTokenReceived("token-me");
        return messaging;
    }

    // What the push server (services.sh) recorded: one "path form" line a request.
    static string[] Log()
    {
        string log = Environment.GetEnvironmentVariable("PUSH_LOG");
        // A missing log file counts as zero lines, so "before" is 0 and a file created later is
        // read from its start.
        return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
    }

    static NameValueCollection OnlyPushSince(int before)
    {
        // Single fails on zero or on several new lines. This is how the empty-token challenge in
        // the send test is shown to post nothing.
        string line = Log().Skip(before).Single();
        Assert.StartsWith("/api/notification.php ", line);
        // Each line holds the path, a space, then the form. The form is decoded so that fields
        // read by name, e.g. push["to"] gives "token-friend".
        return HttpUtility.ParseQueryString(line.Substring(line.IndexOf(' ') + 1));
    }

    static ChallengeNotificationData Challenge(NameValueCollection push)
    {
        return JsonUtility.FromJson<ChallengeNotificationData>(push["data"]);
    }

    // The device gets a push whose data map holds the JSON under "data", as the sender posts it.
    static void Receive(string json)
    {
        FirebaseMessaging.RaiseMessageReceived(new Dictionary<string, string> { { "data", json } });
    }

    static NotificationPopUp_1 ReceiveChallenge()
    {
        // A SENT challenge from "fb-friend" with reply token "token-friend", puzzle select 70 and
        // mode 1. These are the values the popup tests assert.
        Receive(JsonUtility.ToJson(new ChallengeNotificationData(ChallengeType.SENT, "fb-friend", "token-friend", 70, 1)));
        // This returns null when no popup was spawned, which the accept test relies on.
        return UnityEngine.Object.FindObjectOfType<NotificationPopUp_1>();
    }

    static void AddFriend()
    {
        // The sender-side tests call this before receiving ACCEPTED or DECLINED.
        FacebookManager.Instance.lstPlayingFriendsData.Add(new PlayingFriendsData { Id = "fb-friend" });
    }

    [Fact]
    public void TokenIsReceivedAndStored()
    {
        StartGame();
        Assert.Equal("token-me", UserProfile.Instance.userData.PushNotificationId);
        // Reloading the profile from its data files keeps the token, so it was saved, not only set
        // in memory.
        UserProfile.Instance.ParseDataFiles();
        Assert.Equal("token-me", UserProfile.Instance.userData.PushNotificationId);
    }

    [Fact]
    public void SendChallengeToAFriendsToken()
    {
        Messaging messaging = StartGame();
        // Puzzle select 35 is what makes the body say "Trainee".
        Singleton<DataManagerScript>.Instance.puzzleSelect = 35;
        int before = Log().Length;
        // A friend without a token gets nothing.
        messaging.SendChallenge("");
        messaging.SendChallenge("token-friend");
        Engine.RunUntilIdle();
        NameValueCollection push = OnlyPushSince(before);
        Assert.Equal("token-friend", push["to"]);
        Assert.Equal("Jigsaw Puzzle", push["title"]);
        Assert.Equal(UserProfile.Instance.userData.UserName + " challenged you to a Trainee puzzle", push["body"]);
        ChallengeNotificationData data = Challenge(push);
        Assert.Equal(ChallengeType.SENT, data.challengeType);
        // The challenge carries this device's own token, so the friend can reply to it.
        Assert.Equal("token-me", data.pushToken);
        Assert.Equal(35, data.puzzleSelect);
        Assert.Equal(0, data.puzzleMode);
    }

    [Fact]
    public void ReceivedChallengeOpensItsPopup()
    {
        StartGame();
        NotificationPopUp_1 popup = ReceiveChallenge();
        Assert.Equal("fb-friend", popup.fbID);
        Assert.Equal(70, popup.puzzleSelect);
        Assert.Equal(1, popup.puzzleMode);
        Assert.Same(StackManager.Instance.UICanvas.transform, popup.transform.parent);
        Assert.Equal("token-friend", UserProfile.Instance.opponentPushToken);
        // The player who receives a challenge is master. The sender side asserts the opposite.
        Assert.True(UserProfile.Instance.friendsIsMaster);
    }

    [Fact]
    public void AcceptOpensTheOpponentSearchAndHoldsOffChallenges()
    {
        Messaging messaging = StartGame();
        NotificationPopUp_1 popup = ReceiveChallenge();
        int before = Log().Length;
        popup.OnAcceptButtonPressed();
        Engine.RunSeconds(1f);
        // Unity's overloaded == is true for a destroyed object, which Assert.Null would not see.
        Assert.True(popup == null);
        Assert.Equal("opponentFindScreen", StackManager.Instance.PeekScreen().name);
        Assert.True(UserProfile.Instance.playWithFriends);
        Assert.Equal(70, PhotonSingleton<GameController>.Instance.TotalPuzzles);
        Assert.Equal(1, Singleton<DataManagerScript>.Instance.puzzleMode);
        // While this player is in the search, a new challenge spawns no popup.
        Assert.Null(ReceiveChallenge());
        Engine.RunSeconds(8.5f);
        // The flag is still set 9.5 s after the accept and is cleared by 10.5 s.
        Assert.True(messaging.NotificationManagedFlag);
        Engine.RunSeconds(1f);
        Assert.False(messaging.NotificationManagedFlag);
        Engine.RunUntilIdle();
        // The ACCEPTED reply goes to the sender's token and carries this device's token.
        NameValueCollection push = OnlyPushSince(before);
        Assert.Equal("token-friend", push["to"]);
        Assert.Equal(ChallengeType.ACCEPTED, Challenge(push).challengeType);
        Assert.Equal("token-me", Challenge(push).pushToken);
    }

    [Fact]
    public void DeclineRepliesAndTheSenderIsTold()
    {
        StartGame();
        NotificationPopUp_1 popup = ReceiveChallenge();
        int before = Log().Length;
        popup.OnDeclineButtonPressed();
        Engine.RunUntilIdle();
        Assert.True(popup == null);
        NameValueCollection push = OnlyPushSince(before);
        Assert.Equal("token-friend", push["to"]);
        Assert.Equal(ChallengeType.DECLINED, Challenge(push).challengeType);

        AddFriend();
        // The sender, told of the decline, gets the fourth popup kind.
        Receive(JsonUtility.ToJson(new ChallengeNotificationData(ChallengeType.DECLINED, "fb-friend", "token-friend")));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<NotificationPopUp_4>());
    }

    [Fact]
    public void SenderSeesTheAcceptanceAndTheFriendsMatchStarts()
    {
        StartGame();
        AddFriend();
        Receive(JsonUtility.ToJson(new ChallengeNotificationData(ChallengeType.ACCEPTED, "fb-friend", "token-friend")));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<NotificationPopUp_2>());
        Assert.Equal("fb-friend", UserProfile.Instance.playingFriendsData.Id);
        // The sender is not master, and after 1.6 s it is in the opponent search as well.
        Assert.False(UserProfile.Instance.friendsIsMaster);
        Engine.RunSeconds(1.6f);
        Assert.Equal("opponentFindScreen", StackManager.Instance.PeekScreen().name);
        Assert.True(UserProfile.Instance.playWithFriends);
    }

    [Fact]
    public void SendAGiftAndTheFriendGetsIt()
    {
        Messaging messaging = StartGame();
        int before = Log().Length;
        // 50 coins and 2 tickets. The JSON below shows the ticket field serialised as
        // "tickerCount".
        messaging.SendGift(new NotificationInfo("token-friend", "Jigsaw Puzzle", "A gift for you"), new GiftNotificationData(50, 2));
        Engine.RunUntilIdle();
        NameValueCollection push = OnlyPushSince(before);
        Assert.Equal("token-friend", push["to"]);
        Assert.Equal("{\"coinCount\":50,\"tickerCount\":2}", push["data"]);

        GiftNotificationData got = null;
        Action<GiftNotificationData> onGift = gift => got = gift;
        Messaging.OnGiftReceivedEvent += onGift;
        try
        {
            // The posted data is fed back in as a received push.
            Receive(push["data"]);
        }
        finally
        {
            Messaging.OnGiftReceivedEvent -= onGift;
        }
        Assert.Equal(2, got.tickerCount);
        Assert.Equal(50, messaging.allGiftNotifications.Single().coinCount);
        // A gift is stored in the list and raised on the event, and it opens no challenge popup.
        Assert.Null(UnityEngine.Object.FindObjectOfType<NotificationPopUp_1>());
    }
}
