using LannoLin.Controllers;
using UnityEngine;

/// <summary>
/// "No connection" dialog; closing it also closes the screen under it when closePreviousScreen is set.
/// </summary>
public class ConnectionLost : MonoBehaviour
{
    public bool closePreviousScreen;

    public void OnClosePressed()
    {
        StackManager.Instance.OnBackButtonPressed(true);
        if (closePreviousScreen)
        {
            StackManager.Instance.OnBackButtonPressed(true);
        }
    }
}
