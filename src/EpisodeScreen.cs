using LannoLin.Controllers;
using UnityEngine;

/// <summary>
/// The menu's episode screen, at the bottom of the screen stack.
/// </summary>
public class EpisodeScreen : MonoBehaviour
{
    public static EpisodeScreen instance;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    // The profile could not be read (the device clock is off, for one): the player is asked to set date and time.
    public void SpawnDateTimePopup()
    {
        StackManager.Instance.SpawnUIScreen("DateTimePopup", false);
    }

    // Closes the screens above this one.
    public void DestroyOtherScreen()
    {
        while (StackManager.Instance.PeekScreen() != null && StackManager.Instance.PeekScreen() != gameObject)
        {
            StackManager.Instance.OnBackButtonPressed(true);
        }
    }

    // Piece mode: an online match in piece mode; the lobby then picks the puzzle size.
    public void OnPieceModeButtonPressed(Transform clickedButton)
    {
        PhotonSingleton<NetworkManager>.Instance.SetCurrentMode(GameMode.PieceBase);
        PhotonSingleton<NetworkManager>.Instance.ConnectServer();
    }
}
