// Stand-in for Unity's Time: the clock that EngineHost's frame loop advances; nothing else moves it.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static double _time, _unscaledTime;

        // Scaled time, kept in double so that many small steps add up without drift.
        internal static double timeExact { get { return _time; } }

        public static float deltaTime { get; private set; }

        public static float time { get { return (float)_time; } }

        public static float unscaledDeltaTime { get; private set; }

        public static float realtimeSinceStartup { get { return (float)_unscaledTime; } }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            _time += deltaTime;
            _unscaledTime += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            _time = _unscaledTime = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
