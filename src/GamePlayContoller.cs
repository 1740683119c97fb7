using UnityEngine;

/// <summary>
/// Starts play once the puzzle is built: the loading screen goes, the deal sound plays and the
/// hint is due after a quiet spell.
/// </summary>
public class GamePlayContoller : MonoBehaviour
{
    public static GamePlayContoller Instance;

    void Awake()
    {
        Instance = this;
    }

    public void InitGamePlay()
    {
        Singleton<DataManagerScript>.Instance.LoadingScreen.SetActive(false);
        Singleton<UIAudioController>.Instance.OnPlayAudioOneShot(GamePlaySounds.instance.pieces_generate_sounds);
        GamePlay.Instance.Invoke("StartHint", GamePlay.HintDelay);
    }
}
