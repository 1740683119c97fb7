/*
 * Builds the in-game background picker as copies of a template tile, and wires each tile's click
 * to apply that background, buy it, or offer more currency. On each enable, SetBGData rebuilds the
 * shared backgroundDetails list from the profile in a fixed display order. Then, only while the
 * template's parent holds no other child, it instantiates one tile per non-VIP entry. Each tile's
 * name carries its background id, and every click handler parses that id back and looks the entry
 * up in backgroundDetails by id. Purchases change the entry flags, the profile's unlock string,
 * the currency balances and the selection saved in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using LannoLin.Controllers;

public class GamePlayBGManager : MonoBehaviour
{
	/// <summary>
	/// Tile template whose parent is the container for every generated tile; each copy is made from
	/// it and placed beside it under the same parent.
	/// </summary>
	public GameObject backgroundTemplate;
	/// <summary>
	/// Shared by SetBGData and all click closures. It is emptied and refilled on every enable, so
	/// closures look entries up by id rather than by a captured loop index.
	/// </summary>
	private List<GamePlayBackgroundDetails> backgroundDetails = new List<GamePlayBackgroundDetails> ();

	/// <summary>
	/// Runs each time the object becomes active, so the ordering and any new tiles reflect the
	/// current profile and subscription state.
	/// </summary>
	void OnEnable(){
		SetBGData ();
	}

	/// <summary>
	/// Groups the profile backgrounds for display, builds missing tiles once, and notifies the
	/// settings button manager last.
	/// </summary>
	private void SetBGData(){
		List<GamePlayBackgroundDetails> subscrBG = new List<GamePlayBackgroundDetails>();

		List<GamePlayBackgroundDetails> unlockedBG = new List<GamePlayBackgroundDetails>();

		List<GamePlayBackgroundDetails> BGCoin = new List<GamePlayBackgroundDetails>();
		List<GamePlayBackgroundDetails> BGTicket = new List<GamePlayBackgroundDetails>();

		backgroundDetails.Clear ();
		// Copies the profile list so the profile's own order stays untouched while this list is
		// regrouped. The entries are a class type (the handlers assign to their fields through the
		// list indexer), so flag changes made later land on the profile's objects too.
		backgroundDetails.AddRange (UserProfile.Instance.BGDetails);

		// Each entry lands in at most one group. Locked VIP entries, and locked entries whose
		// currency is neither "coins" nor "tickets", fall into none and are dropped from the list.
		for(int i=0;i<UserProfile.Instance.BGDetails.Count;i++){

			if (backgroundDetails[i].isBackgroundVIP && backgroundDetails[i].isBackgroundUnlocked) {
				subscrBG.Add (backgroundDetails [i]);
			}

			if (backgroundDetails[i].isBackgroundUnlocked && !backgroundDetails[i].isBackgroundVIP) {
				unlockedBG.Add (backgroundDetails [i]);
			}

			if (backgroundDetails [i].currencyToPurchaseBackground == "coins" && !backgroundDetails[i].isBackgroundUnlocked && !backgroundDetails[i].isBackgroundVIP) {
				BGCoin.Add (backgroundDetails [i]);
			}
			if (backgroundDetails [i].currencyToPurchaseBackground == "tickets" && !backgroundDetails[i].isBackgroundUnlocked && !backgroundDetails[i].isBackgroundVIP) {
				BGTicket.Add (backgroundDetails [i]);
			}
		}
		// Ascending by cost, e.g. costs 500, 100, 250 become 100, 250, 500, so the cheapest locked
		// items come first within each currency.
		BGCoin.Sort(delegate(GamePlayBackgroundDetails p1, GamePlayBackgroundDetails p2) { return p1.backgroundPurchaseCost.CompareTo(p2.backgroundPurchaseCost); });
		BGTicket.Sort(delegate(GamePlayBackgroundDetails p1, GamePlayBackgroundDetails p2) { return p1.backgroundPurchaseCost.CompareTo(p2.backgroundPurchaseCost); });

		backgroundDetails.Clear ();

		// Unlocked VIP backgrounds are kept only while a subscription is available. The final
		// order is VIP, unlocked, coin-priced, then ticket-priced.
		if (SubscriptionController.Instance.isSubscriptionAvailable) {

			backgroundDetails.AddRange (subscrBG);
		}


		backgroundDetails.AddRange (unlockedBG);

		backgroundDetails.AddRange (BGCoin);

		backgroundDetails.AddRange (BGTicket);

		// Tiles are generated only when the template is the parent's sole child, which holds on
		// the first enable. Later enables just reorder backgroundDetails and leave the existing
		// tiles as they are.
		if (backgroundTemplate.transform.parent.childCount == 1) {
			
			for (int i = 0; i < backgroundDetails.Count; i++) {

				// VIP entries never get a tile. A position is also skipped if a child named "bg"
				// plus its 1-based position already exists.
				if (!backgroundDetails [i].isBackgroundVIP && backgroundTemplate.transform.parent.Find ("bg" + (i + 1)) == null) {
					GameObject bgContent = Instantiate (backgroundTemplate);
					// Passing false keeps the template's local layout values instead of preserving
					// world position; the scale is then reset to one.
					bgContent.transform.SetParent (backgroundTemplate.transform.parent, false);
					bgContent.transform.localScale = Vector3.one;

					// The sprite is swapped only when a resource exists at Backgrounds/bg plus the
					// id converted by TryParseInt(1); otherwise the template's image stays.
					if (Resources.Load ("Backgrounds/bg" + backgroundDetails [i].backgroundId.TryParseInt (1)) != null) {
						bgContent.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Backgrounds/bg" + backgroundDetails [i].backgroundId.TryParseInt (1));
					}

					// The border_a child marks the background that is currently in use.
					if (backgroundDetails [i].isBackgroundInUse) {
						bgContent.transform.Find ("border_a").gameObject.SetActive (true);
					} else {
						bgContent.transform.Find ("border_a").gameObject.SetActive (false);
					}

					// The buy button is hidden for free, unlocked or in-use entries; otherwise it
					// keeps the template's state.
					if (backgroundDetails [i].isBackgroundFree || backgroundDetails [i].isBackgroundUnlocked || backgroundDetails [i].isBackgroundInUse) {
						bgContent.transform.Find ("btn-buy").gameObject.SetActive (false);
					}


					// Locked entries get a currency-specific handler. A currency string other than
					// "coins" or "tickets" leaves the tile with no click listener at all.
					if (backgroundDetails [i].isBackgroundUnlocked == false) {

						switch (backgroundDetails [i].currencyToPurchaseBackground) {
						case "coins":
							{
								bgContent.transform.Find ("btn-buy/img-coins").gameObject.SetActive (true);
								bgContent.transform.Find ("btn-buy/img-tickets").gameObject.SetActive (false);

								bgContent.transform.Find ("btn-buy/txt-costValue").GetComponent<Text> ().text = backgroundDetails [i].backgroundPurchaseCost.ToString ();

								// On click, the handler stops any running hint, plays the tap
								// sound, then resolves the entry from the id in the tile's name.
								bgContent.GetComponent<Button> ().onClick.AddListener (() => {

									if (GamePlay.Instance.isHelpShow == true) {
										GamePlay.Instance.isHelpShow = false;
										GamePlay.Instance.StopHint ();
									}
									UIAudioController.Instance.OnButtonTap(); 


									// The name is set to bg_<id> at the end of tile creation,
									// before any click can occur, so splitting on '_' gives the
									// id; e.g. bg_7 yields 7.
									int bgID = int.Parse (bgContent.name.Split ('_') [1]);

									int indx = backgroundDetails.FindIndex (o => o.backgroundId.TryParseInt (0) == bgID);

									Debug.LogError ("BG :: " + backgroundDetails [indx].backgroundTitle+" :: "+indx) ;

									if (indx != -1) {

										// With enough coins the background is applied first, and
										// the purchase steps below run only if it is still locked.
										// An unlocked entry with too few coins falls through to
										// the last branch and is simply applied.
										if (UserProfile.CoinBalance >= (int)backgroundDetails [indx].backgroundPurchaseCost) {

											// The choice is saved to PlayerPrefs and then read
											// back to apply it, so the applied value always
											// matches what is stored.
											PlayerPrefs.SetString ("GamePlayBackGround", "bg_" + bgID);
											GamePlay.Instance.manageGameplayBackGround (PlayerPrefs.GetString ("GamePlayBackGround", "bg_1"));

											bgContent.transform.Find ("btn-buy").gameObject.SetActive (false);

											// Clears the in-use flag and border on every tile
											// except this one and the template, so only this tile
											// stays marked.
											foreach (Transform t in bgContent.transform.parent) {
												if (t != bgContent && t != backgroundTemplate.transform) {
													backgroundDetails [backgroundDetails.FindIndex (o => o.backgroundId.TryParseInt (0) == int.Parse (t.name.Split ('_') [1]))].isBackgroundInUse = false;
													t.transform.Find ("border_a").gameObject.SetActive (false);
												}
											}

											backgroundDetails [indx].isBackgroundInUse = true;
											bgContent.transform.Find ("border_a").gameObject.SetActive (true);

											// Purchase path: achievement 62 advances and
											// mode-specific feedback shows. Then the entry is
											// unlocked, recorded in the profile, paid for, logged
											// and synced.
											if (backgroundDetails [indx].isBackgroundUnlocked == false) {

												UserProfile.Instance.UpdateAchievementsProgress (62);

												if (DataManagerScript.Instance.thisGameMode == GameMode.PieceBase) {
													// Instantiate gives the copy a "(Clone)" suffix.
													// Renaming it lets this Find spot an existing
													// notification and avoid stacking a second one.
													if (GameObject.Find ("NotEnougCurrencyhNotification") == null) {
														GameObject noti = (GameObject)Instantiate (Resources.Load ("NotEnougCurrencyhNotification"));
														noti.name = "NotEnougCurrencyhNotification";
														noti.transform.SetParent (StackManager.Instance.UICanvas.transform);
														noti.transform.localScale = Vector3.one;
														noti.GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
														noti.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
														noti.GetComponent<NotEnougCurrencyhNotification> ().isFromPurchase = true;
													}
													
												} else {
													// Outside PieceBase mode, a success popup shows the
													// background's localized title and the tile's
													// sprite, with its canvas at sortingOrder 10.
													UserProfile.Instance.UpdateAchievementsProgress (21);

													GameObject popup = StackManager.Instance.SpawnUIScreen("Purchase-Successful-Common", false, 0.0f, true);
													popup.GetComponent<PurchaseSuccessfulCommon> ().titleToSet = LocaleManager.Instance.GetTextFromID ("txt_bgTitle" + backgroundDetails [indx].backgroundId.TryParseInt (1));
													popup.GetComponent<PurchaseSuccessfulCommon> ().imageToSet = bgContent.GetComponent<Image> ().sprite;
													popup.GetComponent<PurchaseSuccessfulCommon> ().currencyToPurchase = "backgroundGP";
													popup.GetComponent<PurchaseSuccessfulCommon> ().avtContent = bgContent;
													popup.GetComponent<Canvas> ().sortingOrder = 10;

													// On extra-tall screens, the popup's own scale
													// animation component is removed and replaced by a
													// short tween. The tween scales to 0.55 in
													// LandscapeLeft and 0.82 otherwise, over 0.1 s after
													// a 0.1 s delay.
													if (OrientationDetector.Instance.isExtraTallResolutionDetected) { 
														Transform mainCont = popup.transform.Find ("MainContent");
														mainCont.GetComponent<iPhonex_ScaleTwoSide> ().enabled = true;
														Destroy (mainCont.GetComponent<ScaleGameObjectAnim> ());
														if (OrientationDetector.Instance.currentOrientation == ScreenOrientation.LandscapeLeft) {
															mainCont.DOScale (new Vector3 (0.55f, 0.55f, 0.55f), 0.1f).SetDelay (0.1f);
														} else {
															mainCont.DOScale (new Vector3 (0.82f, 0.82f, 0.82f), 0.1f).SetDelay (0.1f);
														}
													};
												}

												// The unlocked flag is set before the unlock string
												// is updated and the coins are deducted.
												backgroundDetails [indx].isBackgroundUnlocked = true;

												// UnlockBackgroundId is an underscore-joined list.
												// The converted id is appended only when the raw id
												// string is not already one of its parts, so a
												// repeat purchase adds nothing.
												if(!UserProfile.Instance.userData.UnlockBackgroundId.Split('_').ToList().Contains(backgroundDetails[indx].backgroundId)){
													UserProfile.Instance.userData.UnlockBackgroundId = UserProfile.Instance.userData.UnlockBackgroundId+"_"+backgroundDetails[indx].backgroundId.TryParseInt(1);
												}

												// Coin deduction comes first, then the analytics
												// log, then the profile sync tagged SpentCoins.
												UserProfile.DeductCoins ((int)backgroundDetails [indx].backgroundPurchaseCost);

												LogEventsManager.Instance.Log_Spent_currancy (VirtualItem.Background, VirtualCurrency.Coin, (int)backgroundDetails [indx].backgroundPurchaseCost);
												UserProfile.Instance.UpdateBackgroundsData (AWSUpdateProfile.SpentCoins);
											}
										} else if (!backgroundDetails [indx].isBackgroundUnlocked) {
											if (DataManagerScript.Instance.thisGameMode == GameMode.PieceBase) {
												if (GameObject.Find ("NotEnougCurrencyhNotification") == null) {
													GameObject noti = (GameObject)Instantiate (Resources.Load ("NotEnougCurrencyhNotification"));
													noti.name = "NotEnougCurrencyhNotification";
													noti.transform.SetParent (StackManager.Instance.UICanvas.transform);
													noti.transform.localScale = Vector3.one;
													noti.GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
													noti.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
													noti.GetComponent<NotEnougCurrencyhNotification> ().isFromPurchase = false;
													noti.GetComponent<NotEnougCurrencyhNotification> ().isFromCoins = true;
												}

											} else {
												GameObject shopcoins = StackManager.Instance.SpawnUIScreen ("ShopScreenCoins", false, true);

												shopcoins.GetComponent<ShopScreenCoins> ().isFromNotEnoughCoins = true;
												shopcoins.GetComponent<Canvas> ().sortingLayerName = "Default";
												shopcoins.GetComponent<Canvas> ().sortingOrder = 1;

												if (OrientationDetector.Instance.isExtraTallResolutionDetected) { 
													Transform mainCont = shopcoins.transform.Find ("MainContent");
													mainCont.GetComponent<iPhonex_ScaleTwoSide> ().enabled = true;
													Destroy (mainCont.GetComponent<ScaleGameObjectAnim> ());
													if (OrientationDetector.Instance.currentOrientation == ScreenOrientation.LandscapeLeft) {
														mainCont.DOScale (new Vector3 (0.55f, 0.55f, 0.55f), 0.1f).SetDelay (0.1f);
													} else {
														mainCont.DOScale (new Vector3 (0.82f, 0.82f, 0.82f), 0.1f).SetDelay (0.1f);
													}
												};
											}
										} else {
											// Already unlocked but short of coins: the background
											// is applied at no cost.
											PlayerPrefs.SetString ("GamePlayBackGround", "bg_" + bgID);
											GamePlay.Instance.manageGameplayBackGround (PlayerPrefs.GetString ("GamePlayBackGround", "bg_1"));

											bgContent.transform.Find ("btn-buy").gameObject.SetActive (false);

											foreach (Transform t in bgContent.transform.parent) {
												if (t != bgContent && t != backgroundTemplate.transform) {
													backgroundDetails [backgroundDetails.FindIndex (o => o.backgroundId.TryParseInt (0) == int.Parse (t.name.Split ('_') [1]))].isBackgroundInUse = false;
													t.transform.Find ("border_a").gameObject.SetActive (false);
												}
											}

											backgroundDetails [indx].isBackgroundInUse = true;
											bgContent.transform.Find ("border_a").gameObject.SetActive (true);
										}
									}
								});
							}
							break;
						case "tickets":
							{
								bgContent.transform.Find ("btn-buy/img-coins").gameObject.SetActive (false);
								bgContent.transform.Find ("btn-buy/img-tickets").gameObject.SetActive (true);
								bgContent.transform.Find ("btn-buy/txt-costValue").GetComponent<Text> ().text = backgroundDetails [i].backgroundPurchaseCost.ToString ();

								// Mirrors the coin handler using the ticket balance. It skips
								// achievement 62, and it syncs with SpentTickets before logging
								// the spend.
								bgContent.GetComponent<Button> ().onClick.AddListener (() => {

									if (GamePlay.Instance.isHelpShow == true) {
										GamePlay.Instance.isHelpShow = false;
										GamePlay.Instance.StopHint ();
									}
									UIAudioController.Instance.OnButtonTap(); 


									int bgID = int.Parse (bgContent.name.Split ('_') [1]);
									int indx = backgroundDetails.FindIndex (o => o.backgroundId.TryParseInt (0) == bgID);

									if (indx != -1) {
										// With enough tickets the background is applied, then
										// unlocked and charged only if it is still locked.
										if (UserProfile.TicketBalance >= (int)backgroundDetails [indx].backgroundPurchaseCost) {

											PlayerPrefs.SetString ("GamePlayBackGround", "bg_" + bgID);
											GamePlay.Instance.manageGameplayBackGround (PlayerPrefs.GetString ("GamePlayBackGround", "bg_1"));

											bgContent.transform.Find ("btn-buy").gameObject.SetActive (false);

											foreach (Transform t in bgContent.transform.parent) {
												if (t != bgContent && t != backgroundTemplate.transform) {
													backgroundDetails [backgroundDetails.FindIndex (o => o.backgroundId.TryParseInt (0) == int.Parse (t.name.Split ('_') [1]))].isBackgroundInUse = false;
													t.transform.Find ("border_a").gameObject.SetActive (false);
												}
											}

											backgroundDetails [indx].isBackgroundInUse = true;
											bgContent.transform.Find ("border_a").gameObject.SetActive (true);
											if (backgroundDetails [indx].isBackgroundUnlocked == false) {

												if (DataManagerScript.Instance.thisGameMode == GameMode.PieceBase) {
													if (GameObject.Find ("NotEnougCurrencyhNotification") == null) {
														GameObject noti = (GameObject)Instantiate (Resources.Load ("NotEnougCurrencyhNotification"));
														noti.name = "NotEnougCurrencyhNotification";
														noti.transform.SetParent (StackManager.Instance.UICanvas.transform);
														noti.transform.localScale = Vector3.one;
														noti.GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
														noti.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
														noti.GetComponent<NotEnougCurrencyhNotification> ().isFromPurchase = true;
													}
												} else {
													UserProfile.Instance.UpdateAchievementsProgress (21);

													GameObject popup = StackManager.Instance.SpawnUIScreen("Purchase-Successful-Common", false, 0.0f, true);
													popup.GetComponent<PurchaseSuccessfulCommon> ().titleToSet = LocaleManager.Instance.GetTextFromID ("txt_bgTitle" + backgroundDetails [indx].backgroundId.TryParseInt (1));
													popup.GetComponent<PurchaseSuccessfulCommon> ().imageToSet = bgContent.GetComponent<Image> ().sprite;
													popup.GetComponent<PurchaseSuccessfulCommon> ().currencyToPurchase = "backgroundGP";
													popup.GetComponent<PurchaseSuccessfulCommon> ().avtContent = bgContent;
													popup.GetComponent<Canvas> ().sortingOrder = 10;

													if (OrientationDetector.Instance.isExtraTallResolutionDetected) { 
														Transform mainCont = popup.transform.Find ("MainContent");
														mainCont.GetComponent<iPhonex_ScaleTwoSide> ().enabled = true;
														Destroy (mainCont.GetComponent<ScaleGameObjectAnim> ());
														if (OrientationDetector.Instance.currentOrientation == ScreenOrientation.LandscapeLeft) {
															mainCont.DOScale (new Vector3 (0.55f, 0.55f, 0.55f), 0.1f).SetDelay (0.1f);
														} else {
															mainCont.DOScale (new Vector3 (0.82f, 0.82f, 0.82f), 0.1f).SetDelay (0.1f);
														}
													};
												}

												backgroundDetails [indx].isBackgroundUnlocked = true;

												if(!UserProfile.Instance.userData.UnlockBackgroundId.Split('_').ToList().Contains(backgroundDetails[indx].backgroundId)){
													UserProfile.Instance.userData.UnlockBackgroundId = UserProfile.Instance.userData.UnlockBackgroundId+"_"+backgroundDetails[indx].backgroundId.TryParseInt(1);
												}

												// Tickets are deducted and the profile is synced as
												// SpentTickets; the spend is logged after that.
												UserProfile.DeductTickets((int)backgroundDetails [indx].backgroundPurchaseCost);
												UserProfile.Instance.UpdateBackgroundsData (AWSUpdateProfile.SpentTickets);

												LogEventsManager.Instance.Log_Spent_currancy (VirtualItem.Background, VirtualCurrency.Ticket, (int)backgroundDetails [indx].backgroundPurchaseCost);
											}
										} else {

											// Too few tickets: a locked entry triggers the
											// shortfall notification (with isFromCoins false) or
											// the ticket shop. An unlocked entry is just applied.
											if (backgroundDetails [indx].isBackgroundUnlocked == false) {
												if (DataManagerScript.Instance.thisGameMode == GameMode.PieceBase) {
													if (GameObject.Find ("NotEnougCurrencyhNotification") == null) {
														GameObject noti = (GameObject)Instantiate (Resources.Load ("NotEnougCurrencyhNotification"));
														noti.name = "NotEnougCurrencyhNotification";
														noti.transform.SetParent (StackManager.Instance.UICanvas.transform);
														noti.transform.localScale = Vector3.one;
														noti.GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
														noti.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
														noti.GetComponent<NotEnougCurrencyhNotification> ().isFromCoins = false;
													}
												} else {
													GameObject shopscreenTickets = StackManager.Instance.SpawnUIScreen ("ShopScreenTickets", false, true);

													shopscreenTickets.GetComponent<ShopScreenTickets> ().isFromNotEnoughTickets = true;
													shopscreenTickets.GetComponent<Canvas> ().sortingLayerName = "Default";
													shopscreenTickets.GetComponent<Canvas> ().sortingOrder = 1;

													if (OrientationDetector.Instance.isExtraTallResolutionDetected) { 
														Transform mainCont = shopscreenTickets.transform.Find ("MainContent");
														mainCont.GetComponent<iPhonex_ScaleTwoSide> ().enabled = true;
														Destroy (mainCont.GetComponent<ScaleGameObjectAnim> ());
														if (OrientationDetector.Instance.currentOrientation == ScreenOrientation.LandscapeLeft) {
															mainCont.DOScale (new Vector3 (0.55f, 0.55f, 0.55f), 0.1f).SetDelay (0.1f);
														} else {
															mainCont.DOScale (new Vector3 (0.82f, 0.82f, 0.82f), 0.1f).SetDelay (0.1f);
														}
													};
												}
											} else {
												PlayerPrefs.SetString ("GamePlayBackGround", "bg_" + bgID);
												GamePlay.Instance.manageGameplayBackGround (PlayerPrefs.GetString ("GamePlayBackGround", "bg_1"));

												bgContent.transform.Find ("btn-buy").gameObject.SetActive (false);

												foreach (Transform t in bgContent.transform.parent) {
													if (t != bgContent && t != backgroundTemplate.transform) {
														backgroundDetails [backgroundDetails.FindIndex (o => o.backgroundId.TryParseInt (0) == int.Parse (t.name.Split ('_') [1]))].isBackgroundInUse = false;
														t.transform.Find ("border_a").gameObject.SetActive (false);
													}
												}

												backgroundDetails [indx].isBackgroundInUse = true;
												bgContent.transform.Find ("border_a").gameObject.SetActive (true);
											}
										}
									}
								});
							}
							break;

						default:
							break;
						}

					} else {

						// Unlocked entries only select: there is no balance check or purchase,
						// just save, apply and move the border.
						bgContent.GetComponent<Button> ().onClick.AddListener (() => {

							if (GamePlay.Instance.isHelpShow == true) {
								GamePlay.Instance.isHelpShow = false;
								GamePlay.Instance.StopHint ();
							}

							UIAudioController.Instance.OnButtonTap(); 

							int bgID = int.Parse (bgContent.name.Split ('_') [1]);

							int indx = backgroundDetails.FindIndex (o => o.backgroundId.TryParseInt (0) == bgID);

							PlayerPrefs.SetString ("GamePlayBackGround", "bg_" + bgID);
							GamePlay.Instance.manageGameplayBackGround (PlayerPrefs.GetString ("GamePlayBackGround", "bg_1"));


							bgContent.transform.Find ("btn-buy").gameObject.SetActive (false);

							foreach (Transform t in bgContent.transform.parent) {
								if (t != bgContent && t != backgroundTemplate.transform) {
									backgroundDetails [backgroundDetails.FindIndex (o => o.backgroundId.TryParseInt (0) == int.Parse (t.name.Split ('_') [1]))].isBackgroundInUse = false;
									t.transform.Find ("border_a").gameObject.SetActive (false);
								}
							}

							backgroundDetails [indx].isBackgroundInUse = true;
							bgContent.transform.Find ("border_a").gameObject.SetActive (true);

						});
					}


					// The name is set after the listeners are attached but before any click is
					// possible, so every handler reads bg_<id>.
					bgContent.name = "bg_" + backgroundDetails [i].backgroundId;
					bgContent.SetActive (true);
				}
			}
		}
		// Runs on every enable, whether or not tiles were built.
		GamePlay.Instance.settingButtonManage.onBackgroundEnable ();
	}
}
