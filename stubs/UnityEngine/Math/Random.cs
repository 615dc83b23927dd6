// Stand-in for UnityEngine.Random (not Unity's code): written from the project's calls.
// Deterministic: the whole generator state is the int seed, so reading seed and setting it back
// later resumes the same sequence. The state starts at 0.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        private static uint state;

        private Random()
        {
        }

        public static int seed
        {
            get { return unchecked((int)state); }
            set { state = unchecked((uint)value); }
        }

        private static uint Next()
        {
            unchecked
            {
                state += 0x6D2B79F5u;
                uint z = state;
                z = (z ^ (z >> 15)) * (z | 1u);
                z ^= z + (z ^ (z >> 7)) * (z | 61u);
                return z ^ (z >> 14);
            }
        }

        /// <summary>0..1, both ends included.</summary>
        public static float value
        {
            get { return (float)(Next() / (double)uint.MaxValue); }
        }

        /// <summary>min..max, both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>min..max-1; min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return (int)(min + (long)(Next() % (ulong)((long)max - min)));
        }

        /// <summary>A point spread evenly over the disc of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = Math.Sqrt(value);
                double angle = value * 2.0 * Math.PI;
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }
    }
}
