/*
 * Talks to DynamoDB through the shared _client and Context for the level-tournament feature,
 * purchase records and remote constants, and also clears the discovery screen. Tournament data
 * comes from a paged scan whose rows feed FillLevelTournamentData into lstLevelTournamentEvents.
 * Once the last page arrives, a single active event is handed to LevelTournamentManager. Counters
 * on the tournament and user-profile tables are raised with atomic ADD updates, while the per-run
 * retry count is copied with SET and then reset locally. Constants are scanned the same way, and
 * each row is sent by its name into PlayerPrefs or DataManagerScript.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Net.Sockets;
using Firebase;
using Firebase.Analytics;
using Firebase.Messaging;
using System.Xml;
using UnityEngine.UI;

using Amazon;
using Amazon.Runtime;
using Amazon.CognitoIdentity;

using Amazon.Util;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;

using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.DynamoDBv2.DataModel;

public partial class DataBaseManager : MonoBehaviour
{

	/// <summary>
	/// Empties the five cached discovery lists. Then, if a DiscoveryScreen object exists under the
	/// canvas, it pops screens off the stack until EpisodeScreen is on top, so the episode screen
	/// is what remains showing.
	/// </summary>
	void DestroyDiscoveryScreen(){
		if (DiscoveryScreenManager.Instance != null) {
			DiscoveryScreenManager.Instance.discoveryDownloadImageList.Clear ();
			DiscoveryScreenManager.Instance.discoverySubCategaryList.Clear ();
			DiscoveryScreenManager.Instance.discoveryALLDataImageList.Clear ();
			DiscoveryScreenManager.Instance.DiscoveryUploadImageList.Clear ();
			DiscoveryScreenManager.Instance.DiscoveryCategoryList.Clear ();
		}
		if (Singleton<DataManagerScript>.Instance != null 
			&& Singleton<DataManagerScript>.Instance.canvasTrans != null && Singleton<DataManagerScript>.Instance.canvasTrans.Find ("DiscoveryScreen")) {
			GameObject screen = LannoLin.Controllers.StackManager.Instance.PeekScreen ();
			if (screen != null) {
				// Each pass re-reads the top of the stack after the previous back press. The pop
				// is skipped once EpisodeScreen is on top, which is what ends the loop.
				while (screen.name != "EpisodeScreen") {
					screen = LannoLin.Controllers.StackManager.Instance.PeekScreen ();
					if (screen != null && screen.name != "EpisodeScreen") {
						LannoLin.Controllers.StackManager.Instance.OnBackButtonPressed (true);	
					}
				}
			}
		}
	}

	#region AWS Data Request For Level Tournament

	/// <summary>
	/// Starts a fresh tournament fetch only when no stored tournament end time is still in the
	/// future. While the time in "LevelTournamentStatus" is ahead of server time, nothing is
	/// fetched or cleared, so a running tournament is left alone.
	/// </summary>
	void GetLevelTournamentDetails ()
	{
		if (Constants.AWSSync) {
			if (UserProfile.Instance.isInternetAvailable ()) {
				// The list is replaced before scanning because FillLevelTournamentData appends to
				// it and the helper decides by its final count.
				this.lstLevelTournamentEvents = null;
				this.lstLevelTournamentEvents = new List<LevelTournamentDetails> ();
				// For Deleting 'LevelTournamentPopup' and 'LevelTournamentEndTime' From PlayerPref 
				bool isDelete = true;
				if (!string.IsNullOrEmpty (PlayerPrefs.GetString ("LevelTournamentStatus", string.Empty))) {
					System.DateTime end = Singleton<IpAddressManager>.Instance.GetCurrentServerTime ();
					// If parsing fails, TryParse sets end to DateTime.MinValue, which is never
					// later than server time, so an unreadable value is treated like an expired
					// one and cleared.
					System.DateTime.TryParse (PlayerPrefs.GetString ("LevelTournamentStatus", string.Empty), out end);
					if (end > Singleton<IpAddressManager>.Instance.GetCurrentServerTime ()) {
						isDelete = false;
					}
				}
				// Clearing the popup and end-time keys and stopping the manager before scanning
				// means a stale tournament cannot carry over into the new fetch.
				if (string.IsNullOrEmpty (PlayerPrefs.GetString ("LevelTournamentStatus", string.Empty)) || isDelete) {
					PlayerPrefs.DeleteKey ("LevelTournamentEndTime");
					PlayerPrefs.DeleteKey ("LevelTournamentPopup");
					Singleton<LevelTournamentManager>.Instance.StopTournament ();
					GetLevelTournamentDetailsHelper (null);
				}
			}
		}
	}

	/// <summary>
	/// Scans jigsaw_level_tournament for rows active at the current server time and follows the
	/// paging key by calling itself. Pass null to request the first page.
	/// </summary>
	void GetLevelTournamentDetailsHelper (Dictionary<string, AttributeValue> lastKeyEvaluated)
	{
		ScanRequest scanRequest = new ScanRequest {
			TableName = "jigsaw_level_tournament",
			ExclusiveStartKey = lastKeyEvaluated,
			ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
				{ ":val", new AttributeValue {
						S = Singleton<IpAddressManager>.Instance.GetCurrentServerTime ().ToString ("yyyy-MM-dd HH':'mm':'ss")
					}
				}
			},
			FilterExpression = "StartDate <= :val AND EndDate > :val"
		};

		// DynamoDB applies the filter after reading a page, so a page can hold no matching items
		// and still return a LastEvaluatedKey. Paging therefore continues however many items
		// arrived. A failed page ends the scan with no tournament started.
		_client.ScanAsync (scanRequest, (result) => {
			if (result.Exception == null) {
				foreach (Dictionary<string, AttributeValue> item in result.Response.Items) {
					FillLevelTournamentData (item);
				}
				lastKeyEvaluated = result.Response.LastEvaluatedKey;
				if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0) {
					GetLevelTournamentDetailsHelper (result.Response.LastEvaluatedKey);
				} else {
					// A tournament starts only when exactly one active event was found. Finding
					// none, or two or more overlapping events, starts nothing.
					if (lstLevelTournamentEvents.Count == 1) {
						// The exclude list is split at its commas and each entry compared whole,
						// so an exclude list holding "1.2.3" does not exclude app version "1.2".
						if (levelTournamentExcludeVersion == string.Empty 
							|| !Array.Exists (levelTournamentExcludeVersion.Split (','), (v) => v.Trim () == UserProfile.Instance.AppVersion)) {
							Singleton<LevelTournamentManager>.Instance.StartLevelTournament (lstLevelTournamentEvents [0]);
						}
					}
				}
			}
		});
	}
		
	// Getting list of the Level Tournament From the Database
	public void FillLevelTournamentData (Dictionary<string, AttributeValue> attributeList)
	{
		// Builds one event from a scanned row by matching attribute names. Unknown attributes are
		// ignored, and missing ones keep the defaults of LevelTournamentDetails. Numeric fields go
		// through TryParseInt with 1 as the second argument.
		LevelTournamentDetails tempData = new LevelTournamentDetails ();
		foreach (KeyValuePair<string, AttributeValue> pair in attributeList) {
			AttributeValue value = pair.Value;
			switch (pair.Key) {
			case "Id":
				tempData.Id = value.N.TryParseInt (1);
				break;
			case "EventType":
				tempData.EventType = value.S;
				break;
			case "StartDate":
				tempData.StartDate = value.S;
				break;
			case "EndDate":
				tempData.EndDate = value.S;
				break;
			case "Rewards":
				tempData.Rewards = value.S;
				break;
			case "TotalUsers":
				tempData.TotalUsers = value.N.TryParseInt (1);
				break;
			case "UserLimit":
				tempData.UserLimit = value.N.TryParseInt (1);
				break;
			case "GoogleExcludeVersions":
				tempData.GoogleExcludeVersions = value.S;
				break;
			case "AmazonExcludeVersions":
				tempData.AmazonExcludeVersions = value.S;
				break;
			case "IosExcludeVersions":
				tempData.IosExcludeVersions = value.S;
				break;
			case "SamsungExcludeVersions":
				tempData.SamsungExcludeVersions = value.S;
				break;
			default:
				break;
			}
		}
		// Rows are deduplicated by Id, so repeated pages or repeated scans cannot add the same
		// event twice. Only a newly added event overwrites levelTournamentExcludeVersion, and only
		// with its Google list, so after several events it holds the last new one's list.
		int index = lstLevelTournamentEvents.FindIndex ((f) => f.Id == tempData.Id);
		if (index == -1) {
			this.levelTournamentExcludeVersion = tempData.GoogleExcludeVersions;
			lstLevelTournamentEvents.Add (tempData);
		}
	}

	/// <summary>
	/// Raises the user-profile attribute named by tournamentType by one. With DynamoDB ADD, an
	/// absent attribute is treated as 0, so the first call yields 1. The #a placeholder lets the
	/// name be supplied at run time without clashing with reserved words.
	/// </summary>
	public void UpdateUserTournamentCount (string tournamentType)
	{
		if (UserProfile.Instance.isInternetAvailable ()) {
			if (Constants.AWSSync) {
				UpdateItemRequest request = new UpdateItemRequest {
					TableName = "jigsaw_userprofile",
					Key = new Dictionary<string, AttributeValue> {
						{ "UniqueId", new AttributeValue { S = UniqueId } }
					},
					UpdateExpression = "ADD #a :val",
					ExpressionAttributeNames = new Dictionary<string, string> {
						{ "#a", tournamentType },
					},
					ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
						{ ":val", new AttributeValue {
								N = "1"
							}
						}
					}
				};
				_client.UpdateItemAsync (request, (result) => {
					if (result.Exception != null) {
						if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live) {
						}
					} else {
					}
				});
			}
		}
	}


	/// <summary>
	/// Updates the level tournament user count. It is a total number of players registered to take part in event
	/// </summary>
	public void UpdateLevelTournamentUserCount (int eventId)
	{
		if (UserProfile.Instance.isInternetAvailable ()) {
			if (Constants.AWSSync) {
				// Ids of zero or below send nothing. The ADD raises the event row's TotalUsers by
				// one on the server, so players registering at the same moment do not overwrite
				// each other's counts.
				if (eventId > 0) {
					UpdateItemRequest request = new UpdateItemRequest {
						TableName = "jigsaw_level_tournament",
						Key = new Dictionary<string, AttributeValue> {
							{ "Id", new AttributeValue { N = eventId.ToString() } }
						},
						UpdateExpression = "ADD #a :val",
						ExpressionAttributeNames = new Dictionary<string, string> {
							{ "#a", "TotalUsers" },
						},
						ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
							{ ":val", new AttributeValue {
									N = "1"
								}
							}
						}
					};
					_client.UpdateItemAsync (request, (result) => {
						if (result.Exception != null) {
							if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live) {
							}
						} else {
						}
					});
				}
			}
		}
	}
	/// <summary>
	/// This function converts Rewards List into RewardsDetails list
	/// </summary>
	public List<RewardDetails> GetRewardsList (string[] rewards)
	{
		// Each entry is expected as three underscore-separated parts: a reward type, a text field,
		// then an amount. For "T_abc_25", where T is a GameRewardType name, the result holds T,
		// "abc" and TryParseInt("25", 0). Parts beyond the third are ignored.
		List<RewardDetails> list = new List<RewardDetails> ();
		foreach (string reward in rewards) {
			if (!string.IsNullOrEmpty (reward)) {
				string[] split = reward.Split (new char[]{ '_' });
				if (split.Length >= 3) {
					// Cross Check for Enum Value
					if (Enum.IsDefined (typeof(GameRewardType), split [0])) {
						list.Add (new RewardDetails ((GameRewardType)Enum.Parse (typeof(GameRewardType), split [0]), split[1], split[2].TryParseInt(0)));
					}
				}
			}
		}
		// Empty, short or unknown entries are skipped, so an input with no valid entry returns an
		// empty list rather than null.
		return list;
	}

	/// <summary>
	/// Records one completion on the event's Total_Completed attribute. The eventId text is sent
	/// unchanged as the numeric key, but only after it is checked to parse above zero.
	/// </summary>
	public void UpdateLevelTournamentCompleteUser (string eventId, bool doCheckForEvent=false)
	{
		if (UserProfile.Instance.isInternetAvailable ()) {
			if (Constants.AWSSync) {
				if (eventId.TryParseInt (0) > 0) {
					UpdateItemRequest request = new UpdateItemRequest {
						TableName = "jigsaw_level_tournament",
						Key = new Dictionary<string, AttributeValue> {
							{ "Id", new AttributeValue { N = eventId } }
						},
						UpdateExpression = "ADD #a :val",
						ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
							{ ":val", new AttributeValue {
									N = "1"
								}
							}
						}
					};
					request.ExpressionAttributeNames = new Dictionary<string, string> {
						{ "#a", "Total_Completed" }
					};
					_client.UpdateItemAsync (request, (result) => {
						if (result.Exception != null) {
							if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live) {
							}
						} else {
							// Runs only after the server accepted the increment. Both retry
							// updates read TournamentRetries while building their requests, before
							// the total-retries callback sets it to 0, so the SET and the ADD
							// carry the same count.
							PlayerPrefs.SetInt ("LevelTournamentCompleted", 0);
							UpdateUserTournamentRetries ();
							UpdateUserTournamentTotalRetries ();
							// This re-fetch does nothing while a stored tournament end time is
							// still ahead of server time.
							if(doCheckForEvent){
								// To Check For Level Tournament Update For Adding More Events Same Day
								GetLevelTournamentDetails();
							}
						}
					});
				}
			}
		}
	}

	/// <summary>
	/// Overwrites Level_7_Tournament_Retries with the local per-run count. For example, a local
	/// value of 3 sets the attribute to 3 whatever it held before.
	/// </summary>
	public void UpdateUserTournamentRetries ()
	{
		if (UserProfile.Instance.isInternetAvailable ()) {
			if (Constants.AWSSync) {
				UpdateItemRequest request = new UpdateItemRequest {
					TableName = "jigsaw_userprofile",
					Key = new Dictionary<string, AttributeValue> {
						{ "UniqueId", new AttributeValue { S = UniqueId } }
					},
					UpdateExpression = "SET #a = :val",
					ExpressionAttributeNames = new Dictionary<string, string> {
						{ "#a",  "Level_7_Tournament_Retries"}
					},
					ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
						{ ":val", new AttributeValue {
								N = PlayerPrefs.GetInt ("TournamentRetries", 0).ToString ()
							}
						}
					}
				};
				_client.UpdateItemAsync (request, (result) => {
					if (result.Exception != null) {
						if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live) {
						}
					} else {
					}
				});
			}
		}
	}

	/// <summary>
	/// Adds the local count to the running Level_7_Tournament_Total_Retries, so a stored 5 plus a
	/// local 3 gives 8. On success the local count is zeroed so the same retries are not added
	/// again; after a failure it is kept for a later call.
	/// </summary>
	public void UpdateUserTournamentTotalRetries ()
	{
		if (UserProfile.Instance.isInternetAvailable ()) {
			if (Constants.AWSSync) {
				UpdateItemRequest request = new UpdateItemRequest {
					TableName = "jigsaw_userprofile",
					Key = new Dictionary<string, AttributeValue> {
						{ "UniqueId", new AttributeValue { S = UniqueId } }
					},
					UpdateExpression = "ADD #a :val",
					ExpressionAttributeNames = new Dictionary<string, string> {
						{ "#a",  "Level_7_Tournament_Total_Retries"}
					},
					ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
						{ ":val", new AttributeValue {
								N = PlayerPrefs.GetInt ("TournamentRetries", 0).ToString ()
							}
						}
					}
				};
				_client.UpdateItemAsync (request, (result) => {
					if (result.Exception != null) {
						if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live) {
						}
					} else {
						PlayerPrefs.SetInt ("TournamentRetries", 0);
					}
				});
			}
		}
	}

	/// <summary>
	/// Updates the level tournament Button click for analysis.
	/// </summary>
	/// <param name="eventId">Event identifier.</param>
	public void UpdateLevelTournamenrtButtonClick (string eventId)
	{
		if (UserProfile.Instance.isInternetAvailable ()) {
			if (Constants.AWSSync) {
				// Each tournament button click adds one to TournamentButtonClick on the event row.
				// Ids that are not numeric or not positive send nothing.
				if (eventId.TryParseInt (0) > 0) {
					UpdateItemRequest request = new UpdateItemRequest {
						TableName = "jigsaw_level_tournament",
						Key = new Dictionary<string, AttributeValue> {
							{ "Id", new AttributeValue { N = eventId } }
						},
						UpdateExpression = "ADD #a :val",
						ExpressionAttributeNames = new Dictionary<string, string> {
							{ "#a",  "TournamentButtonClick"}
						},
						ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
							{ ":val", new AttributeValue {
									N = "1"
								}
							}
						}
					};
					_client.UpdateItemAsync (request, (result) => {
						if (result.Exception != null) {
							if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live) {
							}
						} else {
						}
					});
				}
			}
		}
	}
		
	// Update User Purchase Data : For Inapp Verification
	public void UpdateUserPurchaseData (int inappSucessStatus)
	{
		// This will only call when the user is not offline user because in case of offline if the user appears to be online , data will be updated on server
		if (UserProfile.Instance.isInternetAvailable ()) {
			// Local users take the else branch: CheckForLocalUser runs as a coroutine, and if the
			// user turns out not to be local, this method is called again with the same status.
			if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local) {
				// An empty UniqueId sends nothing.
				if (!string.IsNullOrEmpty (UniqueId)) {
					// The row is keyed by the current OrderReceiptId, so this must run while
					// InAppDataManager still holds the receipt of the purchase being verified.
					// Only AFVarifyStatus is changed.
					UpdateItemRequest request = new UpdateItemRequest {
						TableName = UserPurchaseTableName,
						Key = new Dictionary<string, AttributeValue> {
							{ "Order_Id", new AttributeValue { S = InAppDataManager.instance.OrderReceiptId } }
						},
						UpdateExpression = "SET AFVarifyStatus = :status",
						ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
							{ ":status", new AttributeValue {
									N = inappSucessStatus.ToString ()
								}
							}
						}
					};

					_client.UpdateItemAsync (request, (result) => {
						if (result.Exception != null) {
							if (Debug.isDebugBuild) {
							}
						} else {
						}
					});

				}
			} else {
				StartCoroutine (Singleton<IpAddressManager>.Instance.CheckForLocalUser ((type) => {
					if (type != IpAddressManager.GameUser.Local) {
						UpdateUserPurchaseData (inappSucessStatus);
					}
				}));
			}
		}
	}
	/// <summary>
	/// Inserts the user purchase data. It will send user in app purchase details to the Server 
	/// </summary>
	public void InsertUserPurchaseData (bool updateProcessComplete = false, Action<RequestStatus> callback = null)
	{
		if (UserProfile.Instance.isInternetAvailable ()) {
			if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local) {
				if (!string.IsNullOrEmpty (UniqueId)) {
					// The product id saved in PlayerPrefs selects the SkuData. Its sku is then
					// used to look up the price, currency and payout in the store controller.
					string sku = PlayerPrefs.GetString ("ProductId", string.Empty);
					SkuData skuData = InAppDataManager.instance.GetSkuDataForKey (sku);
					UserPurchaseDetails tempData = new UserPurchaseDetails {
						Order_Id = InAppDataManager.instance.OrderReceiptId,
						Unique_Id = UniqueId,
						BasePrice = skuData.baseprice,
						Price = UnityPurchaseManager.m_StoreController.products.WithID (skuData.sku).metadata.localizedPriceString,
						CurrancyCode = UnityPurchaseManager.m_StoreController.products.WithID (skuData.sku).metadata.isoCurrencyCode,
						PurchaseDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime ().ToString ("yyyy-MM-dd HH':'mm':'ss"),
						InAppTitle = skuData.inappdescription,
						Plateform = UserProfile.Instance.PlatForm,
						PlayingDay = UserProfile.Instance.userData.TotalPlayingDays,
						SessionCount = Singleton<SessionManager>.Instance.currentSessionInfo.currentSessionCount,
						ShopOpenCount = 1, // this count requirement is completed , so it should be 1.
						Verified = InAppDataManager.instance.isVerifiedInApp ? 1 : 0,
						UserRank = UserProfile.Instance.userData.UserRank,
						Sku = skuData.sku,
						EventName = "Regular",
						PurchaseToken = InAppDataManager.instance.PurchaseToken,
						// Not in Use For now
						AmazonUserId = "NA",
						PurchasedFrom = "NA",
						PlayedMultiplayer = UserProfile.Instance.userData.MatchPlayed,
						PlayedLocal = GetOfflinePlayedMatchData ()
					};
					// EventName stays "Regular" unless a tournament is active. Level_7 is checked
					// first, so it wins when both are active.
					if (Singleton<TournamentManager>.Instance != null) {
						if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains (TournamentTypes.Level_7)) {
							tempData.EventName = "Level_7";
						} else if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains (TournamentTypes.Level_15)) {
							tempData.EventName = "Level_15";
						} else {
							tempData.EventName = "Regular";
						}
					}
					// Only the payout subtypes "coins" and "tickets" fill a count, cast from the
					// payout quantity to int. Any other subtype records zero of both.
					if (UnityPurchaseManager.m_StoreController.products.WithID (skuData.sku).definition.payout.subtype == "coins") {
						tempData.PurchasedCoins = (int)UnityPurchaseManager.m_StoreController.products.WithID (skuData.sku).definition.payout.quantity;
						tempData.PurchasedTickets = 0;
					} else if (UnityPurchaseManager.m_StoreController.products.WithID (skuData.sku).definition.payout.subtype == "tickets") {
						tempData.PurchasedTickets = (int)UnityPurchaseManager.m_StoreController.products.WithID (skuData.sku).definition.payout.quantity;
						tempData.PurchasedCoins = 0;
					} else {
						tempData.PurchasedCoins = 0;
						tempData.PurchasedTickets = 0;
					}
					// Subscription and NonConsumable are named explicitly, and every other product
					// type is recorded as Consumable.
					if (UnityPurchaseManager.m_StoreController.products.WithID (skuData.sku).definition.type == UnityEngine.Purchasing.ProductType.Subscription) {
						tempData.InAppType = "Subscription";
					} else if (UnityPurchaseManager.m_StoreController.products.WithID (skuData.sku).definition.type == UnityEngine.Purchasing.ProductType.NonConsumable) {
						tempData.InAppType = "NonConsumable";
					} else {
						tempData.InAppType = "Consumable";
					}

					// SaveAsync writes the whole object as one item. When a callback was given, it
					// receives Exception or Success.
					Context.SaveAsync<UserPurchaseDetails> (tempData, (result) => {

						if (result.Exception != null) {
							if (callback != null) {
								callback (RequestStatus.Exception);	
							}
						} else {
							if (callback != null) {
								callback (RequestStatus.Success);	
							}
						}
					});
				} else {
					// Without a UniqueId, the Cognito id is fetched first and the insert retried
					// on success. That retry, like the local-user retry below, passes no
					// arguments, so the caller's callback is not invoked on these paths.
					FetchUserCognitoId ((RequestStatus obj) => {
						if (obj == RequestStatus.Success) {
							InsertUserPurchaseData ();
						}
					});
				}
			} else {
				StartCoroutine (Singleton<IpAddressManager>.Instance.CheckForLocalUser ((type) => {
					if (type != IpAddressManager.GameUser.Local) {
						InsertUserPurchaseData ();
					}
				}));
			}
		} else {
			// Offline, the callback gets Exception at once so the caller is not left waiting.
			if (callback != null) {
				callback (RequestStatus.Exception);	
			}
		}
	}
	#endregion

	#region Amazon DynamoDB Constants Data
	/// <summary>
	/// Handles one row of the constants table, where the name selects what the value updates. The
	/// update-version test is separate from the chain that follows.
	/// </summary>
	public void FillPuzzleClashConstantsData (Dictionary<string, AttributeValue> attributeList)
	{
		PuzzleClashConstantsData tempData = new PuzzleClashConstantsData ();
		foreach (KeyValuePair<string, AttributeValue> pair in attributeList) {
			AttributeValue value = pair.Value;
			switch (pair.Key) {
			case "ConstantName":
				tempData.ConstantName = value.S;
				break;
			case "ConstantValue":
				tempData.ConstantValue = value.S;
				break;
			default:
				break;
			}
		}
		if (tempData.ConstantName == PuzzleClashConstants.Google_Update_Version.ToString ()) {
			// To Check For Updated VVersion
			CheckForGameUpdate (tempData.ConstantValue);
		}
		// Logic To download the multiplayer custom
		if (tempData.ConstantName == PuzzleClashConstants.MultiPlayerImages_Slotno.ToString ()) {
			// Compares the value with the stored slot as text. A new slot stores the number and
			// clears the download flags so images are fetched again. It also trims the cached
			// multiPlayerImages to the first 10, so 14 cached entries lose the last 4.
			if (tempData.ConstantValue != PlayerPrefs.GetInt ("MultiplayerImageSlot", 0).ToString ()) {
				PlayerPrefs.SetInt ("MultiplayerImageSlot", int.Parse (tempData.ConstantValue));
				PlayerPrefs.SetInt ("IsImageDownloaded", 0);
				PlayerPrefs.SetInt("CurrentlyDownloadedMultiplayerImage", 0);
				//For Clearing Old Cached Images
				int multiPlayerImageCount = Singleton<DataManagerScript>.Instance.multiPlayerImages.Count;
				if (multiPlayerImageCount > 10) {
					Singleton<DataManagerScript>.Instance.multiPlayerImages.RemoveRange (10, multiPlayerImageCount - 10);
				}
			}
		} else if (tempData.ConstantName == PuzzleClashConstants.NoOfMultiplayerImages.ToString ()) {
			// TryParseInt is passed 10 as its second argument.
			Singleton<DataManagerScript>.Instance.numberOfImagesNeedToDownload = tempData.ConstantValue.TryParseInt (10);
		} else if (tempData.ConstantName == PuzzleClashConstants.NativeShareBannerFlag.ToString ()) {
			// Follows the image-slot pattern: a changed flag is stored and the banner download
			// flags are reset. isNativeShareBannerConstantFetched is set whether or not the value
			// changed, marking only that the row was read in this pass.
			if (tempData.ConstantValue != PlayerPrefs.GetInt ("NativeShareBannerFlag", 0).ToString ()) {
				PlayerPrefs.SetInt ("NativeShareBannerFlag", int.Parse (tempData.ConstantValue));
				PlayerPrefs.SetInt ("IsBannerImageDownloaded", 0);
				PlayerPrefs.SetInt ("CurrentlyDownloadedNativeShareBanner", 0);
			}
			isNativeShareBannerConstantFetched = true;
		} else if (tempData.ConstantName == PuzzleClashConstants.Discovery_Category_Update.ToString ()) {
			// The date is kept as text and compared by plain string equality, so any change
			// replaces it, not only a later date.
			if (tempData.ConstantValue != PlayerPrefs.GetString ("CategoryUpdateNewDate", string.Empty).ToString ()) {
				PlayerPrefs.SetString ("CategoryUpdateNewDate", tempData.ConstantValue);
			}
		}
	}

	//Function to check the updated available
	private void CheckForGameUpdate (string retrievedVersion)
	{
		if (retrievedVersion != null) {
			// Versions are compared part by part as numbers: "1.10" is newer than "1.9", and "2.0"
			// newer than "1.10". A remote value that does not parse never triggers an update; an
			// installed version that does not parse counts as older than any.
			Version availableVersion;
			Version currentVersion;
			if (Version.TryParse (retrievedVersion, out availableVersion)
				&& (!Version.TryParse (UserProfile.Instance.AppVersion, out currentVersion) || currentVersion < availableVersion)) {
				// Records the newer version and flags the update screen. Nothing here clears these
				// keys when no update is found.
				PlayerPrefs.SetString ("AvailableAppVersion", retrievedVersion);
				PlayerPrefs.SetInt ("UpdateAvailable", 1);
				UserProfile.Instance.doShowUpdateScreen = true;
			}
		}
	}

	public void GetAllConstantsValues ()
	{
		// Cleared before the scan so that it turns true only when the banner row arrives in this
		// pass.
		isNativeShareBannerConstantFetched = false;
		if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local) {
			GetAllConstantsValuesHelper (null);
		} else {
			StartCoroutine (Singleton<IpAddressManager>.Instance.CheckForLocalUser ((type) => {
				if (type != IpAddressManager.GameUser.Local) {
					GetAllConstantsValues ();
				}
			}));	
		}
	}

	/// <summary>
	/// Pages through Jigsaw_Constants, passing each row to FillPuzzleClashConstantsData and calling
	/// itself with LastEvaluatedKey until none remains; pass null to start. A failed page is logged
	/// and the remaining pages are not requested. For a local user, a retry restarts from the first
	/// page.
	/// </summary>
	public void GetAllConstantsValuesHelper (Dictionary<string, AttributeValue> lastKeyEvaluated)
	{
		if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local) {
			if (UserProfile.Instance.isInternetAvailable ()) {
				ScanRequest scanRequest = new ScanRequest {
					TableName = "Jigsaw_Constants",
					ExclusiveStartKey = lastKeyEvaluated
				};
				_client.ScanAsync (scanRequest, (result) => {
					if (result.Exception == null) {
						foreach (Dictionary<string, AttributeValue> item in result.Response.Items) {
							FillPuzzleClashConstantsData (item);
						}
						lastKeyEvaluated = result.Response.LastEvaluatedKey;
						if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0) {
							GetAllConstantsValuesHelper (result.Response.LastEvaluatedKey);
						}
					} else {
						Debug.LogError ("Exception====" + result.Exception);
					}
				});
			}
		} else {
			StartCoroutine (Singleton<IpAddressManager>.Instance.CheckForLocalUser ((type) => {
				if (type != IpAddressManager.GameUser.Local) {
					GetAllConstantsValuesHelper (null);
				}
			}));	
		}
	}
	#endregion

	#region Amazon DynamoDB Data For Remote Config

	void FillJigsawRemoteConfigConstantsData (Dictionary<string, AttributeValue> lastKeyEvaluated)
	{

	}
	#endregion

	#region  To Download the Multiplayer Puzzle Image
	/// <summary>
	/// Must be started with StartCoroutine. It waits a tenth of a second of scaled game time before
	/// starting the multiplayer image download.
	/// </summary>
	IEnumerator DownloadMultiplayerImageUsingCoroutine ()
	{
		yield return new WaitForSeconds (.1f);
		DownLoadMultiplayerPuzzleImage ();
	}
	#endregion
}
