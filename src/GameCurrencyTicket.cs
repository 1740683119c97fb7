/*
 * Mirrors GameCurrency for the ticket balance: it subscribes to UserProfile.OnTicketUpdated while
 * enabled and shows TicketBalance in a Text label. Zero is written at once and other values after
 * a coroutine delay. When doUpdatePosition is set, the saved anchoredPosition anchors the
 * orientation placement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCurrencyTicket : MonoBehaviour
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
        UserProfile.OnTicketUpdated += OnCurrencyUpdatedEvent;
        // Shows the stored balance right away rather than waiting for the first event.
        OnCurrencyUpdatedEvent(UserProfile.TicketBalance, 0f);
        if (doUpdatePosition)
        {
            localposition = transform.GetComponent<RectTransform>().anchoredPosition;
        }
    }

    void Start()
    {
        // Runs after OnEnable has subscribed, so an OnTicketUpdated raised from this call reaches
        // the handler.
        UserProfile.UpdateTicketBalance();
    }

    void OnOrientationChanged(ScreenOrientation obj)
    {
        if (OrientationDetector.Instance.currentOrientation == ScreenOrientation.LandscapeLeft)
        {
            // The local newposition hides the field of the same name, so the field used by
            // ChangePosition keeps its value here.
            var newposition = new Vector2(ScreenManager.GetScreenHeight(true) * transform.parent.localScale.y,
                                    -(ScreenManager.GetScreenWidth(true) * transform.parent.localScale.x));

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
            // The move happens only while the newposition field is still zero.
            if (newposition == Vector2.zero)
            {
                transform.GetComponent<RectTransform>().anchoredPosition = pos - localposition;
            }
        }
        else
        {
            transform.GetComponent<RectTransform>().anchoredPosition = localposition;
        }
        yield return new WaitForSeconds(0.5f);
    }

    void OnDisable()
    {
        // Pairs with the subscription in OnEnable, so enabling again does not add a second
        // handler.
        UserProfile.OnTicketUpdated -= OnCurrencyUpdatedEvent;

    }

    void OnCurrencyUpdatedEvent(int currentBalance, float delay)
    {
        if (txtCurrency != null)
        {
            if (currentBalance == 0)
            {
                // Stops any earlier nonzero write still waiting, so it cannot overwrite the zero.
                StopAllCoroutines();
                txtCurrency.text = currentBalance.ToString();
            }
            else
            {
                StartCoroutine(UpdateWithDelay(currentBalance, delay));
            }
        }
    }

    IEnumerator UpdateWithDelay(int currentBalance, float delay)
    {
        // A delay of 0 still defers the write by one frame.
        yield return new WaitForSeconds(delay);
        txtCurrency.text = currentBalance.ToString();
    }
}
