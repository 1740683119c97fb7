using UnityEngine;

/// <summary>
/// Tells the sender that the friend accepted the challenge (the opponent search follows).
/// </summary>
public class NotificationPopUp_2 : MonoBehaviour
{
    public void OnCloseButtonPressed()
    {
        Destroy(gameObject);
    }
}
