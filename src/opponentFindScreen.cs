using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen shown while an opponent is searched for; its animation events mark the opponent as
/// found and show the opponent's avatar.
/// </summary>
public class opponentFindScreen : MonoBehaviour
{
    public static opponentFindScreen Instance;
    public bool isOpponentFinded;
    public AudioSource thisAudioSource;
    public Image otherPlayerAvatar;

    void Awake()
    {
        Instance = this;
    }

    public void setOtherPlayerSprite()
    {
        otherPlayerAvatar.sprite = Resources.Load<Sprite>("Avatars/avatar" + PhotonSingleton<GameController>.Instance.otherPlayerProfileData.AvtarId);
    }
}
