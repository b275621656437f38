/*
 * Mutable two-float vector with element-wise addition and subtraction plus scalar multiply and
 * divide.
 */
using Newtonsoft.Json;
using System;

namespace ECUTesterSoftware.Data
{
    public struct Vector2
    {
        public float x;
        public float y;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        /// <summary>
        /// A zero divisor follows float rules and yields infinity or NaN rather than an exception.
        /// </summary>
        public static Vector2 operator /(Vector2 a, float b) => new Vector2(a.x / b, a.y / b);
        public static Vector2 operator *(Vector2 a, float b) => new Vector2(a.x * b, a.y * b);

        /// <summary>
        /// Euclidean distance computed in double and cast back to float; for (0,0) and (3,4) it
        /// returns 5.
        /// </summary>
        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public Vector2(float nX, float nY)
        {
            x = nX;
            y = nY;
        }



    }
}
