using UnityEngine;

public static class ScreenManager
{
    // forPortrait: the size as held in portrait (height the longer side); otherwise as it is now.
    public static float GetScreenHeight(bool forPortrait)
    {
        return forPortrait ? Mathf.Max(Screen.width, Screen.height) : Screen.height;
    }

    public static float GetScreenWidth(bool forPortrait)
    {
        return forPortrait ? Mathf.Min(Screen.width, Screen.height) : Screen.width;
    }

    // How much taller the screen is than the 16:9 layout (1 on a 16:9 screen).
    public static float GetChangedAspect()
    {
        return GetScreenHeight(true) / GetScreenWidth(true) / (16f / 9f);
    }
}
