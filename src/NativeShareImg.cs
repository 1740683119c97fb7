/*
 * Shares a saved JPEG from persistent storage with ShareMessage half a second after Share is
 * called, and isProcessing ignores repeat calls until that delayed share runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class NativeShareImg : MonoBehaviour
{

    public string subject, ShareMessage, url;
    public string ScreenshotName = "screenshot.png";
    bool isProcessing;
    [SerializeField]
    GameObject ScreenShotCamera;

    public void ShareScreenshotWithText()
    {
    }


    public void Share()
    {
        Debug.LogError(gameObject.name);
        if (!isProcessing)
        {
            isProcessing = true;
            Invoke("ShareScreenshot", 0.5f);
        }
    }

    void ShareScreenshot()
    {
        // The file name comes from the CapturedImg_Name preference, with .jpg appended.
        string path = Application.persistentDataPath + "/" + PlayerPrefs.GetString("CapturedImg_Name") + ".jpg";
        SunShineNativeShare.ShareSingleFile(path, SunShineNativeShare.TYPE_IMAGE, ShareMessage, "Share By sunshine");
        isProcessing = false;
	}
}
