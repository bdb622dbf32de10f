// Stands in for the Unity engine's Random (global pseudo-random numbers; System.Random underneath).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _rng = new System.Random();

        /// <summary>Reseeds the generator so a run can be repeated.</summary>
        public static void InitState(int seed) { _rng = new System.Random(seed); }

        /// <summary>A float in [0, 1].</summary>
        public static float value => (float)(_rng.Next(0, 1 << 24) / (double)((1 << 24) - 1));

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>An int in [min, max); min when max &lt;= min.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : _rng.Next(minInclusive, maxExclusive);
    }
}
