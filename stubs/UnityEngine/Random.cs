// Stand-in for the Unity engine: Random, seedable, with a fixed default seed so runs repeat. Written from the callers in src and Unity's documented behaviour.
namespace UnityEngine
{
    public static class Random
    {
        internal const int DefaultSeed = 0;

        static int currentSeed;
        static uint s0, s1, s2, s3;

        static Random()
        {
            InitState(DefaultSeed);
        }

        // Setting the seed restarts the sequence; the getter gives the last seed set.
        public static int seed
        {
            get { return currentSeed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            currentSeed = seed;
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        // For the stand-in: back to the default seed (a new run).
        internal static void Reset()
        {
            InitState(DefaultSeed);
        }

        // 0..1, both inclusive.
        public static float value
        {
            get { return (Next() & 0x7FFFFFu) / 8388607f; }
        }

        // min..max, both inclusive.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min inclusive, max exclusive; min if they are equal; (max, min] if max is below min.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + Next() % (uint)((long)max - min));
            }
            if (min > max)
            {
                return (int)(min - Next() % (uint)((long)min - max));
            }
            return min;
        }

        // xorshift128
        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }
    }
}
