/*
 * Tracks whether the subscription is active from a store product's receipt. It raises
 * OnSubscriptionStarted or OnSubscriptionCompleted only when that state flips, so repeated checks
 * with no change raise nothing; from only tags the log line.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class SubscriptionController : Singleton<SubscriptionController>
{
    public enum SubscriptionTypes
    {
        Subscription9
    }

    public static event Action<SubscriptionTypes> OnSubscriptionStarted;
    public static event Action<SubscriptionTypes> OnSubscriptionCompleted;

    public bool isSubscriptionAvailable;

    public void checkForSubscription(Product product, string from)
    {
        // Any receipt on the product counts as subscribed; no expiry is read from it.
        bool subscribed = product.hasReceipt;
        Debug.Log("IAP subscription check (" + from + ") " + product.definition.id + ": " + subscribed);

        if (subscribed && !isSubscriptionAvailable)
        {
            isSubscriptionAvailable = true;
            if (OnSubscriptionStarted != null)
            {
                OnSubscriptionStarted(SubscriptionTypes.Subscription9);
            }
        }
        else if (!subscribed && isSubscriptionAvailable)
        {
            isSubscriptionAvailable = false;
            if (OnSubscriptionCompleted != null)
            {
                OnSubscriptionCompleted(SubscriptionTypes.Subscription9);
            }
        }
    }
}
