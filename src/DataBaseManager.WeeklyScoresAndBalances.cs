/*
 * Sends weekly tournament progress and the player's coin, ticket and purchase figures to DynamoDB
 * tables through the shared _client, and turns DynamoDB attribute maps from query results into
 * in-memory tournament, leaderboard, slot and profile records. Each writer first passes a gate
 * (isInternetAvailable for tournament writes, the PlayerPrefs flag "IsDataInserted" for balance
 * writes) and then checks IpAddressManager.gameUserType. When that type is _LOCAL, the writer runs
 * the CheckForLocalUser coroutine and calls itself again only if the new check reports a non-local
 * user. Most Fill methods build one record from the attribute names they recognise, skip any other
 * attribute, and add the record only when no entry with the same id is already in the target list.
 * Writes finish in asynchronous callbacks, so any local state they set changes only after the
 * server answers.
 */
using System;
using System.Collections.Generic;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.S3;
using UnityEngine;

public partial class DataBaseManager : MonoBehaviour
{
    /// <summary>
    /// Writes the player's score, level, avatar id, Facebook id and display name into the slot row
    /// keyed by TournamentStartTime and Unique_id. It also copies Score into
    /// WeeklyTournamentController.TotalScore before the request is sent, so the local total changes
    /// even if the write later fails. If isInternetAvailable returns false, nothing is stored or
    /// sent.
    /// </summary>
    public void WeeklyTournamentScoreUpdate(string TournamentStartTime,string Unique_Id, int Score,int UserlevelNo)
    {

        if (UserProfile.Instance.isInternetAvailable())
        {
            // Only a non-local user writes directly. A _LOCAL user goes to the else branch, which
            // re-checks the user type before any write.
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser._LOCAL)
            {
          
            Singleton<WeeklyTournamentController>.Instance.TotalScore = Score;
            // The full name is cut to its first space-separated word. "Ann Lee" becomes "Ann", and
            // a name without spaces is kept whole. A name that starts with a space gives an empty
            // first word, which leads to the "GuestUser" fallback below unless a nickname is set.
            string fullname = UserProfile.Instance.userData.UserName.Split(' ')[0];
            // A first word longer than 20 characters is cut to 20 characters plus "...", so the
            // stored name has at most 23 characters. For example, a 25-character word becomes 20
            // characters followed by "...".
            if (fullname.Length > 20)
            {
                fullname = fullname.Substring(0, 20) + "...";
            }
            string name;
            // A non-empty nickname is used in place of the trimmed full name.
            if (string.IsNullOrEmpty(UserProfile.Instance.userData.UserNickName))
                name = fullname;
            else
                name = UserProfile.Instance.userData.UserNickName;

                string WeeklyTournamentSlotTable = "jigsaw_weeklytournamentslot";

                // UpdateItem with a SET expression creates the row when no item has this key yet,
                // so the same call both inserts and updates a player's slot entry. The key
                // attribute is spelled "Unique_id", unlike "UniqueId" in the user profile table.
                UpdateItemRequest request = new UpdateItemRequest
                {
                    TableName = WeeklyTournamentSlotTable,
                    Key = new Dictionary<string, AttributeValue>
            {
                        { "TournamentStartTime", new AttributeValue {S =TournamentStartTime }},
                { "Unique_id", new AttributeValue { S = Unique_Id  }}
            },
                    UpdateExpression = "SET Score = :score , CurrentLevel = :LevelNo , AvtarId = :AvtarId , FbId = :fbId ,UserName = :userName",
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>
            {
                { ":score", new AttributeValue { N = Score.ToString() } },
                    { ":LevelNo", new AttributeValue { N = UserlevelNo.ToString() } },
                    { ":AvtarId", new AttributeValue { N = UserProfile.Instance.userData.AvtarId.ToString() } },
                    { ":fbId", new AttributeValue { S = (UserProfile.Instance.userData.FacebookId == string.Empty)?"1":UserProfile.Instance.userData.FacebookId}},
                    {":userName",new AttributeValue{S= (string.IsNullOrEmpty(name))?"GuestUser":name}}
        }
                };
                // Neither callback branch changes state or logs anything, so callers get no sign
                // of whether the score was stored.
                _client.UpdateItemAsync(request, (result) =>
                {
                    if (result.Exception != null)
                    {
                    }
                    else
                    {// Received

                }

                });
            }
            else
            {
                // The retry reuses the captured arguments, so a retried write sends the same
                // values. If the re-check still reports _LOCAL, the update is dropped.
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                {
                    if (obj != IpAddressManager.GameUser._LOCAL)
                    {
                        WeeklyTournamentScoreUpdate(TournamentStartTime, Unique_Id, Score, UserlevelNo);
                    }
                }));
            }
        }
    }
    /// <summary>
    /// Marks the player's slot row as claimed by setting isClaim to the number 1. The gates and
    /// local-user retry are the same as in WeeklyTournamentScoreUpdate.
    /// </summary>
    public void WeeklyTournament_CompleteStatusUpdate(string TournamentStartTime, string Unique_Id)
    {
        if (UserProfile.Instance.isInternetAvailable())
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser._LOCAL)
            {

                string WeeklyTournamentSlotTable = "jigsaw_weeklytournamentslot";
                UpdateItemRequest request = new UpdateItemRequest
                {
                    TableName = WeeklyTournamentSlotTable,
                    Key = new Dictionary<string, AttributeValue>
            {
                        { "TournamentStartTime", new AttributeValue { S = TournamentStartTime } },
                        { "Unique_id", new AttributeValue { S = Unique_Id } }
            },
                    UpdateExpression = "SET isClaim = :isClaim",
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>
            {
             
                        { ":isClaim", new AttributeValue { N = "1"} },
        }
                };
                _client.UpdateItemAsync(request, (result) =>
                {
                    if (result.Exception != null)
                    {
                    }
                    else
                    {// Received
                        // The controller's claim flag is set only after the server confirms the
                        // write, so a failed request leaves the local flag unchanged.
                        Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_isClaim = 1;
                }

                });
            }
            else
            {
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                {
                    if (obj != IpAddressManager.GameUser._LOCAL)
                    {
                        WeeklyTournament_CompleteStatusUpdate(TournamentStartTime, Unique_Id);
                    }
                }));
            }

        }
    }

    /// <summary>
    /// Builds one WeeklyTournament from a tournament item, adds it to lstWeeklyTournamentEvents if
    /// its TournamentId is new, and saves its ten tier rewards to PlayerPrefs. It then starts the
    /// slot-entry check when the item has a reward world and a diamond reward.
    /// </summary>
    public void FillWeeklyTournamentData(Dictionary<string, AttributeValue> attributeList)
    {

        WeeklyTournament item = new WeeklyTournament();
        foreach (KeyValuePair<string, AttributeValue> pair in attributeList)
        {
            AttributeValue value = pair.Value;

            switch (pair.Key)
            {
                case "TournamentId":
                    item.TournamentId = value.N.TryParseInt();
                    break;
                case "StartTime":
                    item.StartTime = value.S;
                    break;
                case "EndTime":
                    item.EndTime = value.S;
                    break;
                // The attribute key is "RewardWord" but the property is RewardWorld. Both
                // spellings must stay in step with the table and the class for this mapping to
                // work.
                case "RewardWord":
                    item.RewardWorld = value.S;
                    break;
                case "BrassReward":
                    item.BrassReward = value.S;
                    break;
                case "BronzeReward":
                    item.BronzeReward = value.S;
                    break;
                case "SilverReward":
                    item.SilverReward = value.S;
                    break;
                case "GoldReward":
                    item.GoldReward = value.S;
                    break;
                case "PlatinumReward":
                    item.PlatinumReward = value.S;
                    break;
                case "AmethystReward":
                    item.AmethystReward = value.S;
                    break;
                case "SapphireReward":
                    item.SapphireReward = value.S;
                    break;
                case "EmeraldReward":
                    item.EmeraldReward = value.S;
                    break;
                case "RubyReward":
                    item.RubyReward = value.S;
                    break;
                case "DiamondReward":
                    item.DiamondReward = value.S;
                    break;

            }
        }
        // Deduplication uses TournamentId only. A repeat of a known id is not added to the list,
        // but it still overwrites the saved reward string and can still start the slot check below
        // with its own values.
        int Pindex = lstWeeklyTournamentEvents.FindIndex(f => f.TournamentId == item.TournamentId);
        if (Pindex == -1)
        {
            lstWeeklyTournamentEvents.Add(item);
        }

        // The ten reward strings are joined with ';' in the fixed order Brass, Bronze, Silver,
        // Gold, Platinum, Amethyst, Sapphire, Emerald, Ruby, Diamond, which gives nine separators.
        // A null reward adds nothing, because C# concatenation treats null as empty, so its place
        // still exists between two separators. Readers must split on ';' and find a tier by its
        // position.
        string rewardStr = item.BrassReward + ";" +
      item.BronzeReward + ";" +
      item.SilverReward + ";" +
      item.GoldReward + ";" +
      item.PlatinumReward + ";" +
      item.AmethystReward + ";" +
      item.SapphireReward + ";" +
      item.EmeraldReward + ";" +
      item.RubyReward + ";" +
      item.DiamondReward;
        // Readers must use the exact key "WeeklyCompetitionReaward", spelling included, to find
        // this string.
        PlayerPrefs.SetString("WeeklyCompetitionReaward", rewardStr);
        // The check runs only when both RewardWorld and DiamondReward are non-empty. It is called
        // with a new QueryRequest, null as the second argument, the parsed item and true.
        if (!string.IsNullOrEmpty(item.RewardWorld) && !string.IsNullOrEmpty(item.DiamondReward))
        {
            CheckForWeeklyTournamentSlotEntry(new QueryRequest(), null, item, true);
        }
    }
    /// <summary>
    /// Parses one world leaderboard row. The row is added to WeeklyTournament_CommonList if its
    /// Unique_id is new there, and to WeeklyTournamentWorldPlayerList if its Unique_id is new there
    /// and that list has fewer than 100 entries. The two lists are checked separately. Once the
    /// world list holds 100 players, a 101st new player goes into CommonList only.
    /// </summary>
    public void FillWeeklyTournamentWolrdList(Dictionary<string, AttributeValue> attributeList)
    {
        WeeklyTournamentWorldPlayerDetails item = new WeeklyTournamentWorldPlayerDetails();
        foreach (KeyValuePair<string, AttributeValue> pair in attributeList)
        {
            AttributeValue value = pair.Value;

            switch (pair.Key)
            {
                case "Unique_id":
                    item.Unique_id = value.S;
                    break;
                case "Score":
                    // Score, CurrentLevel and AvtarId are DynamoDB number attributes, read from
                    // the N string and parsed with TryParseInt().
                    item.Score = value.N.TryParseInt();
                    break;
                case "CurrentLevel":
                    item.CurrentLevel = value.N.TryParseInt();
                    break;
                case "UserName":
                    item.UserName = value.S;
                    break;
                case "FbId":
                    item.FbId = value.S;
                    break;
                case "AvtarId":
                    item.AvtarId = value.N.TryParseInt();
                    break;
            }
        }
        // The first record seen for a Unique_id is kept. A later row for the same player is
        // discarded, not merged, so a newer score for a player already listed is not applied.
        int Pindex = Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonList.FindIndex(f => f.Unique_id == item.Unique_id);
        if (Pindex == -1)
        {
            Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonList.Add(item);
        }
        int Index = Singleton<WeeklyTournamentController>.Instance.WeeklyTournamentWorldPlayerList.FindIndex(f => f.Unique_id == item.Unique_id);
        if (Index == -1 && Singleton<WeeklyTournamentController>.Instance.WeeklyTournamentWorldPlayerList.Count < 100)
        {
            Singleton<WeeklyTournamentController>.Instance.WeeklyTournamentWorldPlayerList.Add(item);
        }
    }
    /// <summary>
    /// Does the same parsing as the world list filler, but for league rows. The results go into
    /// WeeklyTournament_CommonListLeague (no limit) and WeeklyTournamentLeaguePlayerList (added
    /// only below 100 entries), each deduplicated on Unique_id separately.
    /// </summary>
    public void FillWeeklyTournamentLeagueList(Dictionary<string, AttributeValue> attributeList)
    {
        WeeklyTournamentWorldPlayerDetails item = new WeeklyTournamentWorldPlayerDetails();
        foreach (KeyValuePair<string, AttributeValue> pair in attributeList)
        {
            AttributeValue value = pair.Value;

            switch (pair.Key)
            {
                case "Unique_id":
                    item.Unique_id = value.S;
                    break;
                case "Score":
                    item.Score = value.N.TryParseInt();
                    break;
                case "CurrentLevel":
                    item.CurrentLevel = value.N.TryParseInt();
                    break;
                case "UserName":
                    item.UserName = value.S;
                    break;
                case "FbId":
                    item.FbId = value.S;
                    break;
                case "AvtarId":
                    item.AvtarId = value.N.TryParseInt();
                    break;
            }
        }
        int Pindex = Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonListLeague.FindIndex(f => f.Unique_id == item.Unique_id);
        if (Pindex == -1)
        {
            Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonListLeague.Add(item);
        }
        int Index = Singleton<WeeklyTournamentController>.Instance.WeeklyTournamentLeaguePlayerList.FindIndex(f => f.Unique_id == item.Unique_id);
        // The 100-entry limit applies only to the league player list. Rows after the limit are
        // still kept in the common league list above.
        if (Index == -1 && Singleton<WeeklyTournamentController>.Instance.WeeklyTournamentLeaguePlayerList.Count < 100)
        {
            Singleton<WeeklyTournamentController>.Instance.WeeklyTournamentLeaguePlayerList.Add(item);
        }
    }
    /// <summary>
    /// Parses the player's own leaderboard row with the same field mapping. The record is added to
    /// both WeeklyTournament_UserInfoList and WeeklyTournament_UserInfoListLeague, with no size
    /// limit. Each list is deduplicated on Unique_id on its own, so a record can be new in one and
    /// already present in the other.
    /// </summary>
    public void WeeklyFillUserData(Dictionary<string, AttributeValue> attributeList)
    {
        WeeklyTournamentWorldPlayerDetails item = new WeeklyTournamentWorldPlayerDetails();
        foreach (KeyValuePair<string, AttributeValue> pair in attributeList)
        {
            AttributeValue value = pair.Value;

            switch (pair.Key)
            {
                case "Unique_id":
                    item.Unique_id = value.S;
                    break;
                case "Score":
                    item.Score = value.N.TryParseInt();
                    break;
                case "CurrentLevel":
                    item.CurrentLevel = value.N.TryParseInt();
                    break;
                case "UserName":
                    item.UserName =value.S;
                    break;
                case "FbId":
                    item.FbId = value.S;
                    break;
                case "AvtarId":
                    item.AvtarId = value.N.TryParseInt();
                    break;
            }
        }
        // The same record object is added to both lists, not a copy, so a later change made
        // through one list is seen through the other.
        int Pindex = Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_UserInfoList.FindIndex(f => f.Unique_id == item.Unique_id);
        if (Pindex == -1)
        {
            Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_UserInfoList.Add(item);
        }
        int Index= Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_UserInfoListLeague.FindIndex(f => f.Unique_id == item.Unique_id);
        if (Index == -1)
        {
            Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_UserInfoListLeague.Add(item);
        }
    }

    /// <summary>
    /// Parses one slot row into lstWeeklyTournamentSlotList. Unlike the leaderboard fillers, it
    /// reads the league name and claim status and does not read AvtarId.
    /// </summary>
    public void FillWeeklyTournamentSlotDetails(Dictionary<string, AttributeValue> attributeList)
    {
        WeeklyTournamentWorldPlayerDetails item = new WeeklyTournamentWorldPlayerDetails();
        foreach (KeyValuePair<string, AttributeValue> pair in attributeList)
        {
            AttributeValue value = pair.Value;

            switch (pair.Key)
            {
                case "Unique_id":
                    item.Unique_id = value.S;
                    break;
                case "Score":
                    item.Score = value.N.TryParseInt();
                    break;
                case "CurrentLevel":
                    item.CurrentLevel = value.N.TryParseInt();
                    break;
                case "UserName":
                    item.UserName =value.S;
                    break;
                case "FbId":
                    item.FbId = value.S;
                    break;
                // The attribute key is spelled "LeaguName", matching the property, and must stay
                // that way to be read.
                case "LeaguName":
                    item.LeaguName = value.S;
                    break;
                // isClaim is a number attribute. WeeklyTournament_CompleteStatusUpdate writes it
                // as 1 when a reward is claimed.
                case "isClaim":
                    item.isClaim = value.N.TryParseInt();
                    break;
            }
        }
        // The first row for a Unique_id wins. Later rows for that player, including one with an
        // updated isClaim, are not added.
        int Pindex = lstWeeklyTournamentSlotList.FindIndex(f => f.Unique_id == item.Unique_id);
        if (Pindex == -1)
        {
            lstWeeklyTournamentSlotList.Add(item);
        }

    }
  
    /// <summary>
    /// Empties OtherPlayerProfileDataList before the query starts, so index 0 in the callback comes
    /// from this lookup's results. It then starts the query from the first result with no start
    /// key.
    /// </summary>
    public void WeeklyCompitation_FetchOtherUserData(string UniqueId ,string NickName)
    {

        OtherPlayerProfileDataList.Clear();
        WeeklyCompitation_FetchOtherUserDataHelper(null, UniqueId, NickName);
    }
    /// <summary>
    /// Queries the profile table for items whose UniqueId partition key equals the given id.
    /// lastKeyEvaluated is passed as ExclusiveStartKey, and a null value starts from the beginning.
    /// nickName is not used in the request; it is only passed on to the popup.
    /// </summary>
    void WeeklyCompitation_FetchOtherUserDataHelper(Dictionary<string, AttributeValue> lastKeyEvaluated, string UniqueId, string nickName)
    {
                var uniqueIdChecker = new Dictionary<string, AttributeValue>();
                uniqueIdChecker.Add(":v_UniqueId", new AttributeValue { S = UniqueId });

                var request = new QueryRequest
                {
                    TableName = "jigsaw_userprofile",
                    KeyConditionExpression = "UniqueId = :v_UniqueId",
                    ExpressionAttributeValues = uniqueIdChecker,
                    ExclusiveStartKey = lastKeyEvaluated
                };

                _client.QueryAsync(request, (result) =>
                {
                    if (result.Exception != null)
                    {
                    }
                    else
                    {

                        // Each returned item is parsed and appended in response order before the
                        // list is read, so the popup is given the first profile in the response.
                        foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                        {
                            FillOtherPlayerProfileData(item);
                        }
                        if (OtherPlayerProfileDataList.Count > 0)
                        {
                            // If the popup does not exist when the response arrives, the parsed
                            // profile stays in the list and nothing is shown.
                            if (OpponentProfilePopup.Instance != null)
                            {
                                OpponentProfilePopup.Instance.OtherPlayerWeeklyTournamentData(OtherPlayerProfileDataList[0], nickName);
                            }
                        }
                    }

                });
          

    }
    /// <summary>
    /// Builds one OtherPlayerProfileData from a profile item and always appends it. Unlike the
    /// tournament fillers, it does not check for duplicates. Its numeric fields are parsed with
    /// TryParseInt(0), or TryParseFloat(0) for TotalPlayedTime, instead of the no-argument form
    /// used elsewhere in this class.
    /// </summary>
    public void FillOtherPlayerProfileData(Dictionary<string, AttributeValue> attributeList)
    {
        OtherPlayerProfileData item = new OtherPlayerProfileData();
        foreach (var pair in attributeList)
        {
            AttributeValue value = pair.Value;

            switch (pair.Key)
            {
                case "UniqueId":
                    item.UniqueId = value.S;
                    break;
                case "AvtarId":
                    item.AvtarId = value.N.TryParseInt(0);
                    break;
                case "FacebookId":
                    item.FacebookId = value.S;
                    break;
                case "MatchPlayed":
                    item.MatchPlayed = value.N.TryParseInt(0);
                    break;
                case "PieceModeWins":
                    item.PieceModeWins = value.N.TryParseInt(0);
                    break;
                case "TimeModeWins":
                    item.TimeModeWins = value.N.TryParseInt(0);
                    break;
                case "UserName":
                    item.UserName = value.S;
                    break;
                case "UserRank":
                    item.UserRank = value.N.TryParseInt(0);
                    break;
                case "WinningCoins":
                    item.WinningCoins = value.N.TryParseInt(0);
                    break;
                case "WinStrike":
                    item.WinStrike = value.N.TryParseInt(0);
                    break;
                case "TotalPlayedTime":
                    item.TotalPlayedTime = value.N.TryParseFloat(0);
                    break;
                case "CountryCode":
                    item.CountryCode = value.S;
                    break;
                   
            }
        }
        OtherPlayerProfileDataList.Add(item);
    }
    /// <summary>
    /// Overwrites the server's coin and ticket balances, purchase counts and TotalInApps with the
    /// values in UserProfile.userData. It also sets CoinsToAdd and TicketsToAdd to 0 in the same
    /// update, so the pending additions and the new balances change in one request. If the
    /// "IsDataInserted" flag was never set, GetInt returns its default of 0 and nothing is sent.
    /// </summary>
    public void UpdateServerCoinsTicketsData()
    {
        if (PlayerPrefs.GetInt("IsDataInserted", 0) == 1)
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser._LOCAL)
            {
                // The row is keyed by this class's UniqueId in UserTableName.
                // ExpressionAttributeNames maps the placeholders #a to #g to the real attribute
                // names, and each :a to :g value fills the matching placeholder in the SET
                // expression.
                _client.UpdateItemAsync(new UpdateItemRequest()
                {
                    TableName = UserTableName,
                    Key = new Dictionary<string, AttributeValue>()
                    {
                        { "UniqueId", new AttributeValue {S = UniqueId }}
                    },
                    UpdateExpression = "SET #a = :a, #b = :b, #c = :c, #d = :d, #e = :e, #f = :f, #g = :g",
                    ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a", "CoinsToAdd"},
                        {"#b", "TicketsToAdd"},
                        {"#c", "CoinBalance"},
                        {"#d", "PurchasedCoins"},
                        {"#e", "TicketBalance"},
                        {"#f", "PurchasedTickets"},
                        {"#g", "TotalInApps"}
                    },
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>()
                    {
                        {":a", new AttributeValue {N = "0"}},
                        {":b", new AttributeValue {N = "0" }},
                        {":c", new AttributeValue {N = UserProfile.Instance.userData.CoinBalance.ToString() }},
                        {":d", new AttributeValue {N = UserProfile.Instance.userData.PurchasedCoins.ToString() }},
                        {":e", new AttributeValue {N = UserProfile.Instance.userData.TicketBalance.ToString() }},
                        {":f", new AttributeValue {N = UserProfile.Instance.userData.PurchasedTickets.ToString() }},
                        {":g", new AttributeValue {N = UserProfile.Instance.userData.TotalInApps.ToString() }}
                    }
                }, (result) =>
                {
                    // A failure is logged only in debug builds. The success message on the other
                    // branch is logged in every build.
                    if (result.Exception != null)
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log("UpdateServerCoinsTicketsData Exception: " + result.Exception.Message);
                        }
                    }
                    else
                    {
                        Debug.Log("UpdateServerCoinsTicketsData updated");
                    }
                });
            }
            else
            {
                // For a _LOCAL user, the method waits for CheckForLocalUser and runs again only if
                // the result is non-local. It then reads userData at that later time, so the
                // values sent are the balances current at the retry.
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                {
                    if (obj != IpAddressManager.GameUser._LOCAL)
                    {
                        UpdateServerCoinsTicketsData();
                    }
                }));
            }
        }
    }
    /// <summary>
    /// Sends only CoinBalance, PurchasedCoins and TotalInApps, and leaves the ticket fields
    /// unchanged. TotalInApps comes from the static UserProfile.GetTotalInApps(), not from
    /// userData.TotalInApps as in UpdateServerCoinsTicketsData.
    /// </summary>
    public void UpdatePurchasedCoinsData()
    {
        if (PlayerPrefs.GetInt("IsDataInserted", 0) == 1)
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser._LOCAL)
            {
                _client.UpdateItemAsync(new UpdateItemRequest()
                {
                    TableName = UserTableName,
                    Key = new Dictionary<string, AttributeValue>()
                    {
                        { "UniqueId", new AttributeValue {S = UniqueId }}
                    },
                    UpdateExpression = "SET #c = :c, #d = :d, #e = :e",
                    ExpressionAttributeNames = new Dictionary<string, string>()
                    {

                        {"#c", "CoinBalance"},
                        {"#d", "PurchasedCoins"},
                        {"#e", "TotalInApps"}
                    },
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>()
                    {

                        {":c", new AttributeValue {N = UserProfile.Instance.userData.CoinBalance.ToString() }},
                        {":d", new AttributeValue {N = UserProfile.Instance.userData.PurchasedCoins.ToString() }},
                        {":e", new AttributeValue {N = UserProfile.GetTotalInApps().ToString() }}
                    }
                }, (result) =>
                {
                    // There is no success branch: a completed write does not log anything or
                    // update local state.
                    if (result.Exception != null)
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log("UpdatePurchasedCoinsData Exception: " + result.Exception.Message);
                        }
                    }
                });
            }
            else
            {
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                {
                    if (obj != IpAddressManager.GameUser._LOCAL)
                    {
                        UpdatePurchasedCoinsData();
                    }
                }));
            }
        }
    }
    /// <summary>
    /// Sends CoinBalance and SpentCoins as numbers, and UnlockAvtarId and UnlockBackgroundId as
    /// string attributes copied directly from userData. It uses the same IsDataInserted gate and
    /// local-user retry as the other balance writers.
    /// </summary>
    public void UpdateSpentCoinsData()
    {
        if (PlayerPrefs.GetInt("IsDataInserted", 0) == 1)
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser._LOCAL)
            {
                _client.UpdateItemAsync(new UpdateItemRequest()
                {
                    TableName = UserTableName,
                    Key = new Dictionary<string, AttributeValue>()
                    {
                        { "UniqueId", new AttributeValue {S = UniqueId }}
                    },
                    UpdateExpression = "SET #a = :a, #b = :b, #c = :c, #d = :d",
                    ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a", "CoinBalance"},
                        {"#b", "SpentCoins"},

                        {"#c", "UnlockAvtarId"},
                        {"#d", "UnlockBackgroundId"}
                    },
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>()
                    {
                        {":a", new AttributeValue {N = UserProfile.Instance.userData.CoinBalance.ToString() }},
                        {":b", new AttributeValue {N = UserProfile.Instance.userData.SpentCoins.ToString() }},

                        {":c", new AttributeValue {S = UserProfile.Instance.userData.UnlockAvtarId }},
                        {":d", new AttributeValue {S = UserProfile.Instance.userData.UnlockBackgroundId }}
                    }
                }, (result) =>
                {
                    if (result.Exception != null)
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log("UpdateSpentCoinsData Exception: " + result.Exception.Message);
                        }
                    }
                });
            }
            else
            {
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                {
                    if (obj != IpAddressManager.GameUser._LOCAL)
                    {
                        UpdateSpentCoinsData();
                    }
                }));
            }
        }
    }
    /// <summary>
    /// Sends TicketBalance, PurchasedTickets and TotalInApps, the ticket counterpart of
    /// UpdatePurchasedCoinsData. TotalInApps again comes from UserProfile.GetTotalInApps(), and the
    /// coin fields are left unchanged.
    /// </summary>
    public void UpdatePurchasedTicketsData()
    {
        if (PlayerPrefs.GetInt("IsDataInserted", 0) == 1)
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser._LOCAL)
            {
                _client.UpdateItemAsync(new UpdateItemRequest()
                {
                    TableName = UserTableName,
                    Key = new Dictionary<string, AttributeValue>()
                    {
                        {"UniqueId", new AttributeValue {S = UniqueId}}
                    },
                    UpdateExpression = "SET #c = :c, #d = :d, #e = :e",
                    ExpressionAttributeNames = new Dictionary<string, string>()
                    {

                        {"#c", "TicketBalance"},
                        {"#d", "PurchasedTickets"},
                        {"#e", "TotalInApps"}
                    },
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>()
                    {

                        {":c", new AttributeValue {N = UserProfile.Instance.userData.TicketBalance.ToString() }},
                        {":d", new AttributeValue {N = UserProfile.Instance.userData.PurchasedTickets.ToString() }},
                        {":e", new AttributeValue {N = UserProfile.GetTotalInApps().ToString() }}
                    }
                }, (result) =>
                {
                    if (result.Exception != null)
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log("UpdatePurchasedTicketsData Exception: " + result.Exception.Message);
                        }
                    }
                });
            }
            else
            {
                // As in the other balance writers, the retry happens only after the coroutine
                // reports a non-local user. A user still reported as _LOCAL causes no write.
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                {
                    if (obj != IpAddressManager.GameUser._LOCAL)
                    {
                        UpdatePurchasedTicketsData();
                    }
                }));
            }
        }
    }
}
