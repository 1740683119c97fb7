/*
 * Plays UI sounds on one audio source and briefly mutes the music source. Every tap overload ends
 * in OnPlayAudioOneShot, and the overload that takes a button type picks the clip.
 * DisableBGSoundForUI restarts its unmute timer on each call.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAudioController : Singleton<UIAudioController>
{
    public AudioSource uiAudioSource;
    public AudioSource bgAudioSource;
    public AudioClip buttonTapSound;
    public AudioClip orangeCircleButtonSound;
    public AudioClip greenButtonSound;

    public void OnButtonTap()
    {
        OnPlayAudioOneShot(buttonTapSound);
    }

    public void OnButtonTap(Button button, ButtonTypes buttonType)
    {
        OnButtonTap(button.transform, buttonType, true);
    }

    public void OnButtonTap(Transform button, ButtonTypes buttonType, bool playSound)
    {
        if (!playSound)
            return;
        // Two button types have their own clips; all other types use the plain tap clip.
        if (buttonType == ButtonTypes.Circlebutton_orange)
            OnPlayAudioOneShot(orangeCircleButtonSound);
        else if (buttonType == ButtonTypes.Green_button_type_1)
            OnPlayAudioOneShot(greenButtonSound);
        else
            OnPlayAudioOneShot(buttonTapSound);
    }

    public void OnPlayAudioOneShot(AudioClip clip)
    {
        uiAudioSource.PlayOneShot(clip);
    }

    // Mutes the background music for a moment so a UI sound is heard over it.
    public void DisableBGSoundForUI(float duration)
    {
        bgAudioSource.mute = true;
        // Cancelling first means the last call wins: a 1 s call, then a 2 s call 0.5 s later,
        // unmutes at 2.5 s.
        CancelInvoke("EnableBGSound");
        Invoke("EnableBGSound", duration);
    }

    void EnableBGSound()
    {
        bgAudioSource.mute = false;
    }
}
