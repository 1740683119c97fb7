/*
 * Loads the player's profile item from DynamoDB by id and reconciles it with the in-memory profile
 * in UserProfile.Instance. When an item exists, rank decides which side wins and experience points
 * break a tie; a changed id is adopted and saved to PlayerPrefs before the merge. The winning
 * unlock lists are applied to the avatar and background shop flags. Pending coin and ticket grants
 * are added after the local save, and SetRequirePhoto picks the display picture from the merged
 * avatar id. A missing item leads to InsertUserData, a failed load raises OnGetUserDataException
 * and a popup, and CheckforTournament runs after each successful load.
 */
using System;
using UnityEngine;
using Amazon.DynamoDBv2.DataModel;
using Amazon.CognitoIdentity.Model;
using Amazon.Runtime;
using Amazon.DynamoDBv2.Model;
using Amazon.DynamoDBv2;
using System.Linq;

public partial class DataBaseManager : MonoBehaviour
{
    /// <summary>
    /// Starts an asynchronous load of the UserProfileData item keyed by uniqueid, and all the work
    /// happens in the callback. The method therefore returns before any profile data has changed.
    /// Callers that need the merged result should wait for OnUpdateProfileResponse, which is raised
    /// only when an item exists, or for OnGetUserDataException on failure.
    /// </summary>
    public void GetUserDetailsHelper(string uniqueid)
    {

        // The lambda runs only after the load completes. A non-null Exception goes to the failure
        // branch at the end, and in that case the tournament check is skipped.
        Context.LoadAsync<UserProfileData>(uniqueid, (AmazonDynamoDBResult<UserProfileData> result) => {
            if (result.Exception == null)
            {
                // A null Result with no exception means no item exists for this key, which is
                // handled as a new user further down.
                UserProfileData UserProfileData = result.Result;
                if (UserProfileData != null)
                {

                    // Set as soon as a server item is found and before any merging, so the flag is
                    // stored even when the local data wins.
                    PlayerPrefs.SetInt("IsDataInserted", 1);

                    // Set only when the server item carries pending coins or tickets; it decides
                    // whether UpdateServerCoinsTicketsData runs at the end.
                    bool IsAnyChangeRequest = false;

                    // When the ids match, the higher rank wins. On equal rank, the side with more
                    // experience points wins, and a tie goes to the server. For example, local
                    // rank 5 against server rank 7 copies the server data, and 7 against 5 keeps
                    // local. With equal ranks, local XP 120 against server XP 150 copies the
                    // server data, while 200 against 150 keeps local.
                    if (UniqueId == uniqueid)
                    {
                        // Server-wins path for a strictly higher server rank. Every stat is
                        // overwritten rather than combined, so local progress not yet on the
                        // server is replaced by the server values.
                        if (UserProfile.Instance.userData.UserRank < UserProfileData.UserRank)      //change local data as per db
                        {
                            UserProfile.Instance.userData.UserRank = UserProfileData.UserRank;
                            // A non-empty Facebook display name takes priority over the stored
                            // name; otherwise the server name is used.
                            UserProfile.Instance.userData.UserName = string.IsNullOrEmpty(FacebookManager.Instance.meName) ? UserProfileData.UserName : FacebookManager.Instance.meName;

                            // A null server nickname keeps the local one, but an empty string is
                            // still copied over it.
                            if (UserProfileData.UserNickName != null)
                                UserProfile.Instance.userData.UserNickName = UserProfileData.UserNickName;

                            // Keeps the current UniqueId, which equals uniqueid in this branch.
                            UserProfile.Instance.userData.UniqueId = UniqueId;
                            UserProfile.Instance.userData.FacebookId = UserProfileData.FacebookId;
                            // The balance is assigned first, and then ResetTickets and
                            // UpdateTicketBalance are called with it. Coins just below use the
                            // same assign, reset, update order, so keep the three steps together
                            // if the source of the value changes.
                            UserProfile.Instance.userData.TicketBalance = UserProfileData.TicketBalance;
                            UserProfile.ResetTickets(UserProfile.Instance.userData.TicketBalance);
                            UserProfile.UpdateTicketBalance();
                            UserProfile.Instance.userData.CoinBalance = UserProfileData.CoinBalance;
                            UserProfile.ResetCoins(UserProfile.Instance.userData.CoinBalance);
                            UserProfile.UpdateCoinBalance();
                            UserProfile.Instance.userData.WinningCoins = UserProfileData.WinningCoins;
                            UserProfile.Instance.userData.SpentCoins = UserProfileData.SpentCoins;
                            UserProfile.Instance.userData.FreeCoins = UserProfileData.FreeCoins;
                            UserProfile.Instance.userData.PurchasedCoins = UserProfileData.PurchasedCoins;
                            UserProfile.Instance.userData.SpentTickets = UserProfileData.SpentTickets;
                            UserProfile.Instance.userData.FreeTickets = UserProfileData.FreeTickets;
                            UserProfile.Instance.userData.PurchasedTickets = UserProfileData.PurchasedTickets;
                            // The per-mode win counters are copied field by field. A new counter
                            // added to UserProfileData has to be added to each of the three
                            // server-wins copies in this method.
                            UserProfile.Instance.userData._15PieceNormalWin = UserProfileData._15PieceNormalWin;
                            UserProfile.Instance.userData._15PieceRotateWin = UserProfileData._15PieceRotateWin;
                            UserProfile.Instance.userData._24PieceNormalWin = UserProfileData._24PieceNormalWin;
                            UserProfile.Instance.userData._24PieceRotateWin = UserProfileData._24PieceRotateWin;
                            UserProfile.Instance.userData._35PieceNormalWin = UserProfileData._35PieceNormalWin;
                            UserProfile.Instance.userData._35PieceRotateWin = UserProfileData._35PieceRotateWin;
                            UserProfile.Instance.userData._70PieceNormalWin = UserProfileData._70PieceNormalWin;
                            UserProfile.Instance.userData._70PieceRotateWin = UserProfileData._70PieceRotateWin;
                            UserProfile.Instance.userData._140PieceNormalWin = UserProfileData._140PieceNormalWin;
                            UserProfile.Instance.userData._140PieceRotateWin = UserProfileData._140PieceRotateWin;
                            UserProfile.Instance.userData._176PieceNormalWin = UserProfileData._176PieceNormalWin;
                            UserProfile.Instance.userData._176PieceRotateWin = UserProfileData._176PieceRotateWin;
                            UserProfile.Instance.userData._280PieceNormalWin = UserProfileData._280PieceNormalWin;
                            UserProfile.Instance.userData._280PieceRotateWin = UserProfileData._280PieceRotateWin;
                            UserProfile.Instance.userData._630PieceNormalWin = UserProfileData._630PieceNormalWin;
                            UserProfile.Instance.userData._630PieceRotateWin = UserProfileData._630PieceRotateWin;
                            UserProfile.Instance.userData._840PieceNormalWin = UserProfileData._840PieceNormalWin;
                            UserProfile.Instance.userData._840PieceRotateWin = UserProfileData._840PieceRotateWin;

                            UserProfile.Instance.userData.LongestCombo = UserProfileData.LongestCombo;
                            UserProfile.Instance.userData.LongestStreak = UserProfileData.LongestStreak;
                            UserProfile.Instance.userData.MatchPlayed = UserProfileData.MatchPlayed;
                            UserProfile.Instance.userData.PieceModeWins = UserProfileData.PieceModeWins;
                            UserProfile.Instance.userData.TimeModeWins = UserProfileData.TimeModeWins;
                            UserProfile.Instance.userData.WinStrike = UserProfileData.WinStrike;
                            UserProfile.Instance.userData.TotalPlayedTime = UserProfileData.TotalPlayedTime;
                            UserProfile.Instance.userData.TotalAdSeen = UserProfileData.TotalAdSeen;
                            UserProfile.Instance.userData.AvtarId = UserProfileData.AvtarId;
                            // TotalInApps reaches the local profile only through ResetTotalInApps;
                            // no userData field is assigned from it here. TotalAdSeen is both
                            // assigned above and passed to ResetTotalAdsSeen.
                            UserProfile.ResetTotalInApps(UserProfileData.TotalInApps);
                            UserProfile.ResetTotalAdsSeen(UserProfileData.TotalAdSeen);



                            #region Shop Data
                            // Experience and level fields are taken from the server
                            // unconditionally. The unlock lists below are replaced only when the
                            // server value is non-empty.
                            UserProfile.Instance.userData.currentLevelAchievedExPoints = UserProfileData.currentLevelAchievedExPoints;
                            UserProfile.Instance.userData.LastLevelRequiredXPPoints = UserProfileData.LastLevelRequiredXPPoints;
                            UserProfile.Instance.userData.XPMultiplier = UserProfileData.XPMultiplier;
                            UserProfile.Instance.userData.LastUnlockRoom = UserProfileData.LastUnlockRoom;
                            // The local avatar shop data is deleted and reloaded before the server
                            // unlock list is stored. A null or empty server list leaves both the
                            // local list and the shop data as they were.
                            if (UserProfileData.UnlockAvtarId != null && !string.IsNullOrEmpty(UserProfileData.UnlockAvtarId))
                            {
                                UserProfile.Instance.DeleteShopData();
                                UserProfile.Instance.GetAvtarDataFromXml();
                                UserProfile.Instance.userData.UnlockAvtarId = UserProfileData.UnlockAvtarId;

                            }
                            // Unlike avatars, backgrounds are reloaded with no delete step before
                            // the server list is stored.
                            if (UserProfileData.UnlockBackgroundId != null && !string.IsNullOrEmpty(UserProfileData.UnlockBackgroundId))
                            {
                                UserProfile.Instance.GetBackgroundDataFromXml();
                                UserProfile.Instance.userData.UnlockBackgroundId = UserProfileData.UnlockBackgroundId;
                            }
                            // For checking the avatar
                            if (!string.IsNullOrEmpty(UserProfile.Instance.userData.UnlockAvtarId))
                            {
                                // Whichever list now sits in UnlockAvtarId, from the server or
                                // kept from local data, is applied to the avatar items.
                                // ChangeAvater and the "-1" sentinel record whether any item
                                // matched the server AvtarId.
                                bool ChangeAvater = false;
                                string AvaterAlreadyInUse = "-1";
                                // A single pass does two things. An avatar is unlocked when its id
                                // is one of the underscore-separated parts of the list, so "2_5_7"
                                // unlocks "2", "5" and "7" but not "15". It is also marked in use
                                // when its id, parsed with -1 passed as the default, equals the
                                // server AvtarId.
                                foreach (var item in UserProfile.Instance._avatarDetails)
                                {
                                    if (UserProfile.Instance.userData.UnlockAvtarId.Split('_').Contains(item.avatarId))
                                    {
                                        item.isAvatarUnlocked = true;
                                    }

                                    // If several items parse to the server AvtarId, each one is
                                    // flagged here. The last one seen is kept in
                                    // AvaterAlreadyInUse, and the loop below clears the others.
                                    if (UserProfileData.AvtarId == item.avatarId.TryParseInt(-1))
                                    {
                                        item.isAvatarInUse = true;
                                        ChangeAvater = true;
                                        AvaterAlreadyInUse = item.avatarId;
                                    }
                                }

                                // Every other avatar is cleared only when some avatar matched,
                                // which leaves only the matched id in use. With no match, the
                                // existing in-use flags are kept. Unlock flags are only ever set
                                // to true here, never cleared.
                                if (ChangeAvater && AvaterAlreadyInUse != "-1")
                                {
                                    foreach (var item in UserProfile.Instance._avatarDetails)
                                    {
                                        if (item.avatarId != AvaterAlreadyInUse)
                                        {
                                            item.isAvatarInUse = false;
                                        }
                                    }
                                }
                                // Called after both loops so it sees the final unlocked and in-use
                                // flags.
                                UserProfile.Instance.UpdateAvatarsData(AWSUpdateProfile.None);
                            }
                            #endregion

                            #region BackGround
                            if (!string.IsNullOrEmpty(UserProfile.Instance.userData.UnlockBackgroundId))
                            {
                                // Only unlock flags are set in this path. The in-use background
                                // flags stay as they were, unlike the other server-wins paths,
                                // which restore the in-use background from PlayerPrefs.
                                foreach (var item in UserProfile.Instance.BGDetails)
                                {
                                    if (UserProfile.Instance.userData.UnlockBackgroundId.Split('_').Contains(item.backgroundId))
                                    {
                                        item.isBackgroundUnlocked = true;
                                    }
                                }

                                // Called once the loop has finished so every unlock flag is
                                // included.
                                UserProfile.Instance.UpdateBackgroundsData(AWSUpdateProfile.None);
                            }
                            #endregion

                            // TotalPlayingDays is always taken from the server here.
                            // LastPlayedDate is taken only when the server value is non-empty, and
                            // without the date comparison used in the equal-rank path.
                            UserProfile.Instance.userData.TotalPlayingDays = UserProfileData.TotalPlayingDays;
                            if (!string.IsNullOrEmpty(UserProfileData.LastPlayedDate))
                            {
                                UserProfile.Instance.userData.LastPlayedDate = UserProfileData.LastPlayedDate;
                            }
                        }
                        else if (UserProfile.Instance.userData.UserRank > UserProfileData.UserRank)
                        {
                            // Nothing else is copied in this branch. The server item still reaches
                            // the profile only through the shared steps after the merge, such as
                            // the match counters and pending grants.
                            UserProfile.Instance.UpdateUserDataInXml(AWSUpdateProfile.All);                 //update db as per local
                        }
                        else if (UserProfile.Instance.userData.currentLevelAchievedExPoints <= UserProfileData.currentLevelAchievedExPoints)
                        {
                            // Equal ranks where the server XP is at least the local XP, exact ties
                            // included, take the server copy. The block matches the one above
                            // except for the background in-use restore and the date check at its
                            // end.
                            UserProfile.Instance.userData.UserRank = UserProfileData.UserRank;
                            UserProfile.Instance.userData.UserName = string.IsNullOrEmpty(FacebookManager.Instance.meName) ? UserProfileData.UserName : FacebookManager.Instance.meName;

                            if (UserProfileData.UserNickName != null)
                                UserProfile.Instance.userData.UserNickName = UserProfileData.UserNickName;

                            UserProfile.Instance.userData.UniqueId = UniqueId;
                            UserProfile.Instance.userData.FacebookId = UserProfileData.FacebookId;
                            // Same assign, reset, update order as in the first server-wins copy.
                            UserProfile.Instance.userData.TicketBalance = UserProfileData.TicketBalance;
                            UserProfile.ResetTickets(UserProfile.Instance.userData.TicketBalance);
                            UserProfile.UpdateTicketBalance();
                            UserProfile.Instance.userData.CoinBalance = UserProfileData.CoinBalance;
                            UserProfile.ResetCoins(UserProfile.Instance.userData.CoinBalance);
                            UserProfile.UpdateCoinBalance();
                            UserProfile.Instance.userData.WinningCoins = UserProfileData.WinningCoins;
                            UserProfile.Instance.userData.SpentCoins = UserProfileData.SpentCoins;
                            UserProfile.Instance.userData.FreeCoins = UserProfileData.FreeCoins;
                            UserProfile.Instance.userData.PurchasedCoins = UserProfileData.PurchasedCoins;
                            UserProfile.Instance.userData.SpentTickets = UserProfileData.SpentTickets;
                            UserProfile.Instance.userData.FreeTickets = UserProfileData.FreeTickets;
                            UserProfile.Instance.userData.PurchasedTickets = UserProfileData.PurchasedTickets;
                            UserProfile.Instance.userData._15PieceNormalWin = UserProfileData._15PieceNormalWin;
                            UserProfile.Instance.userData._15PieceRotateWin = UserProfileData._15PieceRotateWin;
                            UserProfile.Instance.userData._24PieceNormalWin = UserProfileData._24PieceNormalWin;
                            UserProfile.Instance.userData._24PieceRotateWin = UserProfileData._24PieceRotateWin;
                            UserProfile.Instance.userData._35PieceNormalWin = UserProfileData._35PieceNormalWin;
                            UserProfile.Instance.userData._35PieceRotateWin = UserProfileData._35PieceRotateWin;
                            UserProfile.Instance.userData._70PieceNormalWin = UserProfileData._70PieceNormalWin;
                            UserProfile.Instance.userData._70PieceRotateWin = UserProfileData._70PieceRotateWin;
                            UserProfile.Instance.userData._140PieceNormalWin = UserProfileData._140PieceNormalWin;
                            UserProfile.Instance.userData._140PieceRotateWin = UserProfileData._140PieceRotateWin;
                            UserProfile.Instance.userData._176PieceNormalWin = UserProfileData._176PieceNormalWin;
                            UserProfile.Instance.userData._176PieceRotateWin = UserProfileData._176PieceRotateWin;
                            UserProfile.Instance.userData._280PieceNormalWin = UserProfileData._280PieceNormalWin;
                            UserProfile.Instance.userData._280PieceRotateWin = UserProfileData._280PieceRotateWin;
                            UserProfile.Instance.userData._630PieceNormalWin = UserProfileData._630PieceNormalWin;
                            UserProfile.Instance.userData._630PieceRotateWin = UserProfileData._630PieceRotateWin;
                            UserProfile.Instance.userData._840PieceNormalWin = UserProfileData._840PieceNormalWin;
                            UserProfile.Instance.userData._840PieceRotateWin = UserProfileData._840PieceRotateWin;

                            UserProfile.Instance.userData.LongestCombo = UserProfileData.LongestCombo;
                            UserProfile.Instance.userData.LongestStreak = UserProfileData.LongestStreak;
                            UserProfile.Instance.userData.MatchPlayed = UserProfileData.MatchPlayed;
                            UserProfile.Instance.userData.PieceModeWins = UserProfileData.PieceModeWins;
                            UserProfile.Instance.userData.TimeModeWins = UserProfileData.TimeModeWins;
                            UserProfile.Instance.userData.WinStrike = UserProfileData.WinStrike;
                            UserProfile.Instance.userData.TotalPlayedTime = UserProfileData.TotalPlayedTime;
                            UserProfile.Instance.userData.TotalAdSeen = UserProfileData.TotalAdSeen;
                            UserProfile.Instance.userData.AvtarId = UserProfileData.AvtarId;
                            UserProfile.ResetTotalInApps(UserProfileData.TotalInApps);
                            UserProfile.ResetTotalAdsSeen(UserProfileData.TotalAdSeen);



                            #region Shop Data
                            UserProfile.Instance.userData.currentLevelAchievedExPoints = UserProfileData.currentLevelAchievedExPoints;
                            UserProfile.Instance.userData.LastLevelRequiredXPPoints = UserProfileData.LastLevelRequiredXPPoints;
                            UserProfile.Instance.userData.XPMultiplier = UserProfileData.XPMultiplier;
                            UserProfile.Instance.userData.LastUnlockRoom = UserProfileData.LastUnlockRoom;
                            if (UserProfileData.UnlockAvtarId != null && !string.IsNullOrEmpty(UserProfileData.UnlockAvtarId))
                            {
                                UserProfile.Instance.DeleteShopData();
                                UserProfile.Instance.GetAvtarDataFromXml();
                                UserProfile.Instance.userData.UnlockAvtarId = UserProfileData.UnlockAvtarId;
                            }
                            if (UserProfileData.UnlockBackgroundId != null && !string.IsNullOrEmpty(UserProfileData.UnlockBackgroundId))
                            {
                                UserProfile.Instance.GetBackgroundDataFromXml();
                                UserProfile.Instance.userData.UnlockBackgroundId = UserProfileData.UnlockBackgroundId;
                            }

                            // For checking the avatar
                            if (!string.IsNullOrEmpty(UserProfile.Instance.userData.UnlockAvtarId))
                            {
                                // Same avatar matching as in the first server-wins block: unlock
                                // by list part, and in-use by parsed id equal to the server
                                // AvtarId.
                                bool ChangeAvater = false;
                                string AvaterAlreadyInUse = "-1";

                                foreach (var item in UserProfile.Instance._avatarDetails)
                                {
                                    if (UserProfile.Instance.userData.UnlockAvtarId.Split('_').Contains(item.avatarId))
                                    {
                                        item.isAvatarUnlocked = true;
                                    }

                                    if (UserProfileData.AvtarId == item.avatarId.TryParseInt(-1))
                                    {
                                        item.isAvatarInUse = true;
                                        ChangeAvater = true;
                                        AvaterAlreadyInUse = item.avatarId;
                                    }
                                }

                                if (ChangeAvater && AvaterAlreadyInUse != "-1")
                                {
                                    foreach (var item in UserProfile.Instance._avatarDetails)
                                    {
                                        if (item.avatarId != AvaterAlreadyInUse)
                                        {
                                            item.isAvatarInUse = false;
                                        }
                                    }
                                }

                                UserProfile.Instance.UpdateAvatarsData(AWSUpdateProfile.None);
                            }
                            #endregion

                            #region BackGround
                            if (!string.IsNullOrEmpty(UserProfile.Instance.userData.UnlockBackgroundId))
                            {
                                // The in-use background is restored from the saved
                                // "CurrentUsedBackground" preference, not from the server item. A
                                // missing key leaves BackGroundAlreadyInUse at 0, which disables
                                // the in-use update in the loop.
                                bool ChangeBackGround = false;
                                int BackGroundAlreadyInUse = 0;

                                if (PlayerPrefs.HasKey("CurrentUsedBackground"))
                                {
                                    BackGroundAlreadyInUse = PlayerPrefs.GetInt("CurrentUsedBackground", 1);
                                    ChangeBackGround = true;
                                }

                                foreach (var item in UserProfile.Instance.BGDetails)
                                {
                                    if (UserProfile.Instance.userData.UnlockBackgroundId.Split('_').Contains(item.backgroundId))
                                    {
                                        item.isBackgroundUnlocked = true;
                                    }
                                    // With a stored value of 3, background "3" becomes the only
                                    // one in use and every other item is cleared. A stored 0
                                    // leaves all in-use flags unchanged. If no item has the stored
                                    // id, every item ends up cleared.
                                    if (ChangeBackGround && BackGroundAlreadyInUse != 0)
                                    {
                                        if (item.backgroundId == BackGroundAlreadyInUse.ToString())
                                        {
                                            item.isBackgroundInUse = true;
                                        }
                                        else
                                        {
                                            item.isBackgroundInUse = false;
                                        }
                                    }

                                }
                                // Runs after the loop, so both the unlock and the in-use changes
                                // are included.
                                UserProfile.Instance.UpdateBackgroundsData(AWSUpdateProfile.None);
                            }
                            #endregion

                            // The server date, together with TotalPlayingDays, is adopted only
                            // when it differs from the local string and parses to a strictly later
                            // time. Each side is parsed with DateTime.Now passed as the default.
                            // When the local date is the later one, or the strings are equal, both
                            // local fields are kept.
                            if (!string.IsNullOrEmpty(UserProfileData.LastPlayedDate))
                            {
                                if (UserProfileData.LastPlayedDate != UserProfile.Instance.userData.LastPlayedDate && DateTime.Compare(UserProfile.Instance.userData.LastPlayedDate.TryParseDateTime(DateTime.Now), UserProfileData.LastPlayedDate.TryParseDateTime(DateTime.Now)) < 0)
                                {
                                    UserProfile.Instance.userData.LastPlayedDate = UserProfileData.LastPlayedDate;
                                    UserProfile.Instance.userData.TotalPlayingDays = UserProfileData.TotalPlayingDays;
                                }
                            }
                        }
                        else
                        {
                            // Local XP is strictly higher at equal rank, so the local data wins
                            // here just as in the higher-rank case.
                            UserProfile.Instance.UpdateUserDataInXml(AWSUpdateProfile.All);                 //update db as per local

                        }
                    }
                    else                                                                                        //if device is changed
                    {
                        // Reached when the loaded id differs from the stored UniqueId. The stored
                        // id is replaced and persisted under "UserUniqueId" before merging, so the
                        // comparison at the top of this callback uses the new id from then on.
                        Debug.LogError("New Unique ID : " + uniqueid + " : " + UniqueId);
                        UniqueId = uniqueid;
                        PlayerPrefs.SetString("UserUniqueId", UniqueId);
                        // In this branch ties go to the server. A server rank equal to or above
                        // the local rank takes the server copy, and XP is not compared.
                        if (UserProfileData.UserRank >= UserProfile.Instance.userData.UserRank)
                        {
                            UserProfile.Instance.userData.UserRank = UserProfileData.UserRank;
                            UserProfile.Instance.userData.UserName = string.IsNullOrEmpty(FacebookManager.Instance.meName) ? UserProfileData.UserName : FacebookManager.Instance.meName;

                            if (UserProfileData.UserNickName != null)
                                UserProfile.Instance.userData.UserNickName = UserProfileData.UserNickName;

                            UserProfile.Instance.userData.UniqueId = UniqueId;
                            UserProfile.Instance.userData.FacebookId = UserProfileData.FacebookId;
                            UserProfile.Instance.userData.TicketBalance = UserProfileData.TicketBalance;
                            UserProfile.ResetTickets(UserProfile.Instance.userData.TicketBalance);
                            UserProfile.UpdateTicketBalance();
                            UserProfile.Instance.userData.CoinBalance = UserProfileData.CoinBalance;
                            UserProfile.ResetCoins(UserProfile.Instance.userData.CoinBalance);
                            UserProfile.UpdateCoinBalance();
                            UserProfile.Instance.userData.WinningCoins = UserProfileData.WinningCoins;
                            UserProfile.Instance.userData.SpentCoins = UserProfileData.SpentCoins;
                            UserProfile.Instance.userData.FreeCoins = UserProfileData.FreeCoins;
                            UserProfile.Instance.userData.PurchasedCoins = UserProfileData.PurchasedCoins;
                            UserProfile.Instance.userData.SpentTickets = UserProfileData.SpentTickets;
                            UserProfile.Instance.userData.FreeTickets = UserProfileData.FreeTickets;
                            UserProfile.Instance.userData.PurchasedTickets = UserProfileData.PurchasedTickets;
                            UserProfile.Instance.userData._15PieceNormalWin = UserProfileData._15PieceNormalWin;
                            UserProfile.Instance.userData._15PieceRotateWin = UserProfileData._15PieceRotateWin;
                            UserProfile.Instance.userData._24PieceNormalWin = UserProfileData._24PieceNormalWin;
                            UserProfile.Instance.userData._24PieceRotateWin = UserProfileData._24PieceRotateWin;
                            UserProfile.Instance.userData._35PieceNormalWin = UserProfileData._35PieceNormalWin;
                            UserProfile.Instance.userData._35PieceRotateWin = UserProfileData._35PieceRotateWin;
                            UserProfile.Instance.userData._70PieceNormalWin = UserProfileData._70PieceNormalWin;
                            UserProfile.Instance.userData._70PieceRotateWin = UserProfileData._70PieceRotateWin;
                            UserProfile.Instance.userData._140PieceNormalWin = UserProfileData._140PieceNormalWin;
                            UserProfile.Instance.userData._140PieceRotateWin = UserProfileData._140PieceRotateWin;
                            UserProfile.Instance.userData._176PieceNormalWin = UserProfileData._176PieceNormalWin;
                            UserProfile.Instance.userData._176PieceRotateWin = UserProfileData._176PieceRotateWin;
                            UserProfile.Instance.userData._280PieceNormalWin = UserProfileData._280PieceNormalWin;
                            UserProfile.Instance.userData._280PieceRotateWin = UserProfileData._280PieceRotateWin;
                            UserProfile.Instance.userData._630PieceNormalWin = UserProfileData._630PieceNormalWin;
                            UserProfile.Instance.userData._630PieceRotateWin = UserProfileData._630PieceRotateWin;
                            UserProfile.Instance.userData._840PieceNormalWin = UserProfileData._840PieceNormalWin;
                            UserProfile.Instance.userData._840PieceRotateWin = UserProfileData._840PieceRotateWin;

                            UserProfile.Instance.userData.LongestCombo = UserProfileData.LongestCombo;
                            UserProfile.Instance.userData.LongestStreak = UserProfileData.LongestStreak;
                            UserProfile.Instance.userData.MatchPlayed = UserProfileData.MatchPlayed;
                            UserProfile.Instance.userData.PieceModeWins = UserProfileData.PieceModeWins;
                            UserProfile.Instance.userData.TimeModeWins = UserProfileData.TimeModeWins;
                            UserProfile.Instance.userData.WinStrike = UserProfileData.WinStrike;
                            UserProfile.Instance.userData.TotalPlayedTime = UserProfileData.TotalPlayedTime;
                            UserProfile.Instance.userData.TotalAdSeen = UserProfileData.TotalAdSeen;
                            UserProfile.Instance.userData.AvtarId = UserProfileData.AvtarId;
                            UserProfile.ResetTotalInApps(UserProfileData.TotalInApps);
                            UserProfile.ResetTotalAdsSeen(UserProfileData.TotalAdSeen);



                            #region Shop Data
                            UserProfile.Instance.userData.currentLevelAchievedExPoints = UserProfileData.currentLevelAchievedExPoints;
                            UserProfile.Instance.userData.LastLevelRequiredXPPoints = UserProfileData.LastLevelRequiredXPPoints;
                            UserProfile.Instance.userData.XPMultiplier = UserProfileData.XPMultiplier;
                            UserProfile.Instance.userData.LastUnlockRoom = UserProfileData.LastUnlockRoom;
                            // Only the changed-id paths bring achievements across. The local
                            // achievement data is deleted and reloaded before the server id list
                            // is stored. A null or empty server list leaves local achievements
                            // untouched.
                            if (UserProfileData.CompletedAchievementIds != null && !string.IsNullOrEmpty(UserProfileData.CompletedAchievementIds))
                            {
                                UserProfile.Instance.DeleteAchievementData();
                                UserProfile.Instance.GetAchievementDataFromXml();
                                UserProfile.Instance.userData.CompletedAchievementIds = UserProfileData.CompletedAchievementIds;
                            }
                            if (UserProfileData.UnlockAvtarId != null && !string.IsNullOrEmpty(UserProfileData.UnlockAvtarId))
                            {
                                UserProfile.Instance.DeleteShopData();
                                UserProfile.Instance.GetAvtarDataFromXml();
                                UserProfile.Instance.userData.UnlockAvtarId = UserProfileData.UnlockAvtarId;
                            }
                            if (UserProfileData.UnlockBackgroundId != null && !string.IsNullOrEmpty(UserProfileData.UnlockBackgroundId))
                            {
                                UserProfile.Instance.GetBackgroundDataFromXml();
                                UserProfile.Instance.userData.UnlockBackgroundId = UserProfileData.UnlockBackgroundId;
                            }


                            // Whichever list is now in userData, from the server or kept local, is
                            // passed to AchievementSaveInXml.
                            if (!string.IsNullOrEmpty(UserProfile.Instance.userData.CompletedAchievementIds))
                                UserProfile.Instance.AchievementSaveInXml(UserProfile.Instance.userData.CompletedAchievementIds);
                            #endregion

                            // For checking the avatar
                            if (!string.IsNullOrEmpty(UserProfile.Instance.userData.UnlockAvtarId))
                            {
                                bool ChangeAvater = false;
                                string AvaterAlreadyInUse = "-1";

                                foreach (var item in UserProfile.Instance._avatarDetails)
                                {
                                    if (UserProfile.Instance.userData.UnlockAvtarId.Split('_').Contains(item.avatarId))
                                    {
                                        item.isAvatarUnlocked = true;
                                    }

                                    if (UserProfileData.AvtarId == item.avatarId.TryParseInt(-1))
                                    {
                                        item.isAvatarInUse = true;
                                        ChangeAvater = true;
                                        AvaterAlreadyInUse = item.avatarId;
                                    }
                                }

                                if (ChangeAvater && AvaterAlreadyInUse != "-1")
                                {
                                    foreach (var item in UserProfile.Instance._avatarDetails)
                                    {
                                        if (item.avatarId != AvaterAlreadyInUse)
                                        {
                                            item.isAvatarInUse = false;
                                        }
                                    }
                                }

                                UserProfile.Instance.UpdateAvatarsData(AWSUpdateProfile.None);
                            }

                            #region BackGround
                            // Same PlayerPrefs-based restore of the in-use background as in the
                            // equal-rank path.
                            if (!string.IsNullOrEmpty(UserProfile.Instance.userData.UnlockBackgroundId))
                            {
                                bool ChangeBackGround = false;
                                int BackGroundAlreadyInUse = 0;

                                if (PlayerPrefs.HasKey("CurrentUsedBackground"))
                                {
                                    BackGroundAlreadyInUse = PlayerPrefs.GetInt("CurrentUsedBackground", 1);
                                    ChangeBackGround = true;
                                }
                                foreach (var item in UserProfile.Instance.BGDetails)
                                {
                                    if (UserProfile.Instance.userData.UnlockBackgroundId.Split('_').Contains(item.backgroundId))
                                    {
                                        item.isBackgroundUnlocked = true;
                                    }


                                    if (ChangeBackGround && BackGroundAlreadyInUse != 0)
                                    {
                                        if (item.backgroundId == BackGroundAlreadyInUse.ToString())
                                        {
                                            item.isBackgroundInUse = true;
                                        }
                                        else
                                        {
                                            item.isBackgroundInUse = false;
                                        }
                                    }

                                }
                                UserProfile.Instance.UpdateBackgroundsData(AWSUpdateProfile.None);
                            }
                            #endregion


                            // As in the first server-wins path, TotalPlayingDays is always copied,
                            // and LastPlayedDate only when it is non-empty, with no date
                            // comparison.
                            UserProfile.Instance.userData.TotalPlayingDays = UserProfileData.TotalPlayingDays;

                            if (!string.IsNullOrEmpty(UserProfileData.LastPlayedDate))
                            {
                                UserProfile.Instance.userData.LastPlayedDate = UserProfileData.LastPlayedDate;
                            }

                        }
                        else
                        {                                                                                    //device changed and userdata of device is greter than db
                            // Local stats are kept, but the profile records the new id. The server
                            // unlock lists and achievements are still taken over before the final
                            // save with AWSUpdateProfile.All.
                            UserProfile.Instance.userData.UniqueId = UniqueId;

                            #region Shop Data
                            // Same replace-if-non-empty rule as in the other paths, so server
                            // unlocks and achievements replace the local lists even though the
                            // local stats are kept.
                            if (UserProfileData.CompletedAchievementIds != null && !string.IsNullOrEmpty(UserProfileData.CompletedAchievementIds))
                            {
                                UserProfile.Instance.DeleteAchievementData();
                                UserProfile.Instance.GetAchievementDataFromXml();
                                UserProfile.Instance.userData.CompletedAchievementIds = UserProfileData.CompletedAchievementIds;
                            }
                            if (UserProfileData.UnlockAvtarId != null && !string.IsNullOrEmpty(UserProfileData.UnlockAvtarId))
                            {
                                UserProfile.Instance.DeleteShopData();
                                UserProfile.Instance.GetAvtarDataFromXml();
                                UserProfile.Instance.userData.UnlockAvtarId = UserProfileData.UnlockAvtarId;
                            }
                            if (UserProfileData.UnlockBackgroundId != null && !string.IsNullOrEmpty(UserProfileData.UnlockBackgroundId))
                            {
                                UserProfile.Instance.GetBackgroundDataFromXml();
                                UserProfile.Instance.userData.UnlockBackgroundId = UserProfileData.UnlockBackgroundId;
                            }
                            #endregion



                            if (!string.IsNullOrEmpty(UserProfile.Instance.userData.CompletedAchievementIds))
                                UserProfile.Instance.AchievementSaveInXml(UserProfile.Instance.userData.CompletedAchievementIds);

                            #region Avater
                            // For checking the avatar

                            if (!string.IsNullOrEmpty(UserProfile.Instance.userData.UnlockAvtarId))
                            {
                                bool ChangeAvater = false;
                                string AvaterAlreadyInUse = "-1";

                                foreach (var item in UserProfile.Instance._avatarDetails)
                                {
                                    if (UserProfile.Instance.userData.UnlockAvtarId.Split('_').Contains(item.avatarId))
                                    {
                                        item.isAvatarUnlocked = true;
                                    }

                                    if (UserProfileData.AvtarId == item.avatarId.TryParseInt(-1))
                                    {
                                        item.isAvatarInUse = true;
                                        ChangeAvater = true;
                                        AvaterAlreadyInUse = item.avatarId;
                                    }
                                }

                                if (ChangeAvater && AvaterAlreadyInUse != "-1")
                                {
                                    foreach (var item in UserProfile.Instance._avatarDetails)
                                    {
                                        if (item.avatarId != AvaterAlreadyInUse)
                                        {
                                            item.isAvatarInUse = false;
                                        }
                                    }
                                }

                                UserProfile.Instance.UpdateAvatarsData(AWSUpdateProfile.None);
                            }
                            #endregion


                            #region BackGround
                            if (!string.IsNullOrEmpty(UserProfile.Instance.userData.UnlockBackgroundId))
                            {
                                bool ChangeBackGround = false;
                                int BackGroundAlreadyInUse = 0;

                                if (PlayerPrefs.HasKey("CurrentUsedBackground"))
                                {
                                    BackGroundAlreadyInUse = PlayerPrefs.GetInt("CurrentUsedBackground", 1);
                                    ChangeBackGround = true;
                                }

                                foreach (var item in UserProfile.Instance.BGDetails)
                                {
                                    if (UserProfile.Instance.userData.UnlockBackgroundId.Split('_').Contains(item.backgroundId))
                                    {
                                        item.isBackgroundUnlocked = true;
                                    }


                                    if (ChangeBackGround && BackGroundAlreadyInUse != 0)
                                    {
                                        if (item.backgroundId == BackGroundAlreadyInUse.ToString())
                                        {
                                            item.isBackgroundInUse = true;
                                        }
                                        else
                                        {
                                            item.isBackgroundInUse = false;
                                        }
                                    }

                                }
                                UserProfile.Instance.UpdateBackgroundsData(AWSUpdateProfile.None);
                            }
                            #endregion


                            // Runs last in this branch so the save includes the new id and the
                            // lists and flags set above.
                            UserProfile.Instance.UpdateUserDataInXml(AWSUpdateProfile.All);
                        }
                    }
                    // These values are taken from the server in every existing-item path,
                    // including those where local data wins. They are set after those paths' own
                    // save with AWSUpdateProfile.All. Only these nine per-mode match counters are
                    // copied.
                    UserProfile.Instance.userData.UserPlayedAgainestAIPlayer = UserProfileData.UserPlayedAgainestAIPlayer;
                    UserProfile.Instance.userData._24PieceNormalMatchPlayedCount = UserProfileData._24PieceNormalMatchPlayedCount;
                    UserProfile.Instance.userData._35PieceNormalMatchPlayedCount = UserProfileData._35PieceNormalMatchPlayedCount;
                    UserProfile.Instance.userData._70PieceNormalMatchPlayedCount = UserProfileData._70PieceNormalMatchPlayedCount;
                    UserProfile.Instance.userData._140PieceNormalMatchPlayedCount = UserProfileData._140PieceNormalMatchPlayedCount;
                    UserProfile.Instance.userData._176PieceNormalMatchPlayedCount = UserProfileData._176PieceNormalMatchPlayedCount;
                    UserProfile.Instance.userData._35PieceRotateMatchPlayedCount = UserProfileData._35PieceRotateMatchPlayedCount;
                    UserProfile.Instance.userData._70PieceRotateMatchPlayedCount = UserProfileData._70PieceRotateMatchPlayedCount;
                    UserProfile.Instance.userData._140PieceRotateMatchPlayedCount = UserProfileData._140PieceRotateMatchPlayedCount;
                    UserProfile.Instance.userData._176PieceRotateMatchPlayedCount = UserProfileData._176PieceRotateMatchPlayedCount;

                    // Saves the merged profile again with AWSUpdateProfile.None, after the shared
                    // fields above and before any pending grants are applied.
                    UserProfile.Instance.UpdateUserDataInXml(AWSUpdateProfile.None);

                    #region Add coins before update in aws
                    // Pending grants stored on the server item are added after the merge and the
                    // save, so they apply on top of whichever balance won. Zero or negative
                    // amounts are ignored. Both grants are passed true and "Purchased".
                    if (UserProfileData.CoinsToAdd > 0)
                    {
                        IsAnyChangeRequest = true;
                        UserProfile.AddCoins(UserProfileData.CoinsToAdd, true, "Purchased");
                    }
                    if (UserProfileData.TicketsToAdd > 0)
                    {
                        IsAnyChangeRequest = true;
                        UserProfile.AddTickets(UserProfileData.TicketsToAdd, true, "Purchased");
                    }
                    #endregion

                    // Uses the merged AvtarId, which is the server value in server-wins paths and
                    // the local value otherwise.
                    SetRequirePhoto(UserProfile.Instance.userData.AvtarId);
                    // Raised only for an existing item; the new-user path never raises it.
                    OnUpdateProfileResponse?.Invoke();
                    // The server coin and ticket data is updated only when a grant was applied,
                    // and only after listeners have been notified.
                    if (IsAnyChangeRequest)
                    {
                        UpdateServerCoinsTicketsData();
                    }
                }
                else
                {


                    #region new user insert in database

                    // No item exists for this id, so a new one is written, and none of the merge
                    // steps above run.
                    InsertUserData();

                    #endregion



                }
                // Runs for both the existing-item and the new-user cases, but never after a failed
                // load.
                CheckforTournament();
            }
            else
            {
                // Failure path: the event is raised first, then the exception message is kept in
                // exceptionFromDateDiff, and a popup is spawned only if an EpisodeScreen instance
                // exists. No profile data is changed.
                OnGetUserDataException?.Invoke();

                this.exceptionFromDateDiff = result.Exception.Message;

                if (EpisodeScreen.instance != null)
                    EpisodeScreen.instance.SpawnDateTimePopup();
            }
        }, null);
    }

    /// <summary>
    /// Picks the player's display sprite from an avatar id, then moves the in-use flag in the
    /// avatar list to that id. Id 1 uses the Facebook photo when the user is logged in and the
    /// photo is loaded. Any other id loads "Avatars/avatar" followed by the id, so id 4 loads
    /// "Avatars/avatar4". Every case that finds nothing falls back to DataManagerScript's
    /// defaultPhoto.
    /// </summary>
    private void SetRequirePhoto(int avtarId)
    {
        if (avtarId != 1)
        {
            // The resource is loaded once untyped to test that something exists at the path, then
            // loaded again as a Sprite for the assignment.
            if (Resources.Load("Avatars/avatar" + avtarId) != null)
            {
                UserProfile.Instance.playerDisplayImage = Resources.Load<Sprite>("Avatars/avatar" + avtarId);
            }
            else
            {
                UserProfile.Instance.playerDisplayImage = DataManagerScript.Instance.defaultPhoto;
            }
        }
        else
        {
            // Id 1 uses the Facebook photo only when the user is logged in and the photo is
            // non-null; both other cases get the default photo.
            if (FacebookManager.Instance.IsUserLoggedIn())
            {
                if (FacebookManager.Instance.mePhoto != null)
                {
                    UserProfile.Instance.playerDisplayImage = FacebookManager.Instance.mePhoto;
                }
                else
                {
                    UserProfile.Instance.playerDisplayImage = DataManagerScript.Instance.defaultPhoto;
                }
            }
            else
            {
                UserProfile.Instance.playerDisplayImage = DataManagerScript.Instance.defaultPhoto;
            }
        }

        // The current in-use flag is cleared before the new one is set. This ordering keeps the
        // flag set when the new id is the same avatar that was already in use. An id that matches
        // no avatar leaves none in use.
        AvatarDetails avatarInUse = UserProfile.Instance._avatarDetails.Find(a => a.isAvatarInUse == true);
        // Find returns only the first item flagged in use, so only that item is cleared here.
        if (avatarInUse != null)
        {
            avatarInUse.isAvatarInUse = false;
        }

        // Ids are matched as strings, so an avtarId of 4 matches only an avatarId of exactly "4".
        AvatarDetails avatar = UserProfile.Instance._avatarDetails.Find(a => a.avatarId == avtarId.ToString());
        if (avatar != null)
        {
            avatar.isAvatarInUse = true;
        }
    }



}
