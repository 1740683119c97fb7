/*
 * Handlers for animation events on the opponent find screen: one marks the opponent as found,
 * plays a ding and calls DisableBGSoundForUI; the other stops that screen's audio source.
 */
using UnityEngine;

public class animatorSounds : MonoBehaviour {

    [SerializeField]
    AudioClip find_opponent_Ding;

     public void onFind_opponent_Ding()
    {
        opponentFindScreen.Instance.isOpponentFinded = true;
        Singleton<UIAudioController>.Instance.OnPlayAudioOneShot(find_opponent_Ding);
        Singleton<UIAudioController>.Instance.DisableBGSoundForUI(1);
    }

    public void onStopThisAudioSource()
    {
        opponentFindScreen.Instance.thisAudioSource.Stop();
    }
}
