using UnityEngine;
using LannoLin.Controllers;

/// <summary>
/// The gameplay settings button: a touch on the board closes the background list and the
/// settings panel; the background list opening keeps the settings panel drawn above it.
/// </summary>
public class SettingButtonManage : MonoBehaviour
{
    public void onSettingDrag()
    {
        if (GameplaySettingManager.isBackgroundEnabled)
        {
            GameplaySettingManager.SetBackgroundStatus(false);
        }
        GamePlay.Instance.SettingsPanel.SetActive(false);
    }

    public void onBackgroundEnable()
    {
        GamePlay.Instance.SettingsPanel.transform.SetAsLastSibling();
    }
}
