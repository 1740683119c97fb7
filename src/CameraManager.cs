/*
 * Wraps NativeCamera behind static methods that keep one success and one failure callback, so a
 * new request replaces the callbacks of an earlier one. GetImageFromCameraCapture checks the
 * permission and then captures a photo, requests permission, or opens settings and fails. A
 * successful capture and every NO_PERMISSION path clear both callbacks. PATH_EMPTY and
 * TEXTURE_EMPTY failures leave them set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public enum CameraCaptureFailReason
{
    NO_PERMISSION,
    PATH_EMPTY,
    TEXTURE_EMPTY
}


public class CameraManager
{
    /// <summary>
    /// Static shared state: set by GetImageFromCameraCapture and read later by the asynchronous
    /// capture callback.
    /// </summary>
    public static Action<Texture2D> OnCameraCaptured;
    public static Action<CameraCaptureFailReason> OnCameraCapturedFailed;

    public static void GetImageFromCameraCapture(Action<Texture2D> onCameraCaptured, Action<CameraCaptureFailReason> onCameraCapturedFailed)
    {
        OnCameraCaptured = onCameraCaptured;
        OnCameraCapturedFailed = onCameraCapturedFailed;

        NativeCamera.Permission NativePermission = NativeCamera.CheckPermission();

        if (NativePermission == NativeCamera.Permission.Granted)
        {
            CaptureCameraShot();
        }
        else if (NativePermission == NativeCamera.Permission.ShouldAsk)
        {
            RequestPermission();
        }
        else if (NativePermission == NativeCamera.Permission.Denied)
        {
            // When permission is denied, the settings screen is opened where the platform allows
            // it, and NO_PERMISSION is reported straight away.
            if (NativeCamera.CanOpenSettings())
            {
                NativeCamera.OpenSettings();
            }
            OnCameraCapturedFailed?.Invoke(CameraCaptureFailReason.NO_PERMISSION);
            ResetAllCallBacks();
        }
    }

    public static void CaptureCameraShot()
    {
        Texture2D camTex = null;

        NativeCamera.TakePicture((path) =>
        {
            if (path != null)
            {
                // Loads at most 2048 in size, with mipmaps, into a texture marked non-readable.
                camTex = NativeCamera.LoadImageAtPath(path, maxSize: 2048, markTextureNonReadable: true, generateMipmaps: true, linearColorSpace: false);

                if (camTex != null)
                {
                    OnCameraCaptured?.Invoke(camTex);
                    ResetAllCallBacks();
                }
                else
                {
                    OnCameraCapturedFailed?.Invoke(CameraCaptureFailReason.TEXTURE_EMPTY);
                }
            }
            else
            {
                OnCameraCapturedFailed?.Invoke(CameraCaptureFailReason.PATH_EMPTY);
            }
        }, -1);
    }

    public static void RequestPermission()
    {
        NativeCamera.RequestPermission();
        // NO_PERMISSION is reported as soon as the request call returns, whatever the user later
        // answers, which leaves a retry to the caller.
        OnCameraCapturedFailed?.Invoke(CameraCaptureFailReason.NO_PERMISSION);
        ResetAllCallBacks();
    }

    public static void ResetAllCallBacks()
    {
        OnCameraCaptured = null;
        OnCameraCapturedFailed = null;
    }
}
