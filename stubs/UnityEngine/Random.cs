// Stand-in for the Unity engine: plain random number helpers written from the documented behaviour.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // Inclusive of both 0 and 1.
        public static float value => s_Rng.NextInt64(0, (1L << 24) + 1) / 16777216f;

        public static int Range(int min, int max) => max <= min ? min : s_Rng.Next(min, max);

        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
