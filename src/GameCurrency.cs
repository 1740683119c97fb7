/*
 * Keeps a Text label in step with the coin balance held by UserProfile. OnEnable subscribes to
 * OnCoinUpdated and writes the current balance at once, and OnDisable unsubscribes. Each update
 * goes through OnCurrencyUpdatedEvent, which writes zero immediately and any other value after a
 * coroutine delay. When doUpdatePosition is set, the starting anchoredPosition is saved so the
 * orientation methods can offset from it or restore it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCurrency : MonoBehaviour
{
    public bool doUpdatePosition;
    public Text txtCurrency;
    private Vector2 localposition;
    Vector2 newposition = Vector2.zero;

    void Awake()
    {
    }

    void OnEnable()
    {
        UserProfile.OnCoinUpdated += OnCurrencyUpdatedEvent;
        // Fills the label before any event arrives; with zero delay UpdateWithDelay still waits
        // one frame before writing.
        OnCurrencyUpdatedEvent(UserProfile.CoinBalance,0f);
		if (doUpdatePosition)
        {
            // When doUpdatePosition is false, localposition stays zero, so the orientation methods
            // offset from, or restore, the origin.
            localposition = transform.GetComponent<RectTransform>().anchoredPosition;
        }
	}

    void Start()
    {
        UserProfile.UpdateCoinBalance();
    }

    void OnOrientationChanged(ScreenOrientation obj)
    {
        if (OrientationDetector.Instance.currentOrientation == ScreenOrientation.LandscapeLeft)
        {
            // The target is the scaled screen size minus the saved position. For example, height
            // 1920 and width 1080 with parent scale 0.5 give (960, -540), and a saved (100, -50)
            // yields (860, -490).
            var newposition = new Vector2(ScreenManager.GetScreenHeight(true) * transform.parent.localScale.y ,
                                    - (ScreenManager.GetScreenWidth(true) * transform.parent.localScale.x));

            transform.GetComponent<RectTransform>().anchoredPosition = newposition - localposition;
        }
        else
        {
            transform.GetComponent<RectTransform>().anchoredPosition = localposition;
        }
    }

    IEnumerator ChangePosition(Vector2 pos)
    {
        if (OrientationDetector.Instance.currentOrientation == ScreenOrientation.LandscapeLeft)
        {
            if (newposition == Vector2.zero)
            {
                transform.GetComponent<RectTransform>().anchoredPosition = pos - localposition;
            }
        }
        else
        {
            transform.GetComponent<RectTransform>().anchoredPosition = localposition;
        }
        // The wait comes after the move, so it only delays the end of the coroutine.
        yield return new WaitForSeconds(0.5f);
    }

    void OnDisable()
    {
        UserProfile.OnCoinUpdated -= OnCurrencyUpdatedEvent;

    }

    void OnCurrencyUpdatedEvent(int currentBalance, float delay)
    {
        if (txtCurrency != null)
        {
            // Zero is written at once and stops any earlier nonzero write still waiting, so that
            // write cannot overwrite it; any other value waits for the delay.
            if (currentBalance == 0)
            {
                StopAllCoroutines();
                txtCurrency.text =  currentBalance.ToString();
            }
            else
            {
                StartCoroutine(UpdateWithDelay(currentBalance, delay));
            }
        }
    }

    /// <summary>
    /// Each nonzero update runs its own coroutine; with equal delays the writes land in arrival
    /// order, so the newest balance is shown last.
    /// </summary>
    IEnumerator UpdateWithDelay(int currentBalance, float delay)
    {
        yield return new WaitForSeconds(delay);
        txtCurrency.text = currentBalance.ToString();
    }
}
