/*
 * Drives a settings button that toggles the gameplay background and keeps the button's sprite and
 * text colour in step with GameplaySettingManager.isBackgroundEnabled. On enable it subscribes to
 * the manager's change event, attaches the click listener and paints the current state; on disable
 * it undoes both. A click, while input is allowed, plays a tap sound, calls DisableInputForDelay
 * and asks the manager to toggle. OnBackgroundStatusChanged, run when the manager raises its
 * event, repaints the button, plays a whoosh and shows or hides the portrait or landscape panel,
 * moving the currency buttons to match.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BackgroundButton : MonoBehaviour
{
    public Button btn;
    public Image btnImage;
    public Sprite OnSprite;
    public Sprite OffSprite;
    public Text btnText;
    public Color onColor;
    public Color offColor;
    void OnEnable()
    {
        GameplaySettingManager.OnBackgroundStatusChangedEvent += OnBackgroundStatusChanged;
        // A new listener is added on every enable and removed in OnDisable, so each click runs the
        // toggle once.
        btn.onClick.AddListener(() => {
            if (InputController.canInput)
            {
                Singleton<UIAudioController>.Instance.OnButtonTap(btn, ButtonTypes.Circlebutton_orange);
                Singleton<InputController>.Instance.DisableInputForDelay();
                OnCheckForBackgroundStatus();
            }
        });
        initStatus();
    }
    void OnDisable()
    {
        GameplaySettingManager.OnBackgroundStatusChangedEvent -= OnBackgroundStatusChanged;
        btn.onClick.RemoveAllListeners();
    }
    void initStatus()
    {
        btnImage.sprite = GameplaySettingManager.isBackgroundEnabled ? OnSprite : OffSprite;
        btnText.color = GameplaySettingManager.isBackgroundEnabled ? onColor : offColor;
    }
    void OnBackgroundStatusChanged(bool isBackgroundEnabled)
    {
        // Sprite and colour are read from the manager's static flag, the same source initStatus
        // uses.
        btnImage.sprite = GameplaySettingManager.isBackgroundEnabled ? OnSprite : OffSprite;
        btnText.color = GameplaySettingManager.isBackgroundEnabled ? onColor : offColor;
       if(GameplaySettingManager.isBackgroundEnabled)
        {
            Singleton<UIAudioController>.Instance.OnPlayAudioOneShot(GamePlaySounds.instance.Setting_BG_Chang_Whoosh_in);
        }
        else
        {
            Singleton<UIAudioController>.Instance.OnPlayAudioOneShot(GamePlaySounds.instance.Setting_BG_Chang_Whoosh_out);
        }

        // Portrait and landscape use separate panels; only the panel for the orientation current
        // at the moment of the change is updated.
        if(OrientationDetector.Instance.currentOrientation == ScreenOrientation.Portrait)
        {
            if (GameplaySettingManager.isBackgroundEnabled)
            {
                // The panel is activated before its trigger is set so its Animator can play the
                // slide-in.
                GamePlay.Instance.BackgroundPanal.SetActive(GameplaySettingManager.isBackgroundEnabled);
                GamePlay.Instance.BackgroundPanal.transform.Find("ScrollArea").GetComponent<Animator>().SetTrigger("BackgroundAnimP");
                GamePlay.Instance.MoveCurrencyButtons("down");
            }
            else
            {
                GamePlay.Instance.BackgroundPanal.transform.Find("ScrollArea").GetComponent<Animator>().SetTrigger("BackgroundAnimP_Rev");
                GamePlay.Instance.MoveCurrencyButtons("up");
                // Deactivation waits 0.5 s so the reverse slide can play; onSetActive re-reads the
                // flag then, so turning the background back on within that time leaves the panel
                // active.
                Invoke("onSetActive", 0.5f);
            }
        }
        else
        {
            // In landscape the panel is shown or hidden at once, and turning it off plays no slide
            // and moves the currency buttons back.
            GamePlay.Instance.BackgroundPanal_L.SetActive(GameplaySettingManager.isBackgroundEnabled);
            if (GameplaySettingManager.isBackgroundEnabled)
            {
                // Only a userSide of 1 picks the LR slide with currency buttons up; 0, 2 or any
                // other value picks the L slide with buttons down.
                if (DataManagerScript.Instance.userSide == 1)
                {
                    GamePlay.Instance.BackgroundPanal_L.transform.Find("ScrollArea").GetComponent<Animator>().SetTrigger("BackgroundAnimLR");
                    GamePlay.Instance.MoveCurrencyButtons("up");
                }
                else
                {
                    GamePlay.Instance.BackgroundPanal_L.transform.Find("ScrollArea").GetComponent<Animator>().SetTrigger("BackgroundAnimL");
                    GamePlay.Instance.MoveCurrencyButtons("down");
                }
            }
            else
            {
                GamePlay.Instance.MoveCurrencyButtons("up");
            }
        }
    }
    /// <summary>
    /// Reached only by name through Invoke, so renaming it breaks the string in
    /// OnBackgroundStatusChanged without a compile error.
    /// </summary>
    private void onSetActive()
    {
        GamePlay.Instance.BackgroundPanal.SetActive(GameplaySettingManager.isBackgroundEnabled);
    }
    void OnCheckForBackgroundStatus()
    {
        GameplaySettingManager.ToggleBackgroundStatus();
    }
}
