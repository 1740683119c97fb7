/*
 * Connects Firebase Cloud Messaging to the friend-challenge and gift flow. Once FirebaseController
 * reports it is initialized, this subscribes to incoming messages and token updates. For each
 * incoming message, the first data value is parsed as JSON and sent either to the gift path or to
 * the challenge path, which opens popups, updates UserProfile and raises the static events.
 * Outgoing challenges, replies and gifts are posted as form fields to a push endpoint by a
 * coroutine. NotificationManagedFlag is set on accepting and cleared after ten seconds or on a
 * decline; while set, further incoming sent or accepted challenges are suppressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Messaging;
using UnityEngine.Networking;
using LannoLin.Controllers;
using Facebook.Unity;

public class Messaging : MonoBehaviour {

	/// <summary>
	/// Set in Awake with no duplicate check, so the last instance to wake wins.
	/// </summary>
	public static Messaging instance;
	public Text txtToken;
	/// <summary>
	/// Raised after the matching popup handler has run, and only for messages that pass the filter
	/// in OnMessageReceived.
	/// </summary>
	public static event Action<ChallengeNotificationData> OnChallengeReceivedEvent;
	public static event Action<ChallengeNotificationData> OnChallengeAcceptedEvent;
	public static event Action<ChallengeNotificationData> OnChallengeDeclinedEvent;

	public static event Action<GiftNotificationData> OnGiftReceivedEvent;

	/// <summary>
	/// True for ten seconds after AcceptChallenge. While it is true, incoming SENT and ACCEPTED
	/// challenges are dropped.
	/// </summary>
	public bool NotificationManagedFlag;
	/// <summary>
	/// Every challenge and gift that reaches its handler is appended to these lists in arrival
	/// order.
	/// </summary>
	public List<ChallengeNotificationData> allChallengeNotifications = new List<ChallengeNotificationData>();
	public List<GiftNotificationData> allGiftNotifications = new List<GiftNotificationData>();

	/// <summary>
	/// The topic subscribed to once Firebase is ready, and editable in the Inspector.
	/// </summary>
	[SerializeField]
	string topic = "default";

	void Awake()
	{
		instance = this;	
	}
	void OnEnable()
	{
		// Messaging handlers are attached only after Firebase signals it is ready, not here.
		FirebaseController.OnFirebaseInitializedEvent += OnFirebaseInitialized;
	}

	void OnDisable ()
	{
		FirebaseController.OnFirebaseInitializedEvent -= OnFirebaseInitialized;

	}

	void OnFirebaseInitialized()
	{
		Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
		Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
		Firebase.Messaging.FirebaseMessaging.SubscribeAsync(topic);
	}

	public virtual void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
	{
		Debug.LogError("exce Push : Notification Message Received.");
		// Messages with no data payload are ignored entirely.
		if(e != null && e.Message != null  && e.Message.Data != null && e.Message.Data.Count > 0)
		{
			var data = string.Empty;
			int i = 0;
			// Only the first entry's value is kept as the JSON payload. The counter makes every
			// later entry do nothing, whatever its key.
			foreach (KeyValuePair<string, string> item in e.Message.Data)
			{
				if(i == 0)
				{
					data =item.Value;
				}

				i = i + 1 ;
			}
			// A literal quoted coinCount key marks a gift payload, so
			// {"coinCount":5,"tickerCount":1} takes the gift path. Anything else is tried as a
			// challenge.
			if(data.Contains("\"coinCount\""))
			{
				OnGiftRewardNotificationReceived(JsonUtility.FromJson<GiftNotificationData>(data));
				return;
			}

			ChallengeNotificationData challengdata = JsonUtility.FromJson<ChallengeNotificationData>(data);

			if(challengdata != null )
			{
				GameObject topScreen = StackManager.Instance.PeekScreen();
				Debug.LogError("exce Push : NotificationManagedFlag Notification Message Received : " + challengdata.challengeType + " : " + NotificationManagedFlag + " : " + (topScreen != null ? topScreen.name : "null"));

				// SENT or ACCEPTED is handled only when no accept window is open and the opponent
				// search screen is not on top. A SENT arriving during the window is dropped, and
				// other types fall through to the DECLINED check.
				if(!NotificationManagedFlag
					&& (challengdata.challengeType == ChallengeType.SENT || challengdata.challengeType == ChallengeType.ACCEPTED)
					&& (topScreen == null || topScreen.name != "opponentFindScreen"))
				{
					OnChallengeNotificationReceived(challengdata);
				}
				else if(challengdata.challengeType == ChallengeType.DECLINED) 
				{
					// A decline is always handled, and it closes any open accept window first.
					OnNotificationManagedStop();
					OnChallengeNotificationReceived(challengdata);
				}

			}
		}
	}

	public virtual void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
	{
		Debug.LogError("exce push : OnTokenReceived Called:  " + token.Token);
		// The token is saved to the profile and written through UpdateUserDataInXml. SendChallenge
		// later sends this same value as the reply address in outgoing challenges.
		UserProfile.Instance.userData.PushNotificationId = token.Token;
		UserProfile.Instance.UpdateUserDataInXml(AWSUpdateProfile.All);
		// The token goes to uninstall tracking only when that manager exists and is enabled.
		if(appsFlyerManager.instance != null && appsFlyerManager.instance.EnableAppsflyer)
		{
			AppsFlyer.updateServerUninstallToken(token.Token);
			
		}
	}


	public void OnDestroy()
	{
		// These remove the handlers that OnFirebaseInitialized attached.
		Firebase.Messaging.FirebaseMessaging.MessageReceived -= OnMessageReceived;
		Firebase.Messaging.FirebaseMessaging.TokenReceived -= OnTokenReceived;
	}

	IEnumerator SendPushNotification(NotificationInfo info, ChallengeNotificationData data)
	{
		// Nothing is sent when info is null or has no token.
		if (info != null &&  !string.IsNullOrEmpty(info.pushToken))
		{
			WWWForm form = new WWWForm();
			form.AddField("to",info.pushToken);
			form.AddField("title",info.title);
			form.AddField("body",info.message);
			// The payload travels as JSON in the data field. On the receiving side,
			// OnMessageReceived reads it back from the message data.
			form.AddField("data", JsonUtility.ToJson(data));

			using (UnityWebRequest www = UnityWebRequest.Post("https://push.puzzlegame.example/api/notification.php", form))
			{
				yield return www.SendWebRequest();
				// A non-empty error string also counts as a failure here. Failures are only
				// logged, with no retry and nothing reported to the caller.
				if (www.isNetworkError || www.isHttpError || !string.IsNullOrEmpty(www.error))
				{
					Debug.LogErrorFormat("exce Push : www.error : " + www.error);
				}
				else
				{
					Debug.LogError("exce Push : Form upload complete!"+www.responseCode);
				}
			}
		}
	}

	public void SendChallenge(string opponentPushToken)
	{
		// This builds the invitation text from the current puzzleSelect and puzzleMode. It then
		// sends a SENT challenge carrying this user's ID and own push token, so the opponent can
		// reply.
		Debug.LogError("exce Push : SendChallenge called : " + opponentPushToken + " : " + DataManagerScript.Instance.puzzleMode + " : " + PhotonSingleton<GameController>.Instance.TotalPuzzles);
			
		string Episodename="";
		// Each puzzle count maps to a localized tier name inserted at ### in txtChallengedYou. 24
		// ignores the mode; the others choose by whether the mode is 0, so 70 with mode 1 gives
		// txt_grandmaster. Any other value leaves the text empty, and the message becomes the user
		// name followed by a space.
		switch(DataManagerScript.Instance.puzzleSelect)
		{
			case  24 :
					Episodename=LocaleManager.Instance.GetFormattedTextFromID("txtChallengedYou", new TextFormation("###", LocaleManager.Instance.GetTextFromID("txt_beginner")));
					break;
			case  35 :
				if( DataManagerScript.Instance.puzzleMode==0)
				{
					Episodename=LocaleManager.Instance.GetFormattedTextFromID("txtChallengedYou", new TextFormation("###", LocaleManager.Instance.GetTextFromID("txt_trainee")));
				}
				else
				{
					Episodename=LocaleManager.Instance.GetFormattedTextFromID("txtChallengedYou", new TextFormation("###", LocaleManager.Instance.GetTextFromID("txt_master")));
				}
					break;
			case  70 :
				if( DataManagerScript.Instance.puzzleMode==0)
				{
					Episodename=LocaleManager.Instance.GetFormattedTextFromID("txtChallengedYou", new TextFormation("###", LocaleManager.Instance.GetTextFromID("txt_scholar")));
				}
				else
				{
					Episodename=LocaleManager.Instance.GetFormattedTextFromID("txtChallengedYou", new TextFormation("###", LocaleManager.Instance.GetTextFromID("txt_grandmaster")));
				}
				break;
			case  140 :
				if( DataManagerScript.Instance.puzzleMode==0)
				{
					Episodename=LocaleManager.Instance.GetFormattedTextFromID("txtChallengedYou", new TextFormation("###", LocaleManager.Instance.GetTextFromID("txt_professional")));
				}
				else
				{
					Episodename=LocaleManager.Instance.GetFormattedTextFromID("txtChallengedYou", new TextFormation("###", LocaleManager.Instance.GetTextFromID("txt_champions")));
				}
				break;
			case  176 :
				if( DataManagerScript.Instance.puzzleMode==0)
				{
					Episodename=LocaleManager.Instance.GetFormattedTextFromID("txtChallengedYou", new TextFormation("###", LocaleManager.Instance.GetTextFromID("txt_expert")));
				}
				else
				{
					Episodename=LocaleManager.Instance.GetFormattedTextFromID("txtChallengedYou", new TextFormation("###", LocaleManager.Instance.GetTextFromID("txt_superStar")));
				}
				break;
		}

		string message = UserProfile.Instance.userData.UserName + " " + Episodename;

		NotificationInfo info = new NotificationInfo(opponentPushToken, "Jigsaw Puzzle",message);
		// The puzzle choice is included so the receiver's popup can show and start the same
		// puzzle.
		ChallengeNotificationData data = new ChallengeNotificationData(ChallengeType.SENT, UserProfile.Instance.userData.FacebookId,UserProfile.Instance.userData.PushNotificationId, DataManagerScript.Instance.puzzleSelect,DataManagerScript.Instance.puzzleMode);
		StartCoroutine(SendPushNotification(info, data));
	}

	public void AcceptChallenge(string opponentPushToken)
	{
		// This opens a ten-second window in which incoming SENT and ACCEPTED messages are ignored.
		// Stopping first restarts the timer if a window is already running. The name-based form is
		// used because StopCoroutine by name only stops coroutines that were started by name.
		NotificationManagedFlag = true;
		StopCoroutine("OnNotificationManaged");
		StartCoroutine("OnNotificationManaged");

		NotificationInfo info = new NotificationInfo(opponentPushToken, "Jigsaw Puzzle","Challenge Accepted");
		ChallengeNotificationData data = new ChallengeNotificationData(ChallengeType.ACCEPTED, UserProfile.Instance.userData.FacebookId,UserProfile.Instance.userData.PushNotificationId);
		StartCoroutine(SendPushNotification(info, data));
	}

	public void DeclineChallenge(string opponentPushToken)
	{
		// The accept window is cleared at once, before the decline is sent.
		NotificationManagedFlag = false;
		OnNotificationManagedStop();
		NotificationInfo info = new NotificationInfo(opponentPushToken, "Jigsaw Puzzle","Challenge Declined");
		ChallengeNotificationData data = new ChallengeNotificationData(ChallengeType.DECLINED, UserProfile.Instance.userData.FacebookId,UserProfile.Instance.userData.PushNotificationId);
		StartCoroutine(SendPushNotification(info, data));
	}

	/// <summary>
	/// Posts gift data with the same form fields as the challenge version. info must be non-null,
	/// because its fields are read before the request is built.
	/// </summary>
	public IEnumerator SendPushNotification(NotificationInfo info, GiftNotificationData data)
	{
		WWWForm form = new WWWForm();
		form.AddField("to",info.pushToken);
		form.AddField("title",info.title);
		form.AddField("body",info.message);
		form.AddField("data", JsonUtility.ToJson(data));

		using (UnityWebRequest www = UnityWebRequest.Post("https://push.puzzlegame.example/api/notification.php", form))
		{
			yield return www.SendWebRequest();
			// Only network and HTTP errors count as failure here, and both outcomes are only
			// logged.
			if (www.isNetworkError || www.isHttpError)
			{
				Debug.LogErrorFormat("exce Push : www.error : " + www.error);
			}
			else
			{
				Debug.LogError("exce Push : Form upload complete!"+www.responseCode);
			}
		}

	}


	/// <summary>
	/// Ends the accept window early. With no window running, it only clears the flag.
	/// </summary>
	public void OnNotificationManagedStop()
	{
		Debug.LogError("exce Push : OnNotificationManagedStop");
		StopCoroutine("OnNotificationManaged");
		NotificationManagedFlag = false;
	}
	/// <summary>
	/// Started by name from AcceptChallenge. After ten seconds it reopens handling of incoming
	/// challenges.
	/// </summary>
	public IEnumerator OnNotificationManaged()
	{
		yield return new WaitForSeconds(10);
		Debug.LogError("exce Push : OnNotificationManaged");
		NotificationManagedFlag = false;
	}

	/// <summary>
	/// These overloads only post the given payload and leave NotificationManagedFlag untouched,
	/// unlike the token-only versions above.
	/// </summary>
	public void SendChallenge(NotificationInfo info, ChallengeNotificationData data)
	{
		StartCoroutine(SendPushNotification(info, data));
	}

	public void AcceptChallenge(NotificationInfo info, ChallengeNotificationData data)
	{
		StartCoroutine(SendPushNotification(info, data));
	}

	public void DeclineChallenge(NotificationInfo info, ChallengeNotificationData data)
	{
		StartCoroutine(SendPushNotification(info, data));
	}

	public void SendGift(NotificationInfo info, GiftNotificationData data)
	{
		StartCoroutine(SendPushNotification(info, data));
	}

	/// <summary>
	/// Records the challenge, runs the matching popup handler, then raises the matching static
	/// event. A type other than these three is recorded but triggers nothing.
	/// </summary>
	void OnChallengeNotificationReceived(ChallengeNotificationData data)
	{
		Debug.LogError("exce Push : OnChallengeNotificationReceived : " + data.challengeType + " : " + data.fbID + " : " + data.pushToken +" ; " + data.puzzleSelect + " : " + data.puzzleMode);
		allChallengeNotifications.Add(data);
		if(data.challengeType == ChallengeType.SENT)
		{
			OnChallengeReceived(data);
			if(OnChallengeReceivedEvent != null)
			{
				OnChallengeReceivedEvent(data);
			}
		}
		else if(data.challengeType == ChallengeType.ACCEPTED)
		{
			OnChallengeAccepted(data);
			if(OnChallengeAcceptedEvent != null)
			{
				OnChallengeAcceptedEvent(data);
			}
		}
		else if(data.challengeType == ChallengeType.DECLINED)
		{
			OnChallengeDeclined(data);
			if(OnChallengeDeclinedEvent != null)
			{
				OnChallengeDeclinedEvent(data);
			}
		}
	}

	void OnGiftRewardNotificationReceived(GiftNotificationData data)
	{
		// Gifts are recorded and announced through the event only, with no popup opened here.
		allGiftNotifications.Add(data);
		if(OnGiftReceivedEvent != null)
		{
			OnGiftReceivedEvent(data);
		}
	}

	void OnChallengeReceived(ChallengeNotificationData data)
	{
		// The receiver of an invitation becomes master. The opponent's token and ID are stored so
		// that AcceptChallenge or DeclineChallenge can reply.
		UserProfile.Instance.friendsIsMaster = true;

		Debug.LogError("exce Push : Challenge Received. : " + NotificationManagedFlag + " : " + data.challengeType + " : " + data.pushToken + " : " + data.fbID + " : " + data.puzzleSelect + " : "+ data.puzzleMode);
		UserProfile.Instance.opponentPushToken = data.pushToken;
		UserProfile.Instance.friendsFBID = data.fbID;
		// The popup gets the sender ID and puzzle choice, then sits under the UI canvas with unit
		// scale, zero size offset and zero anchored position.
		GameObject obj = (GameObject)Instantiate(Resources.Load("NotificationPopup_1"));
		NotificationPopUp_1 popUp = obj.GetComponent<NotificationPopUp_1>();
		popUp.fbID = data.fbID;
		popUp.puzzleSelect = data.puzzleSelect;
		popUp.puzzleMode = data.puzzleMode;
		obj.name = "NotificationPopup_1";
		obj.transform.SetParent(StackManager.Instance.UICanvas.transform);
		obj.transform.localScale = Vector3.one;
		obj.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
		obj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
	}
	void OnChallengeAccepted(ChallengeNotificationData data)
	{
		// The sender must be in the playing-friends list. If not, playingFriendsData becomes null
		// and neither the match nor the popup starts.
		UserProfile.Instance.playingFriendsData = FacebookManager.Instance.lstPlayingFriendsData.Find(o=>o.Id==data.fbID);
		if(UserProfile.Instance.playingFriendsData != null)
		{
			UserProfile.Instance.friendsFBID = data.fbID;
			UserProfile.Instance.friendsIsMaster = false;
			// The accepting player's side is not master, and the match flow starts after a
			// one-second delay.
			onPlayWithFriends(1f);
			GameObject obj = (GameObject)Instantiate(Resources.Load("NotificationPopup_2"));
			obj.name = "NotificationPopup_2";
			obj.transform.SetParent(StackManager.Instance.UICanvas.transform);
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
			obj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		}
	}

	void OnChallengeDeclined(ChallengeNotificationData data)
	{
		// As with acceptance, the decline popup appears only when the sender is a known playing
		// friend, and playingFriendsData is overwritten either way.
		UserProfile.Instance.playingFriendsData = FacebookManager.Instance.lstPlayingFriendsData.Find(o=>o.Id==data.fbID);
		if(UserProfile.Instance.playingFriendsData != null)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("NotificationPopup_4"));
			obj.name = "NotificationPopup_4";
			obj.transform.SetParent(StackManager.Instance.UICanvas.transform);
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
			obj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		}
	}

	public void onPlayWithFriends(float delay = 0)
    {
		Debug.LogError("exce Push : NotificationManagedFlag onPlayWithFriends : " + NotificationManagedFlag + " : " + delay);
        StartCoroutine(callPlayWithFriends(delay));
    }

	/// <summary>
	/// A zero delay skips the first wait. The coroutine clears the rematch flag, marks a friends
	/// match, tears down the other screens and waits half a second. It then spawns the opponent
	/// search screen, the same screen whose presence on top makes OnMessageReceived ignore SENT and
	/// ACCEPTED.
	/// </summary>
	IEnumerator callPlayWithFriends(float delay = 0)
	{
		if(delay != 0)
		{
			yield return new WaitForSeconds(delay);
		}
		PhotonSingleton<GameController>.Instance.doRematch = false;
		UserProfile.Instance.playWithFriends = true;
		EpisodeScreen.instance.DestroyOtherScreen();
		yield return new WaitForSeconds(0.5f);
		StackManager.Instance.SpawnUIScreen("opponentFindScreen", false, true);

	
	}
}
