// Stand-in for UnityEngine.Mathf (not Unity's code): written from the project's calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float maths helpers for the members the project calls, each working through System.Math and
    /// narrowing the result to float.
    /// </summary>
    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Acos(float f)
        {
            return (float)Math.Acos(f);
        }

        public static float Atan2(float y, float x)
        {
            return (float)Math.Atan2(y, x);
        }

        public static float Cos(float f)
        {
            return (float)Math.Cos(f);
        }

        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }

        public static float Tan(float f)
        {
            return (float)Math.Tan(f);
        }

        public static float Exp(float power)
        {
            return (float)Math.Exp(power);
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        /// <summary>Halves round to the even integer.</summary>
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }

        /// <summary>1 for zero and positive values, -1 for negative ones.</summary>
        public static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }

        /// <summary>Equal within a millionth of the larger magnitude (or of 1 near zero).</summary>
        public static bool Approximately(float a, float b)
        {
            // Near zero this stub's tolerance never drops below 1e-6, so 0 and 5e-7 compare equal;
            // Unity floors its tolerance at eight times float.Epsilon, so there they compare
            // unequal.
            return Math.Abs(b - a) <= 1e-6f * Math.Max(1f, Math.Max(Math.Abs(a), Math.Abs(b)));
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        /// <summary>Shortest signed difference target - current in degrees, in (-180, 180].</summary>
        public static float DeltaAngle(float current, float target)
        {
            float d = (target - current) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d <= -180f)
            {
                d += 360f;
            }
            return d;
        }

        /// <summary>t is clamped to 0..1.</summary>
        public static float Lerp(float from, float to, float t)
        {
            return from + (to - from) * Clamp01(t);
        }

        /// <summary>Like Lerp, with t eased in and out (3t^2 - 2t^3).</summary>
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            return from + (to - from) * t * t * (3f - 2f * t);
        }
    }
}
