/*
 * Holds fields that callers set; it has no behaviour of its own.
 */
using UnityEngine;

public class PurchaseSuccessfulCommon : MonoBehaviour
{
    public bool isFromOwnPuzzlesScreen;
    public string titleToSet;
    public string currencyToPurchase;
    public Sprite imageToSet;
    public GameObject avtContent;
}
