using UnityEngine;

/// <summary>
/// Local notifications of the device. Nothing schedules one (GameUIController.SetNotification is empty), so there is
/// nothing to cancel.
/// </summary>
public class NotificationController : MonoBehaviour
{
    public static NotificationController Instance;

    void Awake()
    {
        Instance = this;
    }

    public void CancelAllNotification()
    {
    }
}
