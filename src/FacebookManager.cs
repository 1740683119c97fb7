/*
 * Wraps the Facebook SDK: Awake initializes it unless that was already done, and the other methods
 * read its login state or log purchases through it. For a logged-in user,
 * GetOtherDataAfterVarification asks DataBaseManager for the details of each friend in
 * lstPlayingFriendsData.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookManager : Singleton<FacebookManager>
{
    public string meId;
    public string meName;
    public Sprite mePhoto;
    public string defaultId = string.Empty;
    public bool isUserChanged;
    public bool EnableFacebookEventLog;
    public bool EnableFacebookPurchaseEventLog;
    public List<PlayingFriendsData> lstPlayingFriendsData = new List<PlayingFriendsData>();
    List<AppRequestsData> lstAppRequestsData = new List<AppRequestsData>();

    void Awake()
    {
        if (!FB.IsInitialized)
        {
            FB.Init();
        }
    }

    public bool IsUserLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    public void GetOtherDataAfterVarification()
    {
        if (IsUserLoggedIn())
        {
            // Nothing is requested when the user is logged out or the list is empty.
            foreach (PlayingFriendsData friend in lstPlayingFriendsData)
            {
                DataBaseManager.Instance.GetFriendDetails(friend.Id);
            }
        }
    }

    public void DeleteAppRequestData()
    {
        lstAppRequestsData.Clear();
    }

    public void TrackInAppPurchaseEvent(float price, string currency, string sku, string skuType, string description)
    {
        // The three strings go to FB.LogPurchase as its parameter dictionary, keyed sku, sku_type
        // and description.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("sku", sku);
        parameters.Add("sku_type", skuType);
        parameters.Add("description", description);
        FB.LogPurchase(price, currency, parameters);
    }
}
