/*
 * Holds the player profile in memory and keeps it on disk; Awake sets Instance and loads the user,
 * avatar, background and achievement data. Each currency change edits userData, saves it through
 * UpdateUserDataInXml and, when asked, raises OnCoinUpdated or OnTicketUpdated.
 * UpdateUserDataInXml then passes the change to DataBaseManager for the cloud when one exists. The
 * static members reach the data through Instance, so they need Awake to have run first.
 * Achievement progress lives in its own XDocument, saved straight to disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The local player profile. Each data file lives in persistentDataPath; until it is first saved,
/// the default shipped in Resources/DataFiles is read.
/// </summary>
public class UserProfile : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static currency members all read through it, so calling them before then
    /// fails with a null reference.
    /// </summary>
    public static UserProfile Instance;
    public static float DefaultThresoldTime = 10f;
    /// <summary>
    /// The arguments are the new balance and a float, which every raise in this class passes as 0.
    /// </summary>
    public static event Action<int, float> OnCoinUpdated;
    public static event Action<int, float> OnTicketUpdated;
    public static event Action OnAvtarChanged;

    /// <summary>
    /// Loaded from UserData.xml or the shipped default; every save writes the whole object back.
    /// </summary>
    public UserProfileData userData;
    public string AppVersion;
    public string PlatForm;
    public List<GamePlayBackgroundDetails> BGDetails;
    public List<AvatarDetails> _avatarDetails;
    public Sprite playerDisplayImage;
    public Camera mainCamera;
    public string PuzzleImageName = "MultiPlayer_1";
    public int PieceFilp;
    public bool playWithFriends;
    public bool friendsIsMaster;
    public string opponentPushToken;
    public string friendsFBID;
    public PlayingFriendsData playingFriendsData;
    public bool purchaseFailed;
    public bool doShowUpdateScreen;
    XDocument achievementData;

    /// <summary>
    /// Ten leagues, one for each ten ranks, in order; GetUserCategoryFromLevel indexes into this
    /// array.
    /// </summary>
    static readonly string[] leagues = { "Brass", "Bronze", "Silver", "Gold", "Platinum", "Amethyst", "Sapphire", "Emerald", "Ruby", "Diamond" };

    public static int CoinBalance
    {
        get { return Instance.userData.CoinBalance; }
    }

    public static int TicketBalance
    {
        get { return Instance.userData.TicketBalance; }
    }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        AppVersion = Application.version;
        PlatForm = Application.platform.ToString();
        // Data is loaded in Awake, so it is ready when other objects in the scene run Start.
        ParseDataFiles();
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled or destroyed profile gets no
        // callback.
        InAppDataManager.OnCountyCodeReceived += OnCountyCodeReceived;
    }

    void OnDisable()
    {
        InAppDataManager.OnCountyCodeReceived -= OnCountyCodeReceived;
    }

    // The store tells the country after a new player's record is inserted: it goes into the profile, here and in the cloud.
    void OnCountyCodeReceived(string countryCode)
    {
        userData.CountryCode = countryCode;
        // All is the only level that pushes the full profile to the cloud, and it does so even
        // when Constants.AWSSync is off.
        UpdateUserDataInXml(AWSUpdateProfile.All);
    }

    #region Currency
    public static void UpdateCoinBalance()
    {
        if (OnCoinUpdated != null)
        {
            OnCoinUpdated(CoinBalance, 0f);
        }
    }

    public static void UpdateTicketBalance()
    {
        if (OnTicketUpdated != null)
        {
            OnTicketUpdated(TicketBalance, 0f);
        }
    }

    /// <summary>
    /// Overwrites the balance in memory only: nothing is saved and no event is raised.
    /// </summary>
    public static void ResetCoins(int coins)
    {
        Instance.userData.CoinBalance = coins;
    }

    public static void ResetTickets(int tickets)
    {
        Instance.userData.TicketBalance = tickets;
    }

    /// <summary>
    /// A reason of exactly "Purchased" counts toward PurchasedCoins, and any other reason counts
    /// toward FreeCoins. The balance changes and the file is saved either way; the event fires only
    /// when updateBalance is true. For example, AddCoins(50, false, "Tournament") adds 50 to
    /// CoinBalance and to FreeCoins, saves, and raises nothing.
    /// </summary>
    public static void AddCoins(int amount, bool updateBalance, string reason)
    {
        Instance.userData.CoinBalance += amount;
        if (reason == "Purchased")
        {
            Instance.userData.PurchasedCoins += amount;
        }
        else
        {
            Instance.userData.FreeCoins += amount;
        }
        Instance.UpdateUserDataInXml();
        if (updateBalance)
        {
            UpdateCoinBalance();
        }
    }

    /// <summary>
    /// Follows the same rules as AddCoins, applied to the ticket fields.
    /// </summary>
    public static void AddTickets(int amount, bool updateBalance, string reason)
    {
        Instance.userData.TicketBalance += amount;
        if (reason == "Purchased")
        {
            Instance.userData.PurchasedTickets += amount;
        }
        else
        {
            Instance.userData.FreeTickets += amount;
        }
        Instance.UpdateUserDataInXml();
        if (updateBalance)
        {
            UpdateTicketBalance();
        }
    }

    /// <summary>
    /// There is no floor, so the caller must check the balance first: 30 minus 50 stores -20. The
    /// save uses the default None level, so no spent-coin cloud update starts here; the event
    /// always fires.
    /// </summary>
    public static void DeductCoins(int amount)
    {
        Instance.userData.CoinBalance -= amount;
        Instance.userData.SpentCoins += amount;
        Instance.UpdateUserDataInXml();
        UpdateCoinBalance();
    }

    public static void DeductTickets(int amount)
    {
        Instance.userData.TicketBalance -= amount;
        Instance.userData.SpentTickets += amount;
        Instance.UpdateUserDataInXml();
        UpdateTicketBalance();
    }

    public static int GetTotalInApps()
    {
        return Instance.userData.TotalInApps;
    }

    /// <summary>
    /// Sets the count in memory only; the caller saves it.
    /// </summary>
    public static void ResetTotalInApps(int count)
    {
        Instance.userData.TotalInApps = count;
    }

    public static int GetTotalAdsSeen()
    {
        return Instance.userData.TotalAdSeen;
    }

    public static void ResetTotalAdsSeen(int count)
    {
        Instance.userData.TotalAdSeen = count;
    }

    /// <summary>
    /// Counts the purchase first, then grants each reward. Coins and tickets go through AddCoins or
    /// AddTickets as "Purchased", each of which saves and raises its event; when sync is on, the
    /// purchased totals are also pushed. Other reward types are skipped.
    /// </summary>
    public void UpdateInappInAWS(SkuData skuData, bool calledFromAwake)
    {
        // Sync needs both a DataBaseManager and Constants.AWSSync; the check is made once, before
        // the loop.
        bool doSync = DataBaseManager.Instance != null && Constants.AWSSync;
        ResetTotalInApps(GetTotalInApps() + 1);
        UpdateUserDataInXml();
        foreach (PurchaseRewards reward in skuData.purchaserewardsdata)
        {
            if (reward.rewardtype == "coins")
            {
                AddCoins(reward.rewardvalue, true, "Purchased");
                if (doSync)
                {
                    DataBaseManager.Instance.UpdatePurchasedCoinsData();
                }
            }
            else if (reward.rewardtype == "tickets")
            {
                AddTickets(reward.rewardvalue, true, "Purchased");
                if (doSync)
                {
                    DataBaseManager.Instance.UpdatePurchasedTicketsData();
                }
            }
        }
        // Raised after every reward is saved, so listeners see the new balances.
        InAppDataManager.instance.CallPurchaseCompleteEvent(skuData.sku);
    }
    #endregion

    #region Data files
    public void ParseDataFiles()
    {
        userData = Load<UserProfileData>("UserData");
        GetAvtarDataFromXml();
        GetBackgroundDataFromXml();
        GetAchievementDataFromXml();
    }

    public void GetAvtarDataFromXml()
    {
        _avatarDetails = Load<List<AvatarDetails>>("AvatarData");
    }

    public void GetBackgroundDataFromXml()
    {
        BGDetails = Load<List<GamePlayBackgroundDetails>>("BackgroundData");
    }

    public void GetAchievementDataFromXml()
    {
        string path = DataPath("AchievementData");
        // Kept as a raw XDocument, so the progress attributes can be edited and saved in place.
        achievementData = File.Exists(path) ? XDocument.Load(path) : XDocument.Parse(Resources.Load<TextAsset>("DataFiles/AchievementData").text);
    }

    // Saves locally, then hands the change on to the matching cloud update.
    public void UpdateUserDataInXml(AWSUpdateProfile updateProfile = AWSUpdateProfile.None)
    {
        // The local save comes first at every level, so the file stays current even without a
        // DataBaseManager.
        Save("UserData", userData);
        if (DataBaseManager.Instance == null)
        {
            return;
        }
        // All pushes the whole profile without checking AWSSync. The two spent levels need
        // AWSSync, and None stops after the local save.
        if (updateProfile == AWSUpdateProfile.All)
        {
            DataBaseManager.Instance.UpdateUserProfileData(userData);
        }
        else if (updateProfile == AWSUpdateProfile.SpentCoins && Constants.AWSSync)
        {
            DataBaseManager.Instance.UpdateSpentCoinsData();
        }
        else if (updateProfile == AWSUpdateProfile.SpentTickets && Constants.AWSSync)
        {
            DataBaseManager.Instance.UpdateSpentTicketsData();
        }
    }

    public void UpdateAvatarsData(AWSUpdateProfile updateProfile)
    {
        Save("AvatarData", _avatarDetails);
        // Listeners are told before the user data is saved; by then the avatar file is already
        // written.
        if (OnAvtarChanged != null)
        {
            OnAvtarChanged();
        }
        UpdateUserDataInXml(updateProfile);
    }

    public void UpdateBackgroundsData(AWSUpdateProfile updateProfile)
    {
        Save("BackgroundData", BGDetails);
        UpdateUserDataInXml(updateProfile);
    }

    /// <summary>
    /// ids is an underscore-separated list such as "3_7": achievements 3 and 7 get their progress
    /// set to their target, and the rest keep theirs. Ids match as whole strings, so "3" does not
    /// match "13".
    /// </summary>
    public void AchievementSaveInXml(string ids)
    {
        string[] completed = ids.Split('_');
        foreach (XElement achievement in achievementData.Root.Elements("achievement"))
        {
            if (completed.Contains(achievement.Attribute("id").Value))
            {
                achievement.SetAttributeValue("progress", achievement.Attribute("target").Value);
            }
        }
        achievementData.Save(DataPath("AchievementData"));
    }

    public void UpdateAchievementsProgress(int id)
    {
        XElement achievement = achievementData.Root.Elements("achievement").FirstOrDefault(a => a.Attribute("id").Value == id.ToString());
        // Missing ids and finished achievements are ignored, so progress never passes its target.
        if (achievement == null || (int)achievement.Attribute("progress") >= (int)achievement.Attribute("target"))
        {
            return;
        }
        int progress = (int)achievement.Attribute("progress") + 1;
        achievement.SetAttributeValue("progress", progress);
        achievementData.Save(DataPath("AchievementData"));
        // Only the step that reaches the target records completion. For example, with target 5 and
        // progress 4, progress becomes 5 and id 7 is appended, turning "2" into "2_7", or giving
        // just "7" when the list was empty.
        if (progress == (int)achievement.Attribute("target"))
        {
            userData.CompletedAchievementIds = string.IsNullOrEmpty(userData.CompletedAchievementIds) ? id.ToString() : userData.CompletedAchievementIds + "_" + id;
            UpdateUserDataInXml();
            if (DataBaseManager.Instance != null && Constants.AWSSync)
            {
                DataBaseManager.Instance.UpdateCompletedAchievementData();
            }
        }
    }

    /// <summary>
    /// Removes only the saved file; the data in memory stays until the next load, which then falls
    /// back to the shipped default.
    /// </summary>
    public void DeleteUserData()
    {
        File.Delete(DataPath("UserData"));
    }

    /// <summary>
    /// Deletes only the saved avatar file.
    /// </summary>
    public void DeleteShopData()
    {
        File.Delete(DataPath("AvatarData"));
    }

    public void DeleteAchievementData()
    {
        File.Delete(DataPath("AchievementData"));
    }

    string DataPath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, fileName + ".xml");
    }

    /// <summary>
    /// A saved file wins over the Resources/DataFiles default; either one must hold XML that
    /// deserializes to T.
    /// </summary>
    T Load<T>(string fileName)
    {
        string path = DataPath(fileName);
        string xml = File.Exists(path) ? File.ReadAllText(path) : Resources.Load<TextAsset>("DataFiles/" + fileName).text;
        return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
    }

    /// <summary>
    /// Overwrites the whole file; the using block closes the writer even if serialization throws.
    /// </summary>
    void Save<T>(string fileName, T data)
    {
        using (StreamWriter writer = new StreamWriter(DataPath(fileName)))
        {
            new XmlSerializer(typeof(T)).Serialize(writer, data);
        }
    }
    #endregion

    /// <summary>
    /// Reports only whether a network route exists, not whether a server answers.
    /// </summary>
    public bool isInternetAvailable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void SetGamePuzzleImage()
    {
        // Integer Random.Range excludes its upper bound, so the +1 gives 1 to N: with N = 5, the
        // name is MultiPlayer_1 through MultiPlayer_5.
        PuzzleImageName = "MultiPlayer_" + UnityEngine.Random.Range(1, Singleton<DataManagerScript>.Instance.numberOfImagesNeedToDownload + 1);
        // Picks one of four values, 0 to 3.
        PieceFilp = UnityEngine.Random.Range(0, 4);
    }

    public void GetGamePuzzleImage(string name)
    {
        PuzzleImageName = name;
    }

    public string GetUserCategoryFromLevel(int rank)
    {
        // Ranks 1–10 give Brass, 11–20 Bronze, and 91–100 Diamond. Rank 0 truncates to index 0,
        // giving Brass, and ranks above 100 clamp to Diamond.
        return leagues[Mathf.Clamp((rank - 1) / 10, 0, leagues.Length - 1)];
    }

    public DateTime GetCurrentTime()
    {
        return Singleton<IpAddressManager>.Instance.GetCurrentServerTime();
    }

    // The end time kept under the unbiased key wins over the one passed in.
    public DateTime GetEventCompletionTime(string time, string key)
    {
        // The stored string and the fallback must both parse as a date, or DateTime.Parse throws.
        return DateTime.Parse(PlayerPrefs.GetString(key, time));
    }
}
