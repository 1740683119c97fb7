using UnityEngine;

/// <summary>
/// Tells the sender that the friend declined the challenge.
/// </summary>
public class NotificationPopUp_4 : MonoBehaviour
{
    public void OnCloseButtonPressed()
    {
        Destroy(gameObject);
    }
}
