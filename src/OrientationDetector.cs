using System;
using UnityEngine;

/// <summary>
/// Watches the screen size each frame and raises OnOrientationChanged when it turns between
/// portrait and landscape, unless the orientation is locked.
/// </summary>
public class OrientationDetector : Singleton<OrientationDetector>
{
    public static event Action<ScreenOrientation> OnOrientationChanged;

    public ScreenOrientation currentOrientation = ScreenOrientation.Portrait;
    // Taller than 2:1, like phones with a notch.
    public bool isExtraTallResolutionDetected;
    private bool isLocked;

    void Awake()
    {
        currentOrientation = GetScreenOrientation();
        isExtraTallResolutionDetected = ScreenManager.GetScreenHeight(true) / ScreenManager.GetScreenWidth(true) > 2f;
    }

    void Update()
    {
        if (!isLocked)
            DetectOrientation();
    }

    ScreenOrientation GetScreenOrientation()
    {
        return Screen.width > Screen.height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
    }

    void DetectOrientation()
    {
        ScreenOrientation orientation = GetScreenOrientation();
        if (orientation != currentOrientation)
        {
            currentOrientation = orientation;
            if (OnOrientationChanged != null)
                OnOrientationChanged(currentOrientation);
        }
    }

    // detectNow: take the screen's orientation at once (before locking, after unlocking) rather
    // than at the next frame.
    public void LockOrientation(bool detectNow)
    {
        if (detectNow)
            DetectOrientation();
        isLocked = true;
    }

    public void UnlockOrientation(bool detectNow)
    {
        isLocked = false;
        if (detectNow)
            DetectOrientation();
    }
}
