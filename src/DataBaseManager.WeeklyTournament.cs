using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using DG.Tweening;


using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using System.Collections.Generic;
using System;
using System.Xml.Linq;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using System.Linq;
using Facebook.Unity;
using UnityEngine.Purchasing;
using System.Text;

using Amazon.S3;
using Amazon.S3.Model;

using ExitGames.Client.Photon;

using Photon.Pun;
using Photon.Realtime;
using Hashtable = ExitGames.Client.Photon.Hashtable;


#if UNITY_INSTANT_GAMES
using FBInstant = Facebook.Unity.FBInstant;
#endif
public partial class DataBaseManager : MonoBehaviour
{
    public bool isTestDevice()
    {
        if (isLocalTestDevice == -1)
        {
            int status = PlayerPrefs.GetInt("isLocalTestDevice", -1);
            if (status == -1)
            {
                if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Live)
                {
                    Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
                    {
                        if (string.IsNullOrEmpty(error))
                        {
                            getLocalTestDeviceStatus(advertisingId);
                        }
                    });
                }
                else if(Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Local)
                {
                    PlayerPrefs.SetInt("isLocalTestDevice", 1);
                    isLocalTestDevice = 1;
                }
            }
            else
            {
                isLocalTestDevice = status;
            }
        }
        if(isLocalTestDevice == -1)
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Local)
            {
                return true;
            }
            return false;
        }
        return isLocalTestDevice == 1 ? true : false;
       
    }

    void getLocalTestDeviceStatus(string AdvertisingId)
    {
        Dictionary<string, AttributeValue> expressionValues = new Dictionary<string, AttributeValue>();
        expressionValues.Add(":v_UniqueId", new AttributeValue { S = AdvertisingId});

        var request = new QueryRequest
        {
            TableName = "DevicesInfo",
            KeyConditionExpression = "AdvertiseId = :v_UniqueId",
            ExpressionAttributeValues = expressionValues
        };


        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                if (result.Response.Items.Count > 0)
                {
                    isLocalTestDevice = 1;
                    PlayerPrefs.SetInt("isLocalTestDevice", 1);
                }
                else
                {
                    isLocalTestDevice = 0;
                    PlayerPrefs.SetInt("isLocalTestDevice", 0);
                }
            }
        });

    }


    void CheckforTournament()
    {
        if (UserProfile.Instance.isInternetAvailable() && UserProfile.Instance != null && !string.IsNullOrEmpty(PlayerPrefs.GetString("Game_Version_Name")) && !PlayerPrefs.GetString("Game_Version_Name").Equals(UserProfile.Instance.AppVersion))
        {
            UserProfile.AddCoins(FirebaseController.remoteConfig.gameupdate_coin, true, "free");
            PlayerPrefs.SetString("Game_Version_Name", UserProfile.Instance.AppVersion);
            UserProfile.Instance.userData.UpdatedDateTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
            Instance.UpdateVersionUpdateDateTimeData();
        }
        FirebaseController.analytics.SetUserId(Instance.UniqueId);
        isTestDevice();

        // Local File Checker
        UpdateDateString = PlayerPrefs.GetString("CategoryUpdateNewDate", "2018-11-22 06:47:29");
        DateTime PlayerPref_LastupdatedTimeStorage = DateTime.Parse(UpdateDateString);
        if (DiscoveryScreenManager.Instance.IsCategoryUpdated("LocalizationXmlUpdate", PlayerPref_LastupdatedTimeStorage))
        {
            // condition of AWS filedata has changed
            DownloadLocalizationFile();
        }
        else if (DiscoveryScreenManager.Instance != null && DiscoveryScreenManager.Instance.IsLocalizationfileAvailable())
        {
            // Locally available file
            XDocument localizationxml = XMLParser.ParseXML("CategoryLocalization.xml", XMLParser.FileLocation.PersistantResource, true);
            DiscoveryLocalization.Init(localizationxml);
        }
        else
        {
            DownloadLocalizationFile();
        }
        bool isAlreadySavedInPp = string.IsNullOrEmpty(PlayerPrefs.GetString("Weekly_TournamentStartTime", string.Empty)) ? false : true;
        GetDiscoveryAllCategoryOnAllCategoryTab();
        if (!isAlreadySavedInPp)
        {
            GetWeeklyTournamentDetailsHelper(null);
        }
        else if (!string.IsNullOrEmpty(PlayerPrefs.GetString("Weekly_TournamentStartTime", string.Empty)))
        {
            WeeklyTournament wt = new WeeklyTournament();
            wt.StartTime = PlayerPrefs.GetString("Weekly_TournamentStartTime");
            wt.EndTime = PlayerPrefs.GetString("Weekly_TournamentEndTime");
            wt.TournamentId = PlayerPrefs.GetInt("Weekly_TournamentId");
            wt.RewardWorld = PlayerPrefs.GetString("Weekly_RewardWorld");
            CheckForWeeklyTournamentSlotEntry(new QueryRequest(), null, wt);
        }

        if (PlayerPrefs.GetInt("LevelTournamentCompleted", 0) == 1)
        {
            UpdateLevelTournamentCompleteUser(PlayerPrefs.GetString("LevelTournamentId", "0"), true);
        }
        else
        {
            GetLevelTournamentDetails();
        }
        if (PlayerPrefs.HasKey("MoreCoinsPercentage"))
        {
            CheckForMoreCoinsTimer();
        }
    }
    void CheckForMoreCoinsTimer()
    {
        DateTime timer_EndTime = UserProfile.Instance.GetEventCompletionTime(PlayerPrefs.GetString("MoreCoinsTimerEndTime", Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString()), "MoreCoinsTimerEndUnbiasedTime");
        DateTime curTime = UserProfile.Instance.GetCurrentTime();
        TimeSpan timeDiff = timer_EndTime - curTime;
        if (Singleton<MoreCoinsRewardTimer>.Instance != null && timeDiff.TotalSeconds > 0)
        {
            Singleton<MoreCoinsRewardTimer>.Instance.RemainingTime = timeDiff.TotalSeconds;
            Singleton<MoreCoinsRewardTimer>.Instance.StartTimer();
        }
    }
    public void GetWeeklyTournamentDetailsHelper(Dictionary<string, AttributeValue> lastKeyEvaluated)
    {
        if (UserProfile.Instance.isInternetAvailable())
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
            {
                ScanRequest request = new ScanRequest
                {
                    TableName = "jigsaw_weeklytournament",
                    ExclusiveStartKey = lastKeyEvaluated,
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                    {":val", new AttributeValue { S = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss") }}
                    },
                    FilterExpression = "StartTime <= :val AND EndTime > :val",
                };

                _client.ScanAsync(request, (result) =>
                {
                    if (result.Exception == null)
                    {
                        int counter = 0;
                        foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                        {

                            if (counter <= 0)
                            {
                                FillWeeklyTournamentData(item);
                                counter++;
                            }

                        }
                        lastKeyEvaluated = result.Response.LastEvaluatedKey;
                        if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                        {
                            GetWeeklyTournamentDetailsHelper(result.Response.LastEvaluatedKey);
                        }
                    }

                });
            }
            else
            {
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((status) =>
                {
                    if (status != IpAddressManager.GameUser.Local)
                    {
                        GetWeeklyTournamentDetailsHelper(null);
                    }
                }));

            }
        }
    }

    //check for user data in weekly tournament slot
    void CheckForWeeklyTournamentSlotEntry(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, WeeklyTournament weeklyTournament, bool IsFirstTime = false)
    {
        if (UserProfile.Instance.isInternetAvailable())
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
            {
                lstWeeklyTournamentSlotList.Clear();
                request.TableName = "jigsaw_weeklytournamentslot";

                string keyCondition = "TournamentStartTime = :v_TournamentStartTime AND Unique_id = :v_UniqueId";
                Dictionary<string, AttributeValue> expressionValues = new Dictionary<string, AttributeValue>();
                expressionValues.Add(":v_TournamentStartTime", new AttributeValue { S = weeklyTournament.StartTime });
                expressionValues.Add(":v_UniqueId", new AttributeValue { S = UniqueId });

                request.KeyConditionExpression = keyCondition;
                request.ExpressionAttributeValues = expressionValues;

                _client.QueryAsync(request, (result) =>
                {
                    if (result.Exception == null)
                    {
                        if (result.Response.Items.Count == 1)
                        {
                            //get Score, Claim status from response
                            foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                            {
                                FillWeeklyTournamentSlotDetails(item);
                            }
                            DateTime tournamentEndTime = DateTime.Parse(weeklyTournament.EndTime);
                            TimeSpan timeDiff = tournamentEndTime - Singleton<IpAddressManager>.Instance.GetCurrentServerTime();
                            bool isTimeRemaining = false;
                            if (lstWeeklyTournamentSlotList[0].isClaim == 0)
                            {
                                if (timeDiff.TotalMinutes > 0)
                                {
                                    Singleton<WeeklyTournamentTimerController>.Instance.TournamentRemainingTime = timeDiff.TotalSeconds;
                                    Singleton<WeeklyTournamentTimerController>.Instance.StartTimer();
                                    isTimeRemaining = true;
                                    PlayerPrefs.SetInt("Weekly_TournamentId", weeklyTournament.TournamentId);
                                    PlayerPrefs.SetString("Weekly_RewardWorld", weeklyTournament.RewardWorld);
                                    PlayerPrefs.SetString("Weekly_TournamentEndTime", weeklyTournament.EndTime);
                                    PlayerPrefs.SetString("Weekly_TournamentStartTime", weeklyTournament.StartTime);
                                    if (IsFirstTime)
                                    {
                                        Singleton<WeeklyTournamentController>.Instance.SetLeagueReward(weeklyTournament, lstWeeklyTournamentSlotList[0].LeaguName);
                                    }
                                    PlayerPrefs.SetInt("Weekly_TournamentTotalScore", lstWeeklyTournamentSlotList[0].Score);
                                    PlayerPrefs.SetString("Weekly_TournamentLeagueName", lstWeeklyTournamentSlotList[0].LeaguName);
                                    PlayerPrefs.SetInt("Weekly_IsClaim", lstWeeklyTournamentSlotList[0].isClaim);


                                }
                                else
                                {
                                    Singleton<WeeklyTournamentController>.Instance.IsWeeklyTournamentComplete = true;
                                }
                                Singleton<WeeklyTournamentController>.Instance.InitTournament();
                            }
                            else
                            {
                                Singleton<WeeklyTournamentController>.Instance.ResetWeeklyTournamentData();

                            }
                        }
                        else
                        {
                            DateTime tournamentEndTime = DateTime.Parse(weeklyTournament.EndTime);
                            TimeSpan timeDiff = tournamentEndTime - Singleton<IpAddressManager>.Instance.GetCurrentServerTime();
                            bool isTimeRemaining = false;
                            if (!Debug.isDebugBuild)
                            {
                                if (timeDiff.TotalMinutes > 60)
                                {
                                    isTimeRemaining = true;
                                }
                            }
                            else
                            {
                                if (timeDiff.TotalMinutes > 0)
                                {
                                    isTimeRemaining = true;
                                }
                            }
                            if (isTimeRemaining)
                            {
                                InsertUserDataWeeklySlot(weeklyTournament);
                            }
                            else
                            {
                                Singleton<WeeklyTournamentController>.Instance.ResetWeeklyTournamentData();
                            }
                        }
                    }

                });
            }
            else
            {
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((status) =>
                {
                    if (status != IpAddressManager.GameUser.Local)
                    {
                        WeeklyTournament weeklyTournament = new WeeklyTournament();
                        weeklyTournament.StartTime = PlayerPrefs.GetString("Weekly_TournamentStartTime");
                        weeklyTournament.EndTime = PlayerPrefs.GetString("Weekly_TournamentEndTime");
                        weeklyTournament.TournamentId = PlayerPrefs.GetInt("Weekly_TournamentId");
                        weeklyTournament.RewardWorld = PlayerPrefs.GetString("Weekly_RewardWorld");
                        CheckForWeeklyTournamentSlotEntry(new QueryRequest(), null, weeklyTournament);
                    }
                }));
            }
        }
    }

    //create a new record for user in tournament slot
    void InsertUserDataWeeklySlot(WeeklyTournament weeklyTournament)
    {
        if (UserProfile.Instance.isInternetAvailable())
        {
            if (!string.IsNullOrEmpty(UniqueId))
            {
                Dictionary<string, AttributeValue> item = new Dictionary<string, AttributeValue>();
                item.Add("TournamentStartTime", new AttributeValue { S = weeklyTournament.StartTime });
                item.Add("Unique_id", new AttributeValue { S = UniqueId });
                item.Add("Score", new AttributeValue { N = "0" });
                string LeagueName = UserProfile.Instance.GetUserCategoryFromLevel(UserProfile.Instance.userData.UserRank) + "_" + weeklyTournament.TournamentId;

                item.Add("LeaguName", new AttributeValue { S = LeagueName });
                item.Add("isClaim", new AttributeValue { N = "0" });
                item.Add("CurrentLevel", new AttributeValue { N = UserProfile.Instance.userData.UserRank.ToString() });

                string UserName = UserProfile.Instance.userData.UserName.Split(' ')[0];
                if (UserName.Length > 20)
                {
                    UserName = UserName.Substring(0, 20) + "...";
                }

                if (string.IsNullOrEmpty(UserProfile.Instance.userData.UserNickName))
                {
                    UserName = UserName;
                }
                else
                {
                    UserName = UserProfile.Instance.userData.UserNickName;
                }
                item.Add("UserName", new AttributeValue { S = UserName == string.Empty ? "NA" : UserName });
                item.Add("FbId", new AttributeValue { S = UserProfile.Instance.userData.FacebookId == string.Empty ? "1" : UserProfile.Instance.userData.FacebookId });
                item.Add("AvtarId", new AttributeValue { N = UserProfile.Instance.userData.AvtarId.ToString() == string.Empty ? "1" : UserProfile.Instance.userData.AvtarId.ToString() });
                PutItemRequest request = new PutItemRequest();
                request.Item = item;
                request.TableName = "jigsaw_weeklytournamentslot";

                _client.PutItemAsync(request, (result) =>
                {
                    if (result.Exception == null)
                    {
                        PlayerPrefs.SetInt("Weekly_TournamentId", weeklyTournament.TournamentId);
                        PlayerPrefs.SetString("Weekly_TournamentStartTime", weeklyTournament.StartTime);
                        PlayerPrefs.SetString("Weekly_TournamentEndTime", weeklyTournament.EndTime);
                        PlayerPrefs.SetString("Weekly_RewardWorld", weeklyTournament.RewardWorld);
                        PlayerPrefs.SetString("Weekly_TournamentLeagueName", LeagueName);
                        PlayerPrefs.SetInt("Weekly_IsClaim", 0);
                        Singleton<WeeklyTournamentController>.Instance.SetLeagueReward(weeklyTournament, LeagueName);
                        Singleton<WeeklyTournamentController>.Instance.WeeklyTournamentStart();

                        DateTime tournamentEndTime = DateTime.Parse(weeklyTournament.EndTime);
                        TimeSpan timeDiff = tournamentEndTime - Singleton<IpAddressManager>.Instance.GetCurrentServerTime();
                        if (timeDiff.TotalSeconds > 0)
                        {
                            Singleton<WeeklyTournamentTimerController>.Instance.TournamentRemainingTime = timeDiff.TotalSeconds;
                            Singleton<WeeklyTournamentTimerController>.Instance.StartTimer();
                        }

                    }
                });
            }
            else
            {
                FetchUserCognitoId((status) =>
                {
                    if (status == RequestStatus.Success)
                    {
                        InsertUserDataWeeklySlot(weeklyTournament);
                    }
                });
            }
        }
    }
    //Check which worlds is rewards according participants
    public void GetWeeklyTournamentWorldList(string TournamentStartTime)
    {
        if (UserProfile.Instance.isInternetAvailable())
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
            {
                Singleton<WeeklyTournamentController>.Instance.IsWorldDataFetch = false;
                Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonList.Clear();
                Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_UserInfoList.Clear();
                GetWeeklyTournamentWorldListHelper(new QueryRequest(), null, TournamentStartTime);
            }
            else
            {
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((status) =>
                {
                    if (status != IpAddressManager.GameUser.Local)
                    {
                        GetWeeklyTournamentWorldList(TournamentStartTime);
                    }
                }));
            }
        }
    }
    void GetWeeklyTournamentWorldListHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string TournamentStartTime)
    {
        request.TableName = "jigsaw_weeklytournamentslot";
        request.IndexName = "TournamentStartTime-Score-index";

        string keyCondition = "TournamentStartTime = :v_starttime";

        Dictionary<string, AttributeValue> expressionValues = new Dictionary<string, AttributeValue>();
        expressionValues.Add(":v_starttime", new AttributeValue { S = TournamentStartTime });

        request.KeyConditionExpression = keyCondition;
        request.ExpressionAttributeValues = expressionValues;
        request.ProjectionExpression = "CurrentLevel,UserName,Unique_id,Score,FbId,AvtarId";
        request.Select = Select.SPECIFIC_ATTRIBUTES;
        request.ScanIndexForward = false;
        request.ExclusiveStartKey = lastKeyEvaluated;
        request.Limit = 102;
        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                {
                    FillWeeklyTournamentWolrdList(item);
                }
                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0 && Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonList.Count < 100)
                {
                    GetWeeklyTournamentWorldListHelper(request, result.Response.LastEvaluatedKey, TournamentStartTime);
                }
                else
                {
                    //------------user rank calculation
                    int count = Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonList.Count();
                    List<int> listScore = Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonList.Select(f => f.Score).Distinct().ToList();
                    int CurrentRank = 1;
                    int scoreIndex = 0;
                    int UserRank = 0;
                    for (int i = 0; i < count; i++)
                    {
                        if (scoreIndex < listScore.Count && listScore[scoreIndex] == Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonList[i].Score)
                        {
                            CurrentRank = CurrentRank;
                        }
                        else
                        {
                            scoreIndex = scoreIndex + 1;
                            CurrentRank = i + 1;
                        }
                        if (Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonList[i].Unique_id == Instance.UniqueId)
                        {
                            UserRank = CurrentRank;
                        }
                    }

                    if (UserRank == 0)
                    {
                        UserRank = 101;
                    }

                    UserPersonalDataFill();

                    Singleton<WeeklyTournamentController>.Instance.IsWorldDataFetch = true;
                    Singleton<WeeklyTournamentController>.Instance.InvokeOnTournamentUserListFetched(UserRank);
                    Singleton<WeeklyTournamentController>.Instance.Weekly_ResultComplete(UserRank);
                }
            }

        });
    }

    //Check League participants for league reward
    public void GetWeeklyTournamentLeagueList(string LeagueName)
    {
        if (UserProfile.Instance.isInternetAvailable())
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
            {
                Singleton<WeeklyTournamentController>.Instance.IsLeagueDataFetch = false;
                Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonListLeague.Clear();
                Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_UserInfoListLeague.Clear();
                GetWeeklyTournamentLeagueListHelper(new QueryRequest(), null, LeagueName);
            }
            else
            {
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((status) =>
                {
                    if (status != IpAddressManager.GameUser.Local)
                    {
                        GetWeeklyTournamentLeagueList(LeagueName);
                    }
                }));
            }
        }
    }
    void GetWeeklyTournamentLeagueListHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string LeagueName)
    {
        request.TableName = "jigsaw_weeklytournamentslot";
        request.IndexName = "LeaguName-Score-index";

        string keyCondition = "LeaguName = :v_leaguname";
        Dictionary<string, AttributeValue> expressionValues = new Dictionary<string, AttributeValue>();
        expressionValues.Add(":v_leaguname", new AttributeValue { S = LeagueName });

        request.KeyConditionExpression = keyCondition;
        request.ExpressionAttributeValues = expressionValues;
        request.ScanIndexForward = false;
        request.ExclusiveStartKey = lastKeyEvaluated;
        request.Limit = 102;
        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                {
                    FillWeeklyTournamentLeagueList(item);
                }
                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0 && Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonListLeague.Count < 100)
                {

                    GetWeeklyTournamentLeagueListHelper(request, result.Response.LastEvaluatedKey, LeagueName);
                }
                else
                {
                    //------------user rank calculation

                    int count = Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonListLeague.Count();
                    List<int> listScore = Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonListLeague.Select(f => f.Score).Distinct().ToList();
                    int CurrentRank = 1;
                    int scoreIndex = 0;
                    int UserRank = 0;
                    for (int i = 0; i < count; i++)
                    {
                        if (scoreIndex < listScore.Count && listScore[scoreIndex] == Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonListLeague[i].Score)
                        {
                            CurrentRank = CurrentRank;
                        }
                        else
                        {
                            scoreIndex = scoreIndex + 1;
                            CurrentRank = i + 1;
                        }
                        if (Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_CommonListLeague[i].Unique_id == Instance.UniqueId)
                        {
                            UserRank = CurrentRank;
                        }
                    }
                    if (UserRank == 0)
                    {
                        UserRank = 101;
                    }

                    UserPersonalDataFill();

                    Singleton<WeeklyTournamentController>.Instance.InvokeOnTournamentLeagueListFetched(UserRank);
                    Singleton<WeeklyTournamentController>.Instance.Weekly_LeagueResult(UserRank);
                    Singleton<WeeklyTournamentController>.Instance.IsLeagueDataFetch = true;
                }
            }

        });
    }

    void UserPersonalDataFill()
    {
        WeeklyTournamentWorldPlayerDetails weeklyTournamentSlotWorld = new WeeklyTournamentWorldPlayerDetails();
        weeklyTournamentSlotWorld.Unique_id = UniqueId;
        weeklyTournamentSlotWorld.Score = Singleton<WeeklyTournamentController>.Instance.Weekly_TournamentTotalScore;
        weeklyTournamentSlotWorld.CurrentLevel = UserProfile.Instance.userData.UserRank;
        string UserName = UserProfile.Instance.userData.UserName.Split(' ')[0];
        if (UserName.Length > 20)
        {
            UserName = UserName.Substring(0, 20) + "...";
        }

        if (string.IsNullOrEmpty(UserProfile.Instance.userData.UserNickName))
        {
            UserName = UserName;
        }
        else
        {
            UserName = UserProfile.Instance.userData.UserNickName;
        }

        weeklyTournamentSlotWorld.UserName = UserName;
        weeklyTournamentSlotWorld.FbId = UserProfile.Instance.userData.FacebookId;
        weeklyTournamentSlotWorld.AvtarId = UserProfile.Instance.userData.AvtarId;
        //Adding personal data in list
        int worldIndex = Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_UserInfoList.FindIndex(f => f.Unique_id == weeklyTournamentSlotWorld.Unique_id);
        if (worldIndex == -1)
        {
            Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_UserInfoList.Add(weeklyTournamentSlotWorld);
        }
        int index = Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_UserInfoListLeague.FindIndex(f => f.Unique_id == weeklyTournamentSlotWorld.Unique_id);
        if (index == -1)
        {
            Singleton<WeeklyTournamentController>.Instance.WeeklyTournament_UserInfoListLeague.Add(weeklyTournamentSlotWorld);
        }
    }
}
