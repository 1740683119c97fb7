// Stands in for Unity's device side: Screen, SystemInfo, Input, RectTransformUtility, Android bridge (no device here).
using System;

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    // The host sets the screen and pointer through these plain fields.
    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static float dpi = 440f;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in PC";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    // Camera is ignored: screen points and world positions are the same here.
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 d = screenPoint - (Vector2)rect.position;
            Vector3 s = rect.lossyScale;
            localPoint = new Vector2(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 p) && rect.rect.Contains(p);
    }

    // No Android device: every Java call answers the type's default, but the game's plugin, which
    // answers "NA" for a device locale it can't tell (getCountryCode).
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T Call<T>(string method, params object[] args) => default;
        public void Call(string method, params object[] args) { }
        public T CallStatic<T>(string method, params object[] args) => method == "getCountryCode" ? (T)(object)"NA" : default;
        public void CallStatic(string method, params object[] args) { }
        public T Get<T>(string field) => default;
        public T GetStatic<T>(string field) => default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
