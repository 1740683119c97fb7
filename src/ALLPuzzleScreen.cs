/*
 * Screen behaviour for the all-puzzles view. While the screen is alive, other discovery screens
 * are faded to zero alpha, and they return to full alpha when it is disabled. Its buttons play a
 * tap sound and lock input for 0.5 seconds before acting.
 */
using UnityEngine;
using LannoLin.Controllers;

public class ALLPuzzleScreen : MonoBehaviour
{
    void Start()
    {
        DiscoveryScreen.Instance.SetAlphaOfOtherScreen(0f);
    }
    /// <summary>
    /// Goes back through StackManager after the input lock and tap sound.
    /// </summary>
    public void OnBackArrowButtonPressed(Transform pressedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Singleton<UIAudioController>.Instance.OnButtonTap(pressedButton, ButtonTypes.None, true);
            StackManager.Instance.OnBackButtonPressed(true);
        }
    }
    public void OnPhotoContentButtonPressed(Transform pressedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Singleton<UIAudioController>.Instance.OnButtonTap(pressedButton, ButtonTypes.None, true);
            StartCoroutine("OnPhotoContentButton", pressedButton);
        }
    }
    System.Collections.IEnumerator OnPhotoContentButton()
    {
        yield return 0;
    }

    void OnDisable()
    {
        DiscoveryScreen.Instance.SetAlphaOfOtherScreen(1f);
    }
}
