/*
 * Vector and curve helpers: one curve caps a value toward a limit, and the rest turn an angle into
 * a direction vector on the unit circle, optionally scaled to a length.
 */
using UnityEngine;

namespace Flutter.Extensions
{
    public static class MathExtensions
    {
        /// <summary>
        /// Computes maximum × (1 − 10^(−value/2)). Value 0 gives 0, 2 gives 0.9 × maximum, and 4
        /// gives 0.99 × maximum, so results approach maximum without reaching it. Negative values
        /// give negative results, for example −2 gives −9 × maximum.
        /// </summary>
        public static float LimitExtreme(this float value, float maximum)
        {
            return maximum * (1.0f - Mathf.Pow(10.0f, -.5f * value));
        }

        /// <summary>
        /// Angle 0 gives (1, 0), and angles increase counter-clockwise, so π/2 gives (0, 1).
        /// </summary>
        public static Vector2 RadianToVector2(float radian)
        {
            return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
        }

        public static Vector2 RadianToVector2(float radian, float length)
        {
            return RadianToVector2(radian) * length;
        }

        public static Vector2 DegreeToVector2(float degree)
        {
            return RadianToVector2(degree * Mathf.Deg2Rad);
        }

        public static Vector2 DegreeToVector2(float degree, float length)
        {
            return RadianToVector2(degree * Mathf.Deg2Rad) * length;
        }
    }
}
