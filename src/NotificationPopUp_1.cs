using UnityEngine;

/// <summary>
/// A friend's challenge (fbID) to a puzzle of puzzleSelect pieces in puzzleMode. Accepting replies
/// to the sender and opens the opponent search for that puzzle; declining replies and closes.
/// </summary>
public class NotificationPopUp_1 : MonoBehaviour
{
    public string fbID;
    public int puzzleSelect;
    public int puzzleMode;

    public void OnAcceptButtonPressed()
    {
        PhotonSingleton<GameController>.Instance.TotalPuzzles = puzzleSelect;
        Singleton<DataManagerScript>.Instance.puzzleMode = puzzleMode;
        Messaging.instance.AcceptChallenge(UserProfile.Instance.opponentPushToken);
        Messaging.instance.onPlayWithFriends();
        Destroy(gameObject);
    }

    public void OnDeclineButtonPressed()
    {
        Messaging.instance.DeclineChallenge(UserProfile.Instance.opponentPushToken);
        Destroy(gameObject);
    }
}
