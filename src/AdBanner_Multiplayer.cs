/*
 * Moves a UI element up while a banner ad is shown and moves it back otherwise. Orientation
 * changes and banner status changes both go through OnOrientationChanged, which either applies the
 * shift or undoes it. The positionSet flag keeps the shift from being applied or removed twice.
 */
using System.Collections;
using UnityEngine;

public class AdBanner_Multiplayer : MonoBehaviour
{
	public bool isStretched;
	
	private bool positionSet;
	
	private void OnEnable()
	{
		OrientationDetector.OnOrientationChanged += OnOrientationChanged;
		AdMobController_Banner.BannerAdStatusChanged += OnBannerAdsStatusChanged;
	}
	
	private IEnumerator Start()
	{
		// Waits half a second, then applies the current orientation once.
		yield return new WaitForSeconds(.5f);
		OnOrientationChanged(Singleton<OrientationDetector>.Instance.currentOrientation);
	}
	
	private void OnOrientationChanged(ScreenOrientation orientation)
	{
		// Nothing happens unless this PlayerPrefs value is 2, the mode is not Adventure and
		// puzzleSelect is at most 35. LandscapeLeft hides the banner and restores the position;
		// any other orientation shifts it.
		if (PlayerPrefs.GetInt("ChestBoxHelp_mainmenu", -1) == 2 && Singleton<DataManagerScript>.Instance.thisGameMode != GameMode.Adventure && Singleton<DataManagerScript>.Instance.puzzleSelect <= 35)
		{
			if (orientation == ScreenOrientation.LandscapeLeft)
				ResetPosition();
			else
				SetPosition();
		}
	}

	private void OnBannerAdsStatusChanged(bool isDisplayed)
	{
		OnOrientationChanged(Singleton<OrientationDetector>.Instance.currentOrientation);
	}
	
	private void SetPosition()
	{
		// The shift applies only after ShowBanner was called and only once, so repeated events
		// don't stack the 100-unit offsets.
		if (Singleton<AdMobController_Banner>.Instance.isShowBannerCalled && !positionSet)
		{
			positionSet = true;
			if (isStretched)
			{
				// A stretched element gets a bottom inset of 100, or 112 on extra-tall screens,
				// and a top inset of 0.
				Vector2 offSetMin = new Vector2(0, 100);
				if (Singleton<OrientationDetector>.Instance.isExtraTallResolutionDetected)
					offSetMin = new Vector2(0, 112);

				Vector2 offSetMax = new Vector2(0, 0);
				GetComponent<RectTransform>().offsetMin = offSetMin;
				GetComponent<RectTransform>().offsetMax = offSetMax;
			}
			else
			{
				GetComponent<RectTransform>().anchoredPosition =
					new Vector2(GetComponent<RectTransform>().anchoredPosition.x,
					            GetComponent<RectTransform>().anchoredPosition.y + 100);
			}
		}
	}

	private void ResetPosition(bool DoHideBanner = true)
	{
		if (DoHideBanner) Singleton<AdMobController_Banner>.Instance.HideBanner();
		// Undoes only a shift that SetPosition applied. For example, y 300 becomes 400 and then
		// returns to 300.
		if (positionSet)
		{
			if (isStretched)
			{
				Vector2 offSetMin = new Vector2(0, 0);
				GetComponent<RectTransform>().offsetMin = offSetMin;
			}
			else
			{
				GetComponent<RectTransform>().anchoredPosition =
					new Vector2(GetComponent<RectTransform>().anchoredPosition.x,
					            positionSet ? GetComponent<RectTransform>().anchoredPosition.y - 100 : GetComponent<RectTransform>().anchoredPosition.y);
			}

			positionSet = false;
		}
	}
	
	private void OnDisable()
	{
		// Restores the position without hiding the banner, and only when puzzleSelect is at most
		// 35.
		if (Singleton<DataManagerScript>.Instance.puzzleSelect <= 35) ResetPosition(false);
		OrientationDetector.OnOrientationChanged -= OnOrientationChanged;
		AdMobController_Banner.BannerAdStatusChanged -= OnBannerAdsStatusChanged;
	}
}
