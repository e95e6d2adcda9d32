// Stand-in for Unity's Random: a seeded generator, reseeded to a fixed seed by EngineHost.Reset so runs repeat.
using System;

namespace UnityEngine
{
    public static class Random
    {
        internal const int DefaultSeed = 1;
        static System.Random _random = new System.Random(DefaultSeed);

        public static void InitState(int seed) { _random = new System.Random(seed); }

        // 0 to 1, both included.
        public static float value { get { return _random.Next(0, 16777217) / 16777216f; } }

        // min included, max excluded; min when the range is empty.
        public static int Range(int min, int max) { return min < max ? _random.Next(min, max) : min; }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }
    }
}
