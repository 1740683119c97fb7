/*
 * Pushes parts of the local player's profile (UserProfile.Instance.userData) to the DynamoDB user
 * table, keyed by UniqueId. It also reads rows back through the FacebookId-index, either to fill
 * in friend details or to decide which account a Facebook login belongs to. Each update method
 * sends nothing until PlayerPrefs "IsDataInserted" is 1. If IpAddressManager reports a Local user,
 * it first runs CheckForLocalUser as a coroutine and calls itself again when the result is no
 * longer Local. Both query helpers page by recursion, feeding LastEvaluatedKey back as
 * ExclusiveStartKey until it comes back empty. The login check collects matches in the shared
 * lstProfileData list, then branches on whether a row exists and whether the Facebook id changed.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentity.Model;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using LannoLin;
using LannoLin.Controllers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class DataBaseManager : MonoBehaviour
{
	/// <summary>
	/// Writes the ticket balance, spent ticket count and both unlock id strings in one UpdateItem
	/// request, so the four attributes change together in a single write.
	/// </summary>
	public void UpdateSpentTicketsData()
	{
		// Without IsDataInserted = 1 in PlayerPrefs the method returns at once, with no request
		// and no retry scheduled; the other update methods use the same gate.
		if (PlayerPrefs.GetInt("IsDataInserted", 0) == 1)
		{
			// Only a non-Local user type lets the request go out straight away; the Local case
			// goes through the coroutine check in the else branch.
			if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
			{
				// The row is addressed by the UniqueId key. The #a–#d placeholders stand for
				// attribute names and :a–:d for values, and SET creates any attribute the item
				// lacks. Numbers travel as N strings from ToString, so a TicketBalance of 120 is
				// sent as "120".
				UpdateItemRequest request = new UpdateItemRequest
				{
					TableName = UserTableName,
					Key = new Dictionary<string, AttributeValue>
					{
						{
							"UniqueId",
							new AttributeValue
							{
								S = UniqueId
							}
						}
					},
					UpdateExpression = "SET #a = :a, #b = :b, #c = :c, #d = :d",
					ExpressionAttributeNames = new Dictionary<string, string>
					{
						{
							"#a",
							"TicketBalance"
						},
						{
							"#b",
							"SpentTickets"
						},
						{
							"#c",
							"UnlockAvtarId"
						},
						{
							"#d",
							"UnlockBackgroundId"
						}
					},
					ExpressionAttributeValues = new Dictionary<string, AttributeValue>
					{
						{
							":a",
							new AttributeValue
							{
								N = UserProfile.Instance.userData.TicketBalance.ToString()
							}
						},
						{
							":b",
							new AttributeValue
							{
								N = UserProfile.Instance.userData.SpentTickets.ToString()
							}
						},
						{
							":c",
							new AttributeValue
							{
								S = UserProfile.Instance.userData.UnlockAvtarId
							}
						},
						{
							":d",
							new AttributeValue
							{
								S = UserProfile.Instance.userData.UnlockBackgroundId
							}
						}
					}
				};
				// Fire-and-forget: the callback only inspects the exception, so in release builds
				// a failed write goes unreported and is never retried, and the local values stay
				// as they are.
				_client.UpdateItemAsync(request, delegate (AmazonServiceResult<UpdateItemRequest, UpdateItemResponse> result)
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
				// CheckForLocalUser runs as a coroutine on this MonoBehaviour. When its callback
				// reports a non-Local user, the method re-enters and re-reads the PlayerPrefs flag
				// and gameUserType before building the request. If the callback reports Local,
				// nothing is sent.
				StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser(delegate (IpAddressManager.GameUser obj)
				{
					if (obj != IpAddressManager.GameUser.Local)
					{
						UpdateSpentTicketsData();
					}
				}));
			}
		}
	}

	/// <summary>
	/// Sends only UserNickName, as a string attribute, with the same gate, key and Local-user retry
	/// as the ticket update.
	/// </summary>
	public void UpdateNickNameData()
	{
		if (PlayerPrefs.GetInt("IsDataInserted", 0) == 1)
		{
			if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
			{
				UpdateItemRequest request = new UpdateItemRequest
				{
					TableName = UserTableName,
					Key = new Dictionary<string, AttributeValue>
					{
						{
							"UniqueId",
							new AttributeValue
							{
								S = UniqueId
							}
						}
					},
					UpdateExpression = "SET #a = :a",
					ExpressionAttributeNames = new Dictionary<string, string>
					{
						{
							"#a",
							"UserNickName"
						}
					},
					ExpressionAttributeValues = new Dictionary<string, AttributeValue>
					{
						{
							":a",
							new AttributeValue
							{
								S = UserProfile.Instance.userData.UserNickName
							}
						}
					}
				};
				_client.UpdateItemAsync(request, delegate (AmazonServiceResult<UpdateItemRequest, UpdateItemResponse> result)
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
				StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser(delegate (IpAddressManager.GameUser obj)
				{
					if (obj != IpAddressManager.GameUser.Local)
					{
						UpdateNickNameData();
					}
				}));
			}
		}
	}

	/// <summary>
	/// Stores UpdatedDateTime as the string already held in userData; no formatting or clock
	/// reading happens here, so the caller must set the value before calling.
	/// </summary>
	public void UpdateVersionUpdateDateTimeData()
	{
		if (PlayerPrefs.GetInt("IsDataInserted", 0) == 1)
		{
			if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
			{
				UpdateItemRequest request = new UpdateItemRequest
				{
					TableName = UserTableName,
					Key = new Dictionary<string, AttributeValue>
					{
						{
							"UniqueId",
							new AttributeValue
							{
								S = UniqueId
							}
						}
					},
					UpdateExpression = "SET #a = :a",
					ExpressionAttributeNames = new Dictionary<string, string>
					{
						{
							"#a",
							"UpdatedDateTime"
						}
					},
					ExpressionAttributeValues = new Dictionary<string, AttributeValue>
					{
						{
							":a",
							new AttributeValue
							{
								S = UserProfile.Instance.userData.UpdatedDateTime
							}
						}
					}
				};
				_client.UpdateItemAsync(request, delegate (AmazonServiceResult<UpdateItemRequest, UpdateItemResponse> result)
				{
					if (result.Exception != null)
					{
						if (Debug.isDebugBuild)
						{
							Debug.Log("UpdateVersionUpdateDateTimeData Exception: " + result.Exception.Message);
						}
					}
				});
			}
			else
			{
				StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser(delegate (IpAddressManager.GameUser obj)
				{
					if (obj != IpAddressManager.GameUser.Local)
					{
						UpdateVersionUpdateDateTimeData();
					}
				}));
			}
		}
	}

	/// <summary>
	/// CompletedAchievementIds is written as one string attribute, not a DynamoDB list, so the
	/// whole value replaces what the row held.
	/// </summary>
	public void UpdateCompletedAchievementData()
	{
		if (PlayerPrefs.GetInt("IsDataInserted", 0) == 1)
		{
			if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
			{
				UpdateItemRequest request = new UpdateItemRequest
				{
					TableName = UserTableName,
					Key = new Dictionary<string, AttributeValue>
					{
						{
							"UniqueId",
							new AttributeValue
							{
								S = UniqueId
							}
						}
					},
					UpdateExpression = "SET #a = :a",
					ExpressionAttributeNames = new Dictionary<string, string>
					{
						{
							"#a",
							"CompletedAchievementIds"
						}
					},
					ExpressionAttributeValues = new Dictionary<string, AttributeValue>
					{
						{
							":a",
							new AttributeValue
							{
								S = UserProfile.Instance.userData.CompletedAchievementIds
							}
						}
					}
				};
				_client.UpdateItemAsync(request, delegate (AmazonServiceResult<UpdateItemRequest, UpdateItemResponse> result)
				{
					if (result.Exception != null)
					{
						if (Debug.isDebugBuild)
						{
							Debug.Log("UpdateCompletedAchievementData Exception: " + result.Exception.Message);
						}
					}
				});
			}
			else
			{
				StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser(delegate (IpAddressManager.GameUser obj)
				{
					if (obj != IpAddressManager.GameUser.Local)
					{
						UpdateCompletedAchievementData();
					}
				}));
			}
		}
	}

	/// <summary>
	/// AvtarId goes out as a number attribute built from ToString, unlike the unlock id fields,
	/// which are strings.
	/// </summary>
	public void UpdateAvtarData()
	{
		if (PlayerPrefs.GetInt("IsDataInserted", 0) == 1)
		{
			if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
			{
				UpdateItemRequest request = new UpdateItemRequest
				{
					TableName = UserTableName,
					Key = new Dictionary<string, AttributeValue>
					{
						{
							"UniqueId",
							new AttributeValue
							{
								S = UniqueId
							}
						}
					},
					UpdateExpression = "SET #a = :a",
					ExpressionAttributeNames = new Dictionary<string, string>
					{
						{
							"#a",
							"AvtarId"
						}
					},
					ExpressionAttributeValues = new Dictionary<string, AttributeValue>
					{
						{
							":a",
							new AttributeValue
							{
								N = UserProfile.Instance.userData.AvtarId.ToString()
							}
						}
					}
				};
				_client.UpdateItemAsync(request, delegate (AmazonServiceResult<UpdateItemRequest, UpdateItemResponse> result)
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
				StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser(delegate (IpAddressManager.GameUser obj)
				{
					if (obj != IpAddressManager.GameUser.Local)
					{
						UpdateAvtarData();
					}
				}));
			}
		}
	}

	/// <summary>
	/// Writes the AI-match counter and nine piece-mode match counters in one request.
	/// </summary>
	public void UpdatePlayerPlayData()
	{
		if (PlayerPrefs.GetInt("IsDataInserted", 0) == 1)
		{
			if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
			{
				UpdateItemRequest request = new UpdateItemRequest
				{
					TableName = UserTableName,
					Key = new Dictionary<string, AttributeValue>
					{
						{
							"UniqueId",
							new AttributeValue
							{
								S = UniqueId
							}
						}
					},
					UpdateExpression = "SET #a = :a, #b = :b, #c = :c, #d = :d, #e = :e, #f = :f, #g = :g, #h = :h, #i = :i, #j = :j",
					ExpressionAttributeNames = new Dictionary<string, string>
					{
						{
							"#a",
							"UserPlayedAgainestAIPlayer"
						},
						{
							"#b",
							"_24PieceNormalMatchPlayedCount"
						},
						{
							"#c",
							"_35PieceNormalMatchPlayedCount"
						},
						{
							"#d",
							"_70PieceNormalMatchPlayedCount"
						},
						{
							"#e",
							"_140PieceNormalMatchPlayedCount"
						},
						{
							"#f",
							"_176PieceNormalMatchPlayedCount"
						},
						{
							"#g",
							"_35PieceRotateMatchPlayedCount"
						},
						{
							"#h",
							"_70PieceRotateMatchPlayedCount"
						},
						{
							"#i",
							"_140PieceRotateMatchPlayedCount"
						},
						{
							"#j",
							"_176PieceRotateMatchPlayedCount"
						}
					},
					ExpressionAttributeValues = new Dictionary<string, AttributeValue>
					{
						{
							":a",
							new AttributeValue
							{
								N = UserProfile.Instance.userData.UserPlayedAgainestAIPlayer.ToString()
							}
						},
						{
							":b",
							new AttributeValue
							{
								N = UserProfile.Instance.userData._24PieceNormalMatchPlayedCount.ToString()
							}
						},
						{
							":c",
							new AttributeValue
							{
								N = UserProfile.Instance.userData._35PieceNormalMatchPlayedCount.ToString()
							}
						},
						{
							":d",
							new AttributeValue
							{
								N = UserProfile.Instance.userData._70PieceNormalMatchPlayedCount.ToString()
							}
						},
						{
							":e",
							new AttributeValue
							{
								N = UserProfile.Instance.userData._140PieceNormalMatchPlayedCount.ToString()
							}
						},
						{
							":f",
							new AttributeValue
							{
								N = UserProfile.Instance.userData._176PieceNormalMatchPlayedCount.ToString()
							}
						},
						{
							":g",
							new AttributeValue
							{
								N = UserProfile.Instance.userData._35PieceRotateMatchPlayedCount.ToString()
							}
						},
						{
							":h",
							new AttributeValue
							{
								N = UserProfile.Instance.userData._70PieceRotateMatchPlayedCount.ToString()
							}
						},
						{
							":i",
							new AttributeValue
							{
								N = UserProfile.Instance.userData._140PieceRotateMatchPlayedCount.ToString()
							}
						},
						{
							":j",
							new AttributeValue
							{
								N = UserProfile.Instance.userData._176PieceRotateMatchPlayedCount.ToString()
							}
						}
					}
				};
				_client.UpdateItemAsync(request, delegate (AmazonServiceResult<UpdateItemRequest, UpdateItemResponse> result)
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
				StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser(delegate (IpAddressManager.GameUser obj)
				{
					if (obj != IpAddressManager.GameUser.Local)
					{
						UpdatePlayerPlayData();
					}
				}));
			}
		}
	}

	/// <summary>
	/// Needs Constants.AWSSync and an internet connection, but unlike the update methods it does
	/// not check IsDataInserted. Paging starts from a fresh QueryRequest with a null start key.
	/// </summary>
	public void GetFriendDetails(string facebookId)
	{
		if (Constants.AWSSync && IsInternetAvailable())
		{
			if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
			{
				GetFriendDetailsHelper(new QueryRequest(), null, facebookId);
				return;
			}
			StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser(delegate (IpAddressManager.GameUser obj)
			{
				if (obj != IpAddressManager.GameUser.Local)
				{
					GetFriendDetails(facebookId);
				}
			}));
		}
	}

	/// <summary>
	/// Queries the FacebookId-index for rows whose FacebookId matches, and hands each returned item
	/// to FillFriendsDetails. The same request object is reused for the next page, with only
	/// ExclusiveStartKey changed.
	/// </summary>
	private void GetFriendDetailsHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string facebookId)
	{
		request.TableName = UserTableName;
		request.IndexName = "FacebookId-index";
		string text = "FacebookId = :v_id";
		Dictionary<string, AttributeValue> dictionary = new Dictionary<string, AttributeValue>();
		dictionary.Add(":v_id", new AttributeValue
		{
			S = facebookId
		});
		request.KeyConditionExpression = text;
		request.ExpressionAttributeValues = dictionary;
		request.ScanIndexForward = false;
		request.ExclusiveStartKey = lastKeyEvaluated;
		// The projection lists the attributes FillFriendsDetails reads. Select must be
		// SPECIFIC_ATTRIBUTES when a ProjectionExpression is given, so the two settings have to
		// change together.
		request.ProjectionExpression = "UniqueId,TimeModeWins,PieceModeWins,TotalPlayedTime,MatchPlayed,UserRank,WinStrike,WinningCoins,FacebookId,PushNotificationId,UserNickName,UserName,AvtarId,CoinBalance,CountryCode";
		request.Select = "SPECIFIC_ATTRIBUTES";
		// A failed page is dropped silently. Profiles from earlier pages remain applied, and no
		// later page is requested.
		_client.QueryAsync(request, delegate (AmazonServiceResult<QueryRequest, QueryResponse> result)
		{
			if (result.Exception == null)
			{
				foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
				{
					FillFriendsDetails(item);
				}
				lastKeyEvaluated = result.Response.LastEvaluatedKey;
				// Recursion stops when LastEvaluatedKey is null or empty, which is how DynamoDB
				// marks the last page.
				if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
				{
					GetFriendDetailsHelper(request, result.Response.LastEvaluatedKey, facebookId);
				}
			}
		});
	}

	/// <summary>
	/// Builds a UserProfileData from one returned item. Keys not listed in the switch are ignored,
	/// and attributes missing from the item keep UserProfileData's defaults.
	/// </summary>
	private void FillFriendsDetails(Dictionary<string, AttributeValue> attributeList)
	{
		UserProfileData userProfileData = new UserProfileData();
		foreach (KeyValuePair<string, AttributeValue> attribute in attributeList)
		{
			AttributeValue value = attribute.Value;
			switch (attribute.Key)
			{
			case "UniqueId":
				userProfileData.UniqueId = value.S;
				break;
			case "UserRank":
				// UserRank, and AvtarId below, pass 1 as the fallback argument to TryParseInt; the
				// counters and balances pass 0.
				userProfileData.UserRank = ExtentionMenthods.TryParseInt(value.N.ToString(), 1);
				break;
			case "TimeModeWins":
				userProfileData.TimeModeWins = ExtentionMenthods.TryParseInt(value.N.ToString(), 0);
				break;
			case "PieceModeWins":
				userProfileData.PieceModeWins = ExtentionMenthods.TryParseInt(value.N.ToString(), 0);
				break;
			case "TotalPlayedTime":
				// TotalPlayedTime is parsed as a float, the only non-integer field read here.
				userProfileData.TotalPlayedTime = ExtentionMenthods.TryParseFloat(value.N.ToString(), 0f);
				break;
			case "MatchPlayed":
				userProfileData.MatchPlayed = ExtentionMenthods.TryParseInt(value.N.ToString(), 0);
				break;
			case "WinStrike":
				userProfileData.WinStrike = ExtentionMenthods.TryParseInt(value.N.ToString(), 0);
				break;
			case "WinningCoins":
				userProfileData.WinningCoins = ExtentionMenthods.TryParseInt(value.N.ToString(), 0);
				break;
			case "FacebookId":
				userProfileData.FacebookId = value.S;
				break;
			case "PushNotificationId":
				userProfileData.PushNotificationId = value.S;
				break;
			case "UserNickName":
				userProfileData.UserNickName = value.S;
				break;
			case "UserName":
				userProfileData.UserName = value.S;
				break;
			case "AvtarId":
				userProfileData.AvtarId = ExtentionMenthods.TryParseInt(value.N.ToString(), 1);
				break;
			case "CoinBalance":
				userProfileData.CoinBalance = ExtentionMenthods.TryParseInt(value.N.ToString(), 0);
				break;
			case "CountryCode":
				userProfileData.CountryCode = value.S;
				break;
			}
		}
		// The friend entry is matched on Id equal to the row's FacebookId. With no match, the
		// built profile is discarded. If several rows share a FacebookId, each one overwrites the
		// same entry, so the last row processed wins.
		int friendIndex = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex((PlayingFriendsData f) => f.Id == userProfileData.FacebookId);
		if (friendIndex > -1)
		{
			Singleton<FacebookManager>.Instance.lstPlayingFriendsData[friendIndex].ProfileData = userProfileData;
		}
	}

	/// <summary>
	/// lstProfileData is cleared before the sync and connectivity checks, so when sync is off or
	/// offline the method returns with an empty list. The Local-user retry calls this method again,
	/// which clears the list once more.
	/// </summary>
	public void CheckIfUserProfileExist(string MeId, string previousFacebookId)
	{
		lstProfileData.Clear();
		if (Constants.AWSSync && IsInternetAvailable())
		{
			if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Local)
			{
				CheckIfUserProfileExistHelper(new QueryRequest(), null, MeId, previousFacebookId);
				return;
			}
			StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser(delegate (IpAddressManager.GameUser obj)
			{
				if (obj != IpAddressManager.GameUser.Local)
				{
					CheckIfUserProfileExist(MeId, previousFacebookId);
				}
			}));
		}
	}

	/// <summary>
	/// No projection is set, so full rows come back, but only five attributes are read from each
	/// row into the list. The branching after the last page decides between uploading, switching
	/// account and loading an existing profile.
	/// </summary>
	private void CheckIfUserProfileExistHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string MeId, string previousFacebookId)
	{
		request.TableName = UserTableName;
		request.IndexName = "FacebookId-index";
		string text = "FacebookId = :v_id";
		Dictionary<string, AttributeValue> dictionary = new Dictionary<string, AttributeValue>();
		dictionary.Add(":v_id", new AttributeValue
		{
			S = MeId
		});
		request.KeyConditionExpression = text;
		request.ExpressionAttributeValues = dictionary;
		request.ScanIndexForward = false;
		request.ExclusiveStartKey = lastKeyEvaluated;
		_client.QueryAsync(request, delegate (AmazonServiceResult<QueryRequest, QueryResponse> result)
		{
			if (result.Exception == null)
			{
				foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
				{
					UserProfileData userProfileData = new UserProfileData();
					foreach (KeyValuePair<string, AttributeValue> attribute in item)
					{
						if (attribute.Key == "UniqueId")
						{
							userProfileData.UniqueId = attribute.Value.S;
						}
						else if (attribute.Key == "UserRank")
						{
							// Here UserRank falls back to 0, unlike the 1 used for friend details.
							userProfileData.UserRank = ExtentionMenthods.TryParseInt(attribute.Value.N, 0);
						}
						else if (attribute.Key == "CoinBalance")
						{
							userProfileData.CoinBalance = ExtentionMenthods.TryParseInt(attribute.Value.N, 0);
						}
						else if (attribute.Key == "TicketBalance")
						{
							userProfileData.TicketBalance = ExtentionMenthods.TryParseInt(attribute.Value.N, 0);
						}
						else if (attribute.Key == "WinningCoins")
						{
							userProfileData.WinningCoins = ExtentionMenthods.TryParseInt(attribute.Value.N, 0);
						}
					}
					lstProfileData.Add(userProfileData);
				}
				// The accumulated list is re-sorted after every page. Order is highest UserRank
				// first, then CoinBalance, TicketBalance and WinningCoins. Two rows of rank 5 with
				// 100 and 300 coins put the 300-coin row at index 0, which later branches use as
				// the account to load.
				lstProfileData = lstProfileData.OrderByDescending((UserProfileData f) => f.UserRank).ThenByDescending((UserProfileData f) => f.CoinBalance).ThenByDescending((UserProfileData f) => f.TicketBalance).ThenByDescending((UserProfileData f) => f.WinningCoins)
					.ToList();
				lastKeyEvaluated = result.Response.LastEvaluatedKey;
				// Branching on the result happens only after the final page, once lstProfileData
				// holds every match.
				if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
				{
					CheckIfUserProfileExistHelper(request, result.Response.LastEvaluatedKey, MeId, previousFacebookId);
				}
				else if (lstProfileData.Count == 0)
				{
					// No row exists for this Facebook id. When the previous id is the default one,
					// the current local profile is uploaded through UpdateUserProfileData. On a
					// first login the user sync is disabled and the success popup is shown.
					if (previousFacebookId == Singleton<FacebookManager>.Instance.defaultId)
					{
						if (PlayerPrefs.GetInt("IsFirstTimeLoggedIn", 0) == 0)
						{
							Singleton<DataManagerScript>.Instance.DisableUserLoginSync(logIn: true);
							StackManager.Instance.SpawnUIScreen("LoginSucessfulPopup", clearStack: false, addToTop: true);
						}
						UpdateUserProfileData(UserProfile.Instance.userData);
						// IsUploadingDataFirstTimeCall limits the discovery reset and image
						// re-read to one run. IsSyncRequesd is set before the download starts.
						if (PlayerPrefs.GetInt("IsUploadingDataFirstTimeCall", 0) == 0)
						{
							PlayerPrefs.SetInt("IsSyncRequesd", 1);
							DestroyDiscoveryScreen();
							DiscoveryScreenManager.Instance.ReadDownloadImageDataAfterSync(isSync: true);
							PlayerPrefs.SetInt("IsUploadingDataFirstTimeCall", 1);
						}
					}
					else if (MeId != previousFacebookId && previousFacebookId != Singleton<FacebookManager>.Instance.defaultId)
					{
						// The Facebook account changed to one with no row. Local data, tournament
						// data and the Cognito id are cleared before user details and images are
						// requested again.
						Singleton<FacebookManager>.Instance.isUserChanged = true;
						ClearAllLocalData(string.Empty);
						Singleton<WeeklyTournamentController>.Instance.ResetWeeklyTournamentData();
						RemoveCognitoId();
						GetUserDetails(UniqueId);
						if (PlayerPrefs.GetInt("IsUploadingDataFirstTimeCall", 0) == 0)
						{
							RemoveDscoveryData();
							PlayerPrefs.SetInt("IsUploadingDataFirstTimeCall", 1);
							PlayerPrefs.SetInt("IsSyncRequesd", 1);
							UserDownloadImageListFromDatabase(UniqueId, isFromLoggedInStatus: false, isFromSync: true);
						}
					}
					// Both no-row paths end here, including when neither branch matched, for
					// example when MeId equals a non-default previous id.
					PlayerPrefs.SetInt("IsFirstTimeLoggedIn", 1);
					Singleton<FacebookManager>.Instance.GetOtherDataAfterVarification();
				}
				else
				{
					// A row exists. For a first login or the same account, the best-ranked row
					// from the sort above is loaded.
					if (previousFacebookId == Singleton<FacebookManager>.Instance.defaultId || previousFacebookId == MeId)
					{
						GetUserDetails(lstProfileData[0].UniqueId);
						// On the first upload call, the chosen UniqueId is stored as
						// UploadImageUniqueId, and its images and event data are fetched once.
						if (PlayerPrefs.GetInt("IsUploadingDataFirstTimeCall", 0) == 0)
						{
							PlayerPrefs.SetString("UploadImageUniqueId", lstProfileData[0].UniqueId);
							PlayerPrefs.SetInt("IsUploadingDataFirstTimeCall", 1);
							PlayerPrefs.SetInt("IsSyncRequesd", 1);
							UserDownloadImageListFromDatabase(lstProfileData[0].UniqueId, isFromLoggedInStatus: true, isFromSync: true);
							GetEventDataOnSync(lstProfileData[0].UniqueId);
						}
					}
					else if (MeId != previousFacebookId && previousFacebookId != Singleton<FacebookManager>.Instance.defaultId)
					{
						// Switching to an account that already has a row clears local data and
						// tournament data, then loads that row. Unlike the no-row switch, this
						// path does not call RemoveCognitoId.
						Singleton<FacebookManager>.Instance.isUserChanged = true;
						ClearAllLocalData(lstProfileData[0].UniqueId);
						Singleton<WeeklyTournamentController>.Instance.ResetWeeklyTournamentData();
						GetUserDetails(lstProfileData[0].UniqueId);
						if (PlayerPrefs.GetInt("IsUploadingDataFirstTimeCall", 0) == 0)
						{
							RemoveDscoveryData();
							PlayerPrefs.SetInt("IsUploadingDataFirstTimeCall", 1);
							PlayerPrefs.SetString("UploadImageUniqueId", lstProfileData[0].UniqueId);
							PlayerPrefs.SetInt("IsSyncRequesd", 1);
							UserDownloadImageListFromDatabase(lstProfileData[0].UniqueId, isFromLoggedInStatus: false, isFromSync: true);
							GetEventDataOnSync(lstProfileData[0].UniqueId);
						}
						PlayerPrefs.SetInt("IsFirstTimeLoggedIn", 1);
					}
					// IsFirstTimeLoggedIn is set on every path with a row, and the remaining
					// Facebook data is fetched afterwards.
					PlayerPrefs.SetInt("IsFirstTimeLoggedIn", 1);
					Singleton<FacebookManager>.Instance.GetOtherDataAfterVarification();
				}
			}
			else
			{
				// As when the profile load fails: no local data is changed, subscribers are notified,
				// the message is kept and the popup shown on the episode screen.
				OnGetUserDataException?.Invoke();
				exceptionFromDateDiff = result.Exception.Message;
				if (EpisodeScreen.instance != null)
				{
					EpisodeScreen.instance.SpawnDateTimePopup();
				}
			}
		});
	}

	/// <summary>
	/// Resets the in-memory UniqueId and its PlayerPrefs copy to empty, then deletes the user,
	/// shop, achievement and app-request data.
	/// </summary>
	public void ClearAllLocalData(string uniqueId = null)
	{
		UniqueId = string.Empty;
		PlayerPrefs.SetString("UserUniqueId", UniqueId);
		UserProfile.Instance.DeleteUserData();
		UserProfile.Instance.DeleteShopData();
		UserProfile.Instance.DeleteAchievementData();
		// ParseDataFiles runs after the deletions. userData is then replaced with a new
		// UserProfileData, so the in-memory profile ends at defaults whatever the parse loaded.
		UserProfile.Instance.ParseDataFiles();
		UserProfile.Instance.userData = new UserProfileData();
		Singleton<FacebookManager>.Instance.DeleteAppRequestData();
	}

	/// <summary>
	/// Deletes the Discovery folder under persistentDataPath and everything in it, if the folder
	/// exists. The discovery screen is destroyed even when there was no folder to delete.
	/// </summary>
	private void RemoveDscoveryData()
	{
		if (Directory.Exists(Application.persistentDataPath + "/Discovery"))
		{
			Directory.Delete(Application.persistentDataPath + "/Discovery", recursive: true);
		}
		DestroyDiscoveryScreen();
	}
}
