// Stand-in for Unity's Time: a simulated clock that the player loop advances by a fixed step a frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static float scaledTime, unscaledTime;
        internal static int frames;

        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static float deltaTime { get { return fixedDeltaTime * timeScale; } }
        public static float time { get { return scaledTime; } }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get { return frames; } }
    }
}
