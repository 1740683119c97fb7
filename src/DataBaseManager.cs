/*
 * Keeps a player's profile and the puzzle content in step with AWS: Cognito gives the player id,
 * DynamoDB holds the profile and discovery rows, and S3 serves images and a localization file.
 * Awake builds the credentials and clients and restores UniqueId from PlayerPrefs, and most other
 * calls read that shared id. Profile writes take one of two paths: InsertUserData builds a fresh
 * record from UserProfile.Instance.userData, while UpdateUserProfileData loads the stored record
 * and overwrites chosen fields. Every request is asynchronous, and its callback pushes results
 * into PlayerPrefs, other singletons' lists or the screen on top of the stack. Most failures are
 * only logged or dropped.
 */
using System.Collections.Generic;
using Amazon;
using UnityEngine;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using System;
using Amazon.S3;
using Amazon.S3.Model;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public partial class DataBaseManager : MonoBehaviour
{
    #region functions

    /// <summary>
    /// Merges the given profile into the stored record by loading, changing and saving it back, so
    /// attributes this method does not assign stay as stored. Those include FirstplayedDate,
    /// FirstOpenTime, InstalledVersion, ActivePlayingDays, CoinsToAdd, TicketsToAdd,
    /// UpdatedDateTime, RewardEndTime and SubscribeType. Several fields are not taken from _data
    /// but from live singletons at save time: FacebookId, ad and in-app totals, advertising id,
    /// version, platform, session count, dates, device info, language and IP address.
    /// </summary>
    public void UpdateUserProfileData(UserProfileData _data)
    {
        // Nothing is sent when sync is switched off or the device reports no network, and the data
        // is not queued for later.
        if (Constants.AWSSync && IsInternetAvailable())
        {
            // Without a stored id, this call only obtains one and stores it through
            // FetchUserCognitoId, and the profile passed in is not sent.
            if (!string.IsNullOrEmpty(UniqueId))
            {
                UserProfileData fetchedProfileData = null;
                // The load is keyed by UniqueId as the table's hash key. If no row exists,
                // result.Result is null and no save is attempted.
                Context.LoadAsync<UserProfileData>(UniqueId, (result) =>
                {
                    if (result.Exception == null)
                    {
                        fetchedProfileData = result.Result;
                        if (fetchedProfileData != null)
                        {
                            fetchedProfileData.FacebookId = Singleton<FacebookManager>.Instance.meId;
                            // Prefers the name from FacebookManager. The passed-in name is used
                            // only when meName is null or empty.
                            fetchedProfileData.UserName = string.IsNullOrEmpty(Singleton<FacebookManager>.Instance.meName) ? _data.UserName : Singleton<FacebookManager>.Instance.meName;
                            fetchedProfileData.UserNickName = _data.UserNickName;
                            fetchedProfileData.UserRank = _data.UserRank;
                            fetchedProfileData.CompletedAchievementIds = _data.CompletedAchievementIds;
                            fetchedProfileData.TotalPlayedTime = _data.TotalPlayedTime;
                            // Guards against dividing by zero. For example, 300 over 4 days stores
                            // 75, while 0 or 1 playing days stores the total unchanged.
                            fetchedProfileData.AveragePlayedTime = _data.TotalPlayingDays > 1 ? (_data.TotalPlayedTime / _data.TotalPlayingDays) : _data.TotalPlayedTime;
                            fetchedProfileData.TicketBalance = _data.TicketBalance;
                            fetchedProfileData.CoinBalance = _data.CoinBalance;
                            fetchedProfileData.WinningCoins = _data.WinningCoins;
                            fetchedProfileData.MatchPlayed = _data.MatchPlayed;
                            fetchedProfileData._15PieceNormalWin = _data._15PieceNormalWin;
                            fetchedProfileData._24PieceNormalWin = _data._24PieceNormalWin;
                            fetchedProfileData._35PieceNormalWin = _data._35PieceNormalWin;
                            fetchedProfileData._70PieceNormalWin = _data._70PieceNormalWin;
                            fetchedProfileData._140PieceNormalWin = _data._140PieceNormalWin;
                            fetchedProfileData._176PieceNormalWin = _data._176PieceNormalWin;
                            fetchedProfileData._280PieceNormalWin = _data._280PieceNormalWin;
                            fetchedProfileData._630PieceNormalWin = _data._630PieceNormalWin;
                            fetchedProfileData._840PieceNormalWin = _data._840PieceNormalWin;
                            fetchedProfileData._15PieceRotateWin = _data._15PieceRotateWin;
                            fetchedProfileData._24PieceRotateWin = _data._24PieceRotateWin;
                            fetchedProfileData._35PieceRotateWin = _data._35PieceRotateWin;
                            fetchedProfileData._70PieceRotateWin = _data._70PieceRotateWin;
                            fetchedProfileData._140PieceRotateWin = _data._140PieceRotateWin;
                            fetchedProfileData._176PieceRotateWin = _data._176PieceRotateWin;
                            fetchedProfileData._280PieceRotateWin = _data._280PieceRotateWin;
                            fetchedProfileData._630PieceRotateWin = _data._630PieceRotateWin;
                            fetchedProfileData._840PieceRotateWin = _data._840PieceRotateWin;
                            fetchedProfileData.PieceModeWins = _data.PieceModeWins;
                            fetchedProfileData.TimeModeWins = _data.TimeModeWins;
                            fetchedProfileData.WinStrike = _data.WinStrike;
                            fetchedProfileData.SpentCoins = _data.SpentCoins;
                            fetchedProfileData.FreeCoins = _data.FreeCoins;
                            fetchedProfileData.PurchasedCoins = _data.PurchasedCoins;
                            fetchedProfileData.SpentTickets = _data.SpentTickets;
                            fetchedProfileData.FreeTickets = _data.FreeTickets;
                            fetchedProfileData.PurchasedTickets = _data.PurchasedTickets;
                            // Ad and in-app totals come from UserProfile's static getters rather
                            // than from _data, so whatever those getters return at save time wins.
                            fetchedProfileData.TotalAdSeen = UserProfile.GetTotalAdsSeen();
                            fetchedProfileData.AvtarId = _data.AvtarId;
                            fetchedProfileData.UnlockAvtarId = _data.UnlockAvtarId;
                            fetchedProfileData.UnlockBackgroundId = _data.UnlockBackgroundId;
                            fetchedProfileData.TotalInApps = UserProfile.GetTotalInApps();
                            fetchedProfileData.LongestCombo = _data.LongestCombo;
                            fetchedProfileData.LongestStreak = _data.LongestStreak;
                            fetchedProfileData.XPMultiplier = _data.XPMultiplier;
                            fetchedProfileData.currentLevelAchievedExPoints = _data.currentLevelAchievedExPoints;
                            fetchedProfileData.LastLevelRequiredXPPoints = _data.LastLevelRequiredXPPoints;
                            // An empty or null advertising id is stored as the literal "NA" rather
                            // than as an empty attribute.
                            fetchedProfileData.AdvertisingId = string.IsNullOrEmpty(Singleton<AdvertIdController>.Instance.AdvertisingId) ? "NA" : Singleton<AdvertIdController>.Instance.AdvertisingId;
                            fetchedProfileData.Version = UserProfile.Instance.AppVersion;
                            fetchedProfileData.Platform = UserProfile.Instance.PlatForm;
                            fetchedProfileData.TotalPlayingDays = _data.TotalPlayingDays;
                            fetchedProfileData.SessionCount = Singleton<SessionManager>.Instance.currentSessionInfo.currentSessionCount;
                            // The server clock from IpAddressManager is used instead of the device
                            // clock, so a changed device date does not move LastPlayedDate.
                            fetchedProfileData.LastPlayedDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd");
                            // The colons are quoted so they are always written as ':' instead of
                            // the culture's time separator, giving a fixed hh:mm:ss shape.
                            fetchedProfileData.LastOpenTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("HH':'mm':'ss");
                            fetchedProfileData.DeviceInfo = "DeviceModel : " + SystemInfo.deviceModel + "; OperatingSystem : " + SystemInfo.operatingSystem + "; SystemMemory : " + SystemInfo.systemMemorySize;

                            fetchedProfileData.LanguageCode = Singleton<LocaleManager>.Instance.GetCurrentLocale().languageLocale;
                            fetchedProfileData.CountryCode = _data.CountryCode;
                            fetchedProfileData.IpAddress = Singleton<IpAddressManager>.Instance.IpAddress;
                            fetchedProfileData.PushNotificationId = _data.PushNotificationId;
                            fetchedProfileData.UserPlayedAgainestAIPlayer = _data.UserPlayedAgainestAIPlayer;

                            fetchedProfileData._24PieceNormalMatchPlayedCount = _data._24PieceNormalMatchPlayedCount;
                            fetchedProfileData._35PieceNormalMatchPlayedCount = _data._35PieceNormalMatchPlayedCount;
                            fetchedProfileData._70PieceNormalMatchPlayedCount = _data._70PieceNormalMatchPlayedCount;
                            fetchedProfileData._140PieceNormalMatchPlayedCount = _data._140PieceNormalMatchPlayedCount;
                            fetchedProfileData._176PieceNormalMatchPlayedCount = _data._176PieceNormalMatchPlayedCount;
                            fetchedProfileData._35PieceRotateMatchPlayedCount = _data._35PieceRotateMatchPlayedCount;
                            fetchedProfileData._70PieceRotateMatchPlayedCount = _data._70PieceRotateMatchPlayedCount;
                            fetchedProfileData._140PieceRotateMatchPlayedCount = _data._140PieceRotateMatchPlayedCount;
                            fetchedProfileData._176PieceRotateMatchPlayedCount = _data._176PieceRotateMatchPlayedCount;

                            // Saves the whole merged object back under the same UniqueId key.
                            Context.SaveAsync<UserProfileData>(fetchedProfileData, (result1) =>
                            {
                                if (result1.Exception == null)
                                {
                                }
                                else
                                {
                                    // A failed save is only logged, so the local data and the
                                    // cloud copy can differ until the next successful update.
                                    Debug.Log("UpdateUserProfileData SaveAsync Exception: " + result1.Exception.Message);
                                }
                            });
                        }
                        else
                        {
                        }

                    }
                    else
                    {
                        Debug.Log("UpdateUserProfileData LoadAsync Exception");
                    }
                });

            }
            else
            {
                // The callback does not retry the update.
                FetchUserCognitoId((obj) => {
                    if (obj == DataBaseManager.RequestStatus.Success)
                    {
                    }
                });
            }
        }
    }


    /// <summary>
    /// Creates the cloud record for the current UniqueId from the in-memory profile, with
    /// first-seen fields filled in. It does not check whether a row already exists for that id.
    /// </summary>
    public void InsertUserData()
    {
        if (Constants.AWSSync && IsInternetAvailable())
        {
            // The flag is written as soon as the insert is sent, so it stays set even if the save
            // callback later reports an exception.
            PlayerPrefs.SetInt("IsDataInserted", 1);
            // Starting values differ from an update: the playing-day counters both start at 1, the
            // add counters start at 0, the first and updated timestamps come from server time,
            // InstalledVersion takes the current app version, and the reward and subscription
            // strings start empty.
            UserProfileData newUser = new UserProfileData
            {
                UniqueId = UniqueId,
                FacebookId = Singleton<FacebookManager>.Instance.meId,
                UserName = string.IsNullOrEmpty(Singleton<FacebookManager>.Instance.meName) ? UserProfile.Instance.userData.UserName : Singleton<FacebookManager>.Instance.meName,
                UserNickName = UserProfile.Instance.userData.UserNickName,
                UserRank = UserProfile.Instance.userData.UserRank,
                CompletedAchievementIds = UserProfile.Instance.userData.CompletedAchievementIds,
                TotalPlayedTime = UserProfile.Instance.userData.TotalPlayedTime,
                TicketBalance = UserProfile.Instance.userData.TicketBalance,
                CoinBalance = UserProfile.Instance.userData.CoinBalance,
                WinningCoins = UserProfile.Instance.userData.WinningCoins,
                MatchPlayed = UserProfile.Instance.userData.MatchPlayed,
                _15PieceNormalWin = UserProfile.Instance.userData._15PieceNormalWin,
                _15PieceRotateWin = UserProfile.Instance.userData._15PieceRotateWin,
                _24PieceNormalWin = UserProfile.Instance.userData._24PieceNormalWin,
                _24PieceRotateWin = UserProfile.Instance.userData._24PieceRotateWin,
                _35PieceNormalWin = UserProfile.Instance.userData._35PieceNormalWin,
                _35PieceRotateWin = UserProfile.Instance.userData._35PieceRotateWin,
                _70PieceNormalWin = UserProfile.Instance.userData._70PieceNormalWin,
                _70PieceRotateWin = UserProfile.Instance.userData._70PieceRotateWin,
                _140PieceNormalWin = UserProfile.Instance.userData._140PieceNormalWin,
                _140PieceRotateWin = UserProfile.Instance.userData._140PieceRotateWin,
                _176PieceNormalWin = UserProfile.Instance.userData._176PieceNormalWin,
                _176PieceRotateWin = UserProfile.Instance.userData._176PieceRotateWin,
                _280PieceNormalWin = UserProfile.Instance.userData._280PieceNormalWin,
                _280PieceRotateWin = UserProfile.Instance.userData._280PieceRotateWin,
                _630PieceNormalWin = UserProfile.Instance.userData._630PieceNormalWin,
                _630PieceRotateWin = UserProfile.Instance.userData._630PieceRotateWin,
                _840PieceNormalWin = UserProfile.Instance.userData._840PieceNormalWin,
                _840PieceRotateWin = UserProfile.Instance.userData._840PieceRotateWin,
                PieceModeWins = UserProfile.Instance.userData.PieceModeWins,
                TimeModeWins = UserProfile.Instance.userData.TimeModeWins,
                WinStrike = UserProfile.Instance.userData.WinStrike,
                SpentCoins = UserProfile.Instance.userData.SpentCoins,
                FreeCoins = UserProfile.Instance.userData.FreeCoins,
                PurchasedCoins = UserProfile.Instance.userData.PurchasedCoins,
                SpentTickets = UserProfile.Instance.userData.SpentTickets,
                FreeTickets = UserProfile.Instance.userData.FreeTickets,
                PurchasedTickets = UserProfile.Instance.userData.PurchasedTickets,
                TotalAdSeen = UserProfile.GetTotalAdsSeen(),
                AvtarId = UserProfile.Instance.userData.AvtarId,
                UnlockAvtarId = UserProfile.Instance.userData.UnlockAvtarId,
                UnlockBackgroundId = UserProfile.Instance.userData.UnlockBackgroundId,
                TotalInApps = UserProfile.GetTotalInApps(),
                LongestCombo = UserProfile.Instance.userData.LongestCombo,
                LongestStreak = UserProfile.Instance.userData.LongestStreak,
                XPMultiplier = UserProfile.Instance.userData.XPMultiplier,
                currentLevelAchievedExPoints = UserProfile.Instance.userData.currentLevelAchievedExPoints,
                LastLevelRequiredXPPoints = UserProfile.Instance.userData.LastLevelRequiredXPPoints,
                AdvertisingId = string.IsNullOrEmpty(Singleton<AdvertIdController>.Instance.AdvertisingId) ? "NA" : Singleton<AdvertIdController>.Instance.AdvertisingId,

                Version = UserProfile.Instance.AppVersion,
                Platform = UserProfile.Instance.PlatForm,
                PushNotificationId = UserProfile.Instance.userData.PushNotificationId,
                LastPlayedDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                LastOpenTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("HH':'mm':'ss"),
                DeviceInfo = "DeviceModel : " + SystemInfo.deviceModel + "; OperatingSystem : " + SystemInfo.operatingSystem + "; SystemMemory : " + SystemInfo.systemMemorySize,

                LanguageCode = Singleton<LocaleManager>.Instance.GetCurrentLocale().languageLocale,
                FirstplayedDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                FirstOpenTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("HH':'mm':'ss"),
                CoinsToAdd = 0,
                TicketsToAdd = 0,
                TotalPlayingDays = 1,
                ActivePlayingDays = 1,
                SessionCount = Singleton<SessionManager>.Instance.currentSessionInfo.currentSessionCount,
                UpdatedDateTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                IpAddress = Singleton<IpAddressManager>.Instance.IpAddress,
                CountryCode = Singleton<DataManagerScript>.Instance.CountryCode,
                InstalledVersion = UserProfile.Instance.AppVersion,

                RewardEndTime = string.Empty,
                SubscribeType = string.Empty,

                UserPlayedAgainestAIPlayer = UserProfile.Instance.userData.UserPlayedAgainestAIPlayer,

                _24PieceNormalMatchPlayedCount = UserProfile.Instance.userData._24PieceNormalMatchPlayedCount,
                _35PieceNormalMatchPlayedCount = UserProfile.Instance.userData._35PieceNormalMatchPlayedCount,
                _70PieceNormalMatchPlayedCount = UserProfile.Instance.userData._70PieceNormalMatchPlayedCount,
                _140PieceNormalMatchPlayedCount = UserProfile.Instance.userData._140PieceNormalMatchPlayedCount,
                _176PieceNormalMatchPlayedCount = UserProfile.Instance.userData._176PieceNormalMatchPlayedCount,
                _35PieceRotateMatchPlayedCount = UserProfile.Instance.userData._35PieceRotateMatchPlayedCount,
                _70PieceRotateMatchPlayedCount = UserProfile.Instance.userData._70PieceRotateMatchPlayedCount,
                _140PieceRotateMatchPlayedCount = UserProfile.Instance.userData._140PieceRotateMatchPlayedCount,
                _176PieceRotateMatchPlayedCount = UserProfile.Instance.userData._176PieceRotateMatchPlayedCount,
            };
          
            // Errors are logged. A success has no follow-up here.
            Context.SaveAsync<UserProfileData>(newUser, (result) =>
            {
                if (result.Exception != null)
                {
                    Debug.LogError("InsertUserData Exception: " + result.Exception.Message);
                }
            });
        }
    }

    /// <summary>
    /// Loads the stored profile, fetching the Cognito id first when none is passed. Online, only a
    /// game user type other than Local goes on to load; offline, the local user check decides.
    /// </summary>
    public void GetUserDetails(string userUniqueId = null)
    {
        if (Constants.AWSSync )
        {
            if (IsInternetAvailable())
            {
                // A Local user type skips the load entirely.
                if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
                {
                    // With an id in hand, the load goes straight to GetUserDetailsHelper.
                    if (!string.IsNullOrEmpty(userUniqueId))
                    {
                        GetUserDetailsHelper(userUniqueId);
                    }
                    else
                    {
                        // FetchUserCognitoId stores the id in UniqueId before calling back, so the
                        // recursive call arrives with a non-empty id and takes the branch above.
                        FetchUserCognitoId((obj) => {
                            if (obj == DataBaseManager.RequestStatus.Success)
                            {
                                GetUserDetails(UniqueId);
                            }
                        });
                    }
                }
            }
            else
            {
                // CheckForLocalUser runs as a coroutine on this MonoBehaviour, so it stops if this
                // object is disabled or destroyed before it finishes.
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((_gameUserType) => {
                    if (_gameUserType != IpAddressManager.GameUser.New)
                    {
                        GetUserDetails(UniqueId);
                    }
                }));
            }
        }
    }
  
    /// <summary>
    /// Sums the 18 win counters, which cover 9 piece counts in normal and rotate modes;
    /// match-played counts and the time or piece mode totals are left out. For example, 3 normal
    /// wins at 15 pieces plus 2 rotate wins at 840 pieces returns 5.
    /// </summary>
    public int GetOfflinePlayedMatchData()
    {
        return UserProfile.Instance.userData._15PieceNormalWin + UserProfile.Instance.userData._15PieceRotateWin +
                      UserProfile.Instance.userData._24PieceNormalWin + UserProfile.Instance.userData._24PieceRotateWin +
                      UserProfile.Instance.userData._35PieceNormalWin + UserProfile.Instance.userData._35PieceRotateWin +
                      UserProfile.Instance.userData._70PieceNormalWin + UserProfile.Instance.userData._70PieceRotateWin +
                      UserProfile.Instance.userData._140PieceNormalWin + UserProfile.Instance.userData._140PieceRotateWin +
                      UserProfile.Instance.userData._176PieceNormalWin + UserProfile.Instance.userData._176PieceRotateWin +
                      UserProfile.Instance.userData._280PieceNormalWin + UserProfile.Instance.userData._280PieceRotateWin +
                      UserProfile.Instance.userData._630PieceNormalWin + UserProfile.Instance.userData._630PieceRotateWin +
                      UserProfile.Instance.userData._840PieceNormalWin + UserProfile.Instance.userData._840PieceRotateWin
                      ;
    }

    /// <summary>
    /// Looks up profile rows by FacebookId through a secondary index instead of by the table's
    /// UniqueId key.
    /// </summary>
    public void GetPushNotificationIdFromFBID(string fb_ID)
    {
        QueryRequest request = new QueryRequest();
        request.TableName = UserTableName;
        // A Query on a global secondary index must name the index, and the key condition then
        // refers to that index's key, FacebookId.
        request.IndexName = "FacebookId-index";

        string keyConditionExpression;
        Dictionary<string, AttributeValue> eavDictionary = new Dictionary<string, AttributeValue>();
        keyConditionExpression = "FacebookId = :v_id";

        // The placeholder ":v_id" in the expression is bound here as a string attribute, so the id
        // is never pasted into the expression text.
        eavDictionary.Add(":v_id", new AttributeValue { S = fb_ID });
        request.KeyConditionExpression = keyConditionExpression;
        request.ExpressionAttributeValues = eavDictionary;
        // False asks DynamoDB for results in descending order of the index's sort key, if it has
        // one.
        request.ScanIndexForward = false;

        // Only the first page of results is returned by one QueryAsync call.
        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                {
                    foreach (var attribute in item)
                    {
                        if (attribute.Key == "PushNotificationId")
                        {
                        }
                    }
                }
            }
        });
    }


    #endregion     

    #region Cloud set-up
    /// <summary>
    /// Set in Awake, so the last DataBaseManager to wake is the one other code reaches through
    /// Instance.
    /// </summary>
    public static DataBaseManager Instance;

    const string IdentityPoolId = "us-east-1:00000000-0000-0000-0000-000000000000";
    /// <summary>
    /// One region serves Cognito, DynamoDB and S3, so tables, bucket and identity pool all have to
    /// live in it.
    /// </summary>
    static readonly RegionEndpoint Region = RegionEndpoint.USEast1;
    /// <summary>
    /// These names are public fields, so a value set on the component in the Unity inspector
    /// replaces the initializer shown here.
    /// </summary>
    public string S3BucketName = "jigsaw-puzzle-content";
    public string UserTableName = "jigsaw_userprofile";
    public string UserPurchaseTableName = "jigsaw_userpurchase";

    /// <summary>
    /// Built once in Awake. Every call below assumes Awake has already run.
    /// </summary>
    CognitoAWSCredentials credentials;
    AmazonDynamoDBClient _client;
    /// <summary>
    /// The object-persistence context wraps _client and maps UserProfileData to table rows for
    /// LoadAsync and SaveAsync.
    /// </summary>
    UnityDynamoDBContext Context;
    AmazonS3Client S3Client;

    /// <summary>
    /// Any inspector value is replaced in Awake by the id saved in PlayerPrefs, or by an empty
    /// string on a first run.
    /// </summary>
    public string UniqueId;
    public int isLocalTestDevice = -1;
    public Action OnUpdateProfileResponse;
    public Action OnGetUserDataException;
    public string exceptionFromDateDiff;
    public string UpdateDateString;
    public bool isNativeShareBannerConstantFetched;
    public string levelTournamentExcludeVersion = string.Empty;
    public List<UserProfileData> lstProfileData = new List<UserProfileData>();
    public List<WeeklyTournamentWorldPlayerDetails> lstWeeklyTournamentSlotList = new List<WeeklyTournamentWorldPlayerDetails>();
    public List<WeeklyTournament> lstWeeklyTournamentEvents = new List<WeeklyTournament>();
    public List<OtherPlayerProfileData> OtherPlayerProfileDataList = new List<OtherPlayerProfileData>();
    public List<LevelTournamentDetails> lstLevelTournamentEvents = new List<LevelTournamentDetails>();
    // "Syncing" overlay shown while a purchase is with the store.
    public GameObject commonSync;

    public enum RequestStatus { Success, Exception }

    void Awake()
    {
        Instance = this;
        // Throws if commonSync has not been assigned on the component, and that would stop the
        // clients below from ever being built.
        commonSync.SetActive(false);
        // Restores the id saved by FetchUserCognitoId, so a returning install can load its profile
        // without asking Cognito first.
        UniqueId = PlayerPrefs.GetString("UserUniqueId", string.Empty);
        // The credentials must exist before either client, because both clients are built from
        // them.
        credentials = new CognitoAWSCredentials(IdentityPoolId, Region);
        // The endpoint comes from the AWS_ENDPOINT_URL setting when it is set.
        _client = new AmazonDynamoDBClient(credentials, Region);
        // Context reuses the same DynamoDB client, so both share the credentials and region.
        Context = new UnityDynamoDBContext(_client);
        // ForcePathStyle puts the bucket name in the request path instead of the host name.
        S3Client = new AmazonS3Client(credentials, new AmazonS3Config { RegionEndpoint = Region, ForcePathStyle = true });
    }

    // A new install gets its id and inserts its record, a known one loads and merges it; then the cloud constants are read.
    void Start()
    {
        // Unity runs Start after Awake, so the clients and the restored UniqueId exist by the time
        // these requests go out.
        GetUserDetails(UniqueId);
        GetAllConstantsValues();
    }

    /// <summary>
    /// Any reachability other than NotReachable, whether carrier or local network, counts as
    /// online. It does not test a round trip to AWS.
    /// </summary>
    public bool IsInternetAvailable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Stores the Cognito identity id in both UniqueId and PlayerPrefs, then calls back
    /// synchronously with Success. If GetIdentityId throws, the callback is not called.
    /// </summary>
    public void FetchUserCognitoId(Action<RequestStatus> callback)
    {
        // GetIdentityId is a blocking call on the credentials object.
        UniqueId = credentials.GetIdentityId();
        PlayerPrefs.SetString("UserUniqueId", UniqueId);
        callback(RequestStatus.Success);
    }

    // The next fetch gets a new identity.
    public void RemoveCognitoId()
    {
        // Only the credentials' cache is cleared. UniqueId and the "UserUniqueId" PlayerPrefs key
        // keep the old value until FetchUserCognitoId runs again.
        credentials.ClearIdentityCache();
    }

    // "us-east-1:3f2a9c1e-..." gives "3f2a9c1e".
    public string GetShortUniqueId()
    {
        // With no ':' IndexOf gives -1, so the whole id is used, and with no '-' the whole
        // remainder comes back. An empty id returns an empty string, and a null one throws.
        return UniqueId.Substring(UniqueId.IndexOf(':') + 1).Split('-')[0];
    }

    /// <summary>
    /// Shows or hides the overlay and always schedules HideCommonSync, even when active is false.
    /// Calling this twice leaves two pending hides, and DisableCommonSync cancels both.
    /// </summary>
    public void EnableCommonSync(bool active, float seconds)
    {
        commonSync.SetActive(active);
        // Invoke finds the method by its string name, so renaming HideCommonSync would silently
        // stop the timed hide.
        Invoke("HideCommonSync", seconds);
    }

    /// <summary>
    /// Cancels every pending timed hide before setting the state, so passing true keeps the overlay
    /// up with no timer.
    /// </summary>
    public void DisableCommonSync(bool active)
    {
        CancelInvoke("HideCommonSync");
        commonSync.SetActive(active);
    }

    /// <summary>
    /// The target of the timed Invoke, which hides the overlay after the given seconds.
    /// </summary>
    void HideCommonSync()
    {
        DisableCommonSync(false);
    }

    // The synced account's downloaded images are read again under its id.
    public void UserDownloadImageListFromDatabase(string uniqueId, bool isFromLoggedInStatus, bool isFromSync)
    {
        // The id is written before the read is triggered, so anything
        // ReadDownloadImageDataAfterSync reads from PlayerPrefs sees the synced account.
        PlayerPrefs.SetString("UploadImageUniqueId", uniqueId);
        DiscoveryScreenManager.Instance.ReadDownloadImageDataAfterSync(isSync: isFromSync);
    }

    // The synced account's level-tournament retries come back from its profile.
    public void GetEventDataOnSync(string uniqueId)
    {
        // Queries by the table's hash key and projects only the retries attribute, so each
        // returned item carries just that attribute.
        QueryRequest request = new QueryRequest
        {
            TableName = UserTableName,
            KeyConditionExpression = "UniqueId = :v_id",
            ExpressionAttributeValues = new Dictionary<string, AttributeValue> { { ":v_id", new AttributeValue { S = uniqueId } } },
            ProjectionExpression = "Level_7_Tournament_Retries"
        };
        _client.QueryAsync(request, (result) =>
        {
            // If any check fails (an error, no row, or no attribute), the local
            // "TournamentRetries" value is kept.
            if (result.Exception == null && result.Response.Items.Count > 0 && result.Response.Items[0].ContainsKey("Level_7_Tournament_Retries"))
            {
                // Number attributes arrive as strings in N. For example, "3" stores 3, while a
                // non-integer value makes int.Parse throw inside the callback.
                PlayerPrefs.SetInt("TournamentRetries", int.Parse(result.Response.Items[0]["Level_7_Tournament_Retries"].N));
            }
        });
    }

    // Images past the ten shipped ones come from the bucket, one after another, for the current slot.
    public void DownLoadMultiplayerPuzzleImage()
    {
        // The next image number is one past what is already held. For example, 10 images held
        // gives 11.
        int image = Singleton<DataManagerScript>.Instance.multiPlayerImages.Count + 1;
        // With 10 held and a target of 12, images 11 and 12 are downloaded through recursion. Then
        // 13 exceeds 12 and the completion flag is set.
        if (image > Singleton<DataManagerScript>.Instance.numberOfImagesNeedToDownload)
        {
            PlayerPrefs.SetInt("IsImageDownloaded", 1);
            return;
        }
        // Example key: slot 0 and image 11 give "MultiplayerImages/0/MultiPlayer_11.jpg". A failed
        // download never calls back, so the chain stops without setting the flag and a later call
        // resumes from the current count.
        DownloadSprite("MultiplayerImages/" + PlayerPrefs.GetInt("MultiplayerImageSlot", 0) + "/MultiPlayer_" + image + ".jpg", (sprite, bytes) =>
        {
            sprite.name = "MultiPlayer_" + image;
            Singleton<DataManagerScript>.Instance.multiPlayerImages.Add(sprite);
            PlayerPrefs.SetInt("CurrentlyDownloadedMultiplayerImage", image);
            // Recursion starts the next download only after this one is added, so images arrive
            // and are numbered in order.
            DownLoadMultiplayerPuzzleImage();
        });
    }

    // The bucket's object at key as a sprite, with its bytes.
    void DownloadSprite(string key, Action<Sprite, byte[]> onLoaded)
    {
        // On an exception, onLoaded is never called, so callers get no failure signal.
        S3Client.GetObjectAsync(S3BucketName, key, (result) =>
        {
            if (result.Exception == null)
            {
                // The response stream is read fully into memory before the sprite is built.
                System.IO.MemoryStream bytes = new System.IO.MemoryStream();
                result.Response.ResponseStream.CopyTo(bytes);
                // ToArray runs twice and returns two separate arrays, so a callback that changes
                // its bytes, such as the in-place reverse in DownloadDiscoveryFile, cannot affect
                // the data the sprite was made from.
                onLoaded(DiscoveryScreenManager.CreateSprite(bytes.ToArray()), bytes.ToArray());
            }
        });
    }
    #endregion

    #region Discovery
    public string DiscoveryCategoryTableName = "jigsaw_discovery_category";
    public string DiscoveryImageTableName = "jigsaw_discovery_images";

    // Every category; the open All-puzzles grid gets a tile for each.
    public void GetDiscoveryAllCategoryOnAllCategoryTab()
    {
        // A single Scan call, so only the first page of the category table is read.
        _client.ScanAsync(new ScanRequest { TableName = DiscoveryCategoryTableName }, (result) =>
        {
            if (result.Exception == null)
            {
                // Both lists are cleared only after a successful scan, so an error leaves the
                // previous categories in place.
                DiscoveryScreenManager.Instance.discoveryAllCategoryList.Clear();
                DiscoveryScreenManager.Instance.DiscoveryCountryCategoryList.Clear();
                foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                {
                    DiscoveryCategory category = ToDiscoveryCategory(item);
                    DiscoveryScreenManager.Instance.discoveryAllCategoryList.Add(category);
                    // The match is exact and case-sensitive, and "Special" categories go into both
                    // lists.
                    if (category.CategoryType == "Special")
                    {
                        DiscoveryScreenManager.Instance.DiscoveryCountryCategoryList.Add(category);
                    }
                }
                // The lists are refreshed even when no grid exists. The grid is only redrawn if it
                // is alive.
                if (ALLPuzzleContent.Instance != null)
                {
                    ALLPuzzleContent.Instance.SetAllPuzzleData();
                }
            }
        });
    }

    /// <summary>
    /// Maps a row to DiscoveryCategory, and serves for both category rows and image rows. A missing
    /// key gives an empty string. A present but non-string attribute gives whatever S holds, which
    /// is null for a number.
    /// </summary>
    static DiscoveryCategory ToDiscoveryCategory(Dictionary<string, AttributeValue> item)
    {
        Func<string, string> text = (key) => item.ContainsKey(key) ? item[key].S : string.Empty;
        return new DiscoveryCategory { CategoryId = text("CategoryId"), CategoryName = text("CategoryName"), PhotoId = text("PhotoId"), CategoryType = text("CategoryType"), CategoryUpdateDate = text("CategoryUpdateDate") };
    }

    // The tapped category's images, all at once, into DiscoveryScreenManager.discoveryALLDataImageList and onto the screen
    // named screenName when it is on top.
    public void GetCategoryAllData(string categoryId, string categoryName, string categoryType, bool isNextPage, string lastPhotoId, string screenName, int pageNumber, int pageSize)
    {
        // Queries every image row whose hash key is the category id. The paging arguments are not
        // sent, so one call returns up to one result page.
        QueryRequest request = new QueryRequest
        {
            TableName = DiscoveryImageTableName,
            KeyConditionExpression = "CategoryId = :v_id",
            ExpressionAttributeValues = new Dictionary<string, AttributeValue> { { ":v_id", new AttributeValue { S = categoryId } } }
        };
        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                // Like the category scan, the list is replaced only on success.
                DiscoveryScreenManager.Instance.discoveryALLDataImageList.Clear();
                foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                {
                    DiscoveryCategory image = ToDiscoveryCategory(item);
                    // Name and type come from the caller, replacing whatever the image row held
                    // under those keys.
                    image.CategoryName = categoryName;
                    image.CategoryType = categoryType;
                    DiscoveryScreenManager.Instance.discoveryALLDataImageList.Add(image);
                }
                // The images reach the screen only if the top of the StackManager stack is the
                // screen named screenName. That object must carry a NewArrivalScreen component.
                GameObject screen = LannoLin.Controllers.StackManager.Instance.PeekScreen();
                if (screen != null && screen.name == screenName)
                {
                    screen.GetComponent<NewArrivalScreen>().SetCategoryImages(DiscoveryScreenManager.Instance.discoveryALLDataImageList);
                }
            }
        });
    }

    // A category thumbnail (or image) from the bucket, kept on the device and shown on its grid tile.
    public void DownLoadBucketData(string categoryName, string photoId, string imageName, string categoryId, bool thumbnail)
    {
        // For example, categoryId "C1", photoId "P9" and thumbnail true give
        // "C1/Thumbnail/P9.jpg". DownloadDiscoveryFile then prefixes "Discovery/" for both the
        // bucket key and the local path.
        DownloadDiscoveryFile(categoryId + (thumbnail ? "/Thumbnail/" : "/") + photoId + ".jpg", (sprite) =>
        {
            sprite.name = imageName;
            if (ALLPuzzleContent.Instance != null)
            {
                ALLPuzzleContent.Instance.GetImageFromBucket(categoryName, categoryId, sprite);
            }
        });
    }

    // Bucket "Discovery/<path>" to persistentDataPath/Discovery/<path>, stored byte-reversed (as the readers undo it).
    public void DownloadDiscoveryFile(string path, Action<Sprite> onLoaded)
    {
        // Nothing is written and onLoaded is not called when the download fails, so an older
        // cached file stays as it was.
        DownloadSprite("Discovery/" + path, (sprite, bytes) =>
        {
            string file = Application.persistentDataPath + "/Discovery/" + path;
            // Creates any missing nested folders, such as Discovery/C1/Thumbnail, and does nothing
            // when they already exist.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            // The reverse works in place on the callback's own copy, after the sprite was already
            // built from the other array. The sprite therefore uses the original byte order.
            Array.Reverse(bytes);
            System.IO.File.WriteAllBytes(file, bytes);
            onLoaded(sprite);
        });
    }

    public void DownloadLocalizationFile()
    {
        // The file is fetched from the bucket root, without the Discovery prefix.
        S3Client.GetObjectAsync(S3BucketName, "CategoryLocalization.xml", (result) =>
        {
            if (result.Exception == null)
            {
                // File.Create overwrites an existing copy. The using block closes the file before
                // it is parsed below, so the parser reads the complete file.
                using (System.IO.FileStream file = System.IO.File.Create(Application.persistentDataPath + "/CategoryLocalization.xml"))
                {
                    result.Response.ResponseStream.CopyTo(file);
                }
                // Runs only after a successful download. On failure, the previously saved file is
                // left in place and Init is not called.
                DiscoveryLocalization.Init(XMLParser.ParseXML("CategoryLocalization.xml", XMLParser.FileLocation.PersistantResource, true));
            }
        });
    }
    #endregion
};
