// Stand-in for Unity: Time, the frame clock the player advances.
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Each Player.RunFrame adds its delta time to the clock; time is not scaled.
    /// </summary>
    public static class Time
    {
        /// <summary>Seconds since the player started, at the beginning of this frame.</summary>
        public static float time => Player.Time;

        public static float unscaledTime => Player.Time;

        /// <summary>Seconds the current frame stands for.</summary>
        public static float deltaTime => Player.DeltaTime;
    }
}
