/*
 * Popup for editing the user's nickname, with the current avatar shown beside it. On enable it
 * fills the input with the stored nickname, disables the save button, and wires input listeners
 * that allow saving only for non-empty text. OnDisable removes those listeners so re-enabling does
 * not stack duplicates. A screen-stack listener sets DoEnableTouch, which gates the edit, close
 * and save buttons. Saving writes the nickname to the profile, persists it and closes the popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;

public class AddNickNamePopup : MonoBehaviour
{
    [SerializeField]
    private Image userPhoto;
    [SerializeField]
    private InputField inputField;
    [SerializeField]
    private Button saveButton;
    /// <summary>
    /// Filled only by onEndEdit with non-empty text; OnSaveButton stores whatever this holds.
    /// </summary>
    private string nickName = string.Empty;
    /// <summary>
    /// True while this popup is the top screen or the stack is empty; all three button handlers
    /// check it.
    /// </summary>
    private bool DoEnableTouch = true;
    private void OnEnable()
    {
        UserProfile.OnAvtarChanged += UserProfile_OnAvtarChanged;
        saveButton.interactable = false;
        // While saving is disabled, the label fades to 33% alpha and its outline to fully clear.
        saveButton.transform.GetChild(0).GetComponent<Text>().color = new Color(1f, 1f, 1f, 0.33f);
        // The outline's original RGB is captured once so the listeners change only its alpha.
        Color clr = saveButton.transform.GetChild(0).GetComponent<Outline>().effectColor;
        saveButton.transform.GetChild(0).GetComponent<Outline>().effectColor = new Color(clr.r, clr.g, clr.b, 0);
        inputField.text = UserProfile.Instance.userData.UserNickName;
        inputField.onEndEdit.AddListener(delegate (string output) 
        {
            // Ending an edit with empty text disables saving but leaves the last nickName
            // unchanged.
            if (string.IsNullOrEmpty(output))
            {
                saveButton.interactable = false;
                saveButton.transform.GetChild(0).GetComponent<Outline>().effectColor = new Color(clr.r, clr.g, clr.b, 0);
            }
            else
            {
                nickName = output;
                saveButton.interactable = true;
                saveButton.transform.GetChild(0).GetComponent<Outline>().effectColor = new Color(clr.r, clr.g, clr.b, 1);
            }
        });
        // Runs on each keystroke: empty text disables saving and dims the label and outline,
        // otherwise both go back to full alpha.
        inputField.onValueChanged.AddListener(delegate (string updateSting) {
            if (string.IsNullOrEmpty(updateSting))
            {
                saveButton.interactable = false;
                saveButton.transform.GetChild(0).GetComponent<Text>().color = new Color(1f, 1f, 1f, 0.33f);
                saveButton.transform.GetChild(0).GetComponent<Outline>().effectColor = new Color(clr.r, clr.g, clr.b, 0);
            }
            else
            {
                saveButton.interactable = true;
                saveButton.transform.GetChild(0).GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);
                saveButton.transform.GetChild(0).GetComponent<Outline>().effectColor = new Color(clr.r, clr.g, clr.b, 1);
            }
        });
        // Unsubscribed in OnDisable, like the avatar event.
        StackManager.OnScreenStatusUpdatedEvent += OnScreenStatusUpdate;
    }

    private void OnScreenStatusUpdate(bool isSpawned, string screenName)
    {
        StartCoroutine(checkForPeekScreen(isSpawned, screenName));
    }

    /// <summary>
    /// Waits 0.5 seconds after a stack change before peeking, then compares the top screen with
    /// this popup by name.
    /// </summary>
    IEnumerator checkForPeekScreen(bool isSpawned, string screenName)
    {
        yield return new WaitForSeconds(0.5f);
        GameObject go = StackManager.Instance.PeekScreen();
        if (go != null && go.name == transform.name)
        {
            DoEnableTouch = true;
        }
        else if (go == null)
        {
            DoEnableTouch = true;
        }
        else
        {
            DoEnableTouch = false;
        }
    }

    private void OnDisable()
    {
        StackManager.OnScreenStatusUpdatedEvent -= OnScreenStatusUpdate;
        UserProfile.OnAvtarChanged -= UserProfile_OnAvtarChanged;
        // Clears the delegates added in OnEnable, which would otherwise be added again on the next
        // enable.
        inputField.onValueChanged.RemoveAllListeners();
        inputField.onEndEdit.RemoveAllListeners();
    }
    private void UserProfile_OnAvtarChanged()
    {
        userPhoto.sprite = UserProfile.Instance.playerDisplayImage;
    }
    /// <summary>
    /// The avatar is set once here and then kept current by the OnAvtarChanged event.
    /// </summary>
    void Start()
    {
        userPhoto.sprite = UserProfile.Instance.playerDisplayImage;
    }
    public void OnEditButtonPressed(Transform pressedButton)
    {
        if (InputController.canInput && DoEnableTouch)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Singleton<UIAudioController>.Instance.OnButtonTap(pressedButton, ButtonTypes.None, true);
            // Runs OnEditButton 0.05 seconds after the tap sound has been triggered; close and
            // save use the same delay.
            Invoke("OnEditButton", 0.05f);
        }
    }
    private void OnEditButton()
    {
        StackManager.Instance.SpawnUIScreen("ShopScreenAvatars", false, true);
    }
    public void OnCloseButtonPressed(Transform pressedButton)
    {
        if (InputController.canInput && DoEnableTouch)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Singleton<UIAudioController>.Instance.OnButtonTap(pressedButton, ButtonTypes.None, true);
            Invoke("OnCloseButton", 0.05f);
        }
    }
    private void OnCloseButton()
    {
        StackManager.Instance.OnBackButtonPressed(true);
    }
    public void OnSaveButtonPressed(Transform pressedButton)
    {
        if (InputController.canInput && DoEnableTouch)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Singleton<UIAudioController>.Instance.OnButtonTap(pressedButton, ButtonTypes.None, true);
            Invoke("OnSaveButton", 0.05f);
        }
    }
    /// <summary>
    /// Stores nickName, writes the profile with AWSUpdateProfile.All, refreshes the nickname in
    /// UserProfilePopup, then pops this popup.
    /// </summary>
    private void OnSaveButton()
    {
        UserProfile.Instance.userData.UserNickName = nickName;
        UserProfile.Instance.UpdateUserDataInXml(AWSUpdateProfile.All);
        UserProfilePopup.instance.UpdateNickname();
        StackManager.Instance.OnBackButtonPressed(true);
    }
}
