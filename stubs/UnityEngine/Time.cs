// Stand-in for Unity's Time: scaled and unscaled frame time; timeScale survives scene loads.
namespace UnityEngine
{
    /// <summary>Frame timing: deltaTime is the host's unscaled delta times timeScale.</summary>
    public static class Time
    {
        internal static int frame;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time { get; private set; }

        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float unscaledDelta)
        {
            frame++;
            unscaledDeltaTime = unscaledDelta;
            deltaTime = unscaledDelta * timeScale;
            time += deltaTime;
        }
    }
}
