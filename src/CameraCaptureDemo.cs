/*
 * Asks CameraManager for a photo when the button is pressed and shows the result as the sprite of
 * imgBG. When the failure is a missing permission, it checks again one second later and retries
 * the capture only if permission has since been granted.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraCaptureDemo : MonoBehaviour
{

    public Image imgBG;

    void LoadImageFromCameraCapture()
    {
        CameraManager.GetImageFromCameraCapture(OnCameraCaptured, OnCameraCapturedFailed);
    }

    public void OnCaptureImageButtonPressed()
    {
        LoadImageFromCameraCapture();
    }

    void OnCameraCaptured(Texture2D texture)
    {
        if (texture != null)
        {
            // The rect covers the whole texture, with the pivot centred and 100 pixels per unit.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
            imgBG.sprite = sprite;
        }
    }

    void OnCameraCapturedFailed(CameraCaptureFailReason reason)
    {
        if (reason == CameraCaptureFailReason.NO_PERMISSION)
        {
            // Other failure reasons are ignored, so only a permission failure leads to a retry.
            Invoke(nameof(RecheckWithPermission), 1);
        }
    }

    void RecheckWithPermission()
    {
        NativeCamera.Permission permission = NativeCamera.CheckPermission();
        if (permission == NativeCamera.Permission.Granted)
        {
            CameraManager.ResetAllCallBacks();
            LoadImageFromCameraCapture();

        }
    }
}
