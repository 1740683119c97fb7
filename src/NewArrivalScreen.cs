using UnityEngine;

/// <summary>
/// The images of one category; they arrive in DiscoveryScreenManager.discoveryALLDataImageList.
/// </summary>
public class NewArrivalScreen : MonoBehaviour
{
    public string CategoryName;
}
