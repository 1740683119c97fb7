using System;
using System.Collections.Generic;
using System.Linq;
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using LannoLin.Controllers;
using UnityEngine;

// What the tests against moto (stubs/services.sh start) share: rows put and read with the real SDK, and the game's start.
static class Cloud
{
    public static readonly AmazonDynamoDBClient Db = new AmazonDynamoDBClient(new BasicAWSCredentials("test", "test"), RegionEndpoint.USEast1);

    public static AttributeValue S(string s) => new AttributeValue(s);
    public static AttributeValue N(int n) => new AttributeValue { N = n.ToString() };

    public static void Put(string table, Dictionary<string, AttributeValue> item) => Db.PutItemAsync(table, item).Wait();

    public static Dictionary<string, AttributeValue> Get(string table, params (string, AttributeValue)[] key)
        => Db.GetItemAsync(table, key.ToDictionary(k => k.Item1, k => k.Item2)).Result.Item;

    // A cloud profile of that rank under a new id, with the attributes given added.
    public static string Profile(int rank, params (string, AttributeValue)[] more)
    {
        string id = "us-east-1:" + Guid.NewGuid();
        Dictionary<string, AttributeValue> item = new Dictionary<string, AttributeValue> { { "UniqueId", S(id) }, { "UserRank", N(rank) }, { "CoinBalance", N(700) },
            { "TicketBalance", N(10) }, { "AvtarId", N(1) }, { "UnlockAvtarId", S("1") }, { "UserName", S("Kim") } };
        foreach (var (name, value) in more)
            item[name] = value;
        Put("jigsaw_userprofile", item);
        return id;
    }

    // The menu as the start builds it, on the data folder the test set (a known install, or a fresh one): the managers,
    // the episode screen at the bottom of the stack and the discovery screen, then DataBaseManager, whose Start sets the sync going.
    public static DataBaseManager StartGame(string knownId = null, Dictionary<string, object> prefs = null, Action<UserProfileData> local = null)
    {
        Engine.Reset();
        InputController.canInput = true;
        foreach (var p in prefs ?? new Dictionary<string, object>())
        {
            if (p.Value is int i) PlayerPrefs.SetInt(p.Key, i); else PlayerPrefs.SetString(p.Key, (string)p.Value);
        }
        if (knownId != null)
        {
            PlayerPrefs.SetString("UserUniqueId", knownId);
            PlayerPrefs.SetInt("IsDataInserted", 1);
        }
        GameObject managers = new GameObject("Managers");
        managers.AddComponent<UserProfile>();
        managers.AddComponent<DiscoveryScreenManager>();
        StackManager stack = managers.AddComponent<StackManager>();
        local?.Invoke(UserProfile.Instance.userData);
        GameObject episode = new GameObject("EpisodeScreen", typeof(RectTransform), typeof(EpisodeScreen));
        episode.transform.SetParent(stack.UICanvas.transform, false);
        new GameObject("DiscoveryScreen", typeof(RectTransform), typeof(DiscoveryScreen)).transform.SetParent(stack.UICanvas.transform, false);
        stack.PushScreen(episode);
        DataBaseManager db = new GameObject("DataBaseManager").AddComponent<DataBaseManager>();
        Engine.RunUntilIdle();
        return db;
    }
}
