/*
 * A UI panel that hands its text and button to the shared AudioReplaceManager on each enable, so
 * progress and button state show here. It starts a replacement only while input is allowed.
 */
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;

public class ReplaceSounds : MonoBehaviour
{
    public Text replaceText;
    public Button replaceButton;

    private void OnEnable()
    {
        Singleton<AudioReplaceManager>.Instance.replaced_Text = replaceText;
        Singleton<AudioReplaceManager>.Instance.replaceAudioButton = replaceButton;
    }

    public void StartReplace()
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Singleton<AudioReplaceManager>.Instance.StartReplacingAudio();
        }
    }

    public void OnClose()
    {
        StackManager.Instance.OnBackButtonPressed(true);
    }
}
