/*
 * Shows the player's nickname on the popup each time the popup is enabled, falling back to the
 * user name when no nickname is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserProfilePopup : MonoBehaviour
{
    public static UserProfilePopup instance;
    public Text txtNickName;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        UpdateNickname();
    }

    public void UpdateNickname()
    {
        UserProfileData data = UserProfile.Instance.userData;
        txtNickName.text = string.IsNullOrEmpty(data.UserNickName) ? data.UserName : data.UserNickName;
    }
}
