// Stands in for Unity's engine core: Time, read from the engine clock (never the wall clock).
namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime => Engine.DeltaTime * Engine.timeScale;
        public static float unscaledTime => (float)Engine.unscaledTime;
        public static float realtimeSinceStartup => (float)Engine.unscaledTime;
        public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = value; }
        public static int frameCount => Engine.frameCount;
    }
}
