using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    /// <summary>
    /// Contains useful Vector functions etc
    /// </summary>
    public static class VectorUtility
    {
        /// <summary>
        /// Returns the epsilon
        /// </summary>
        public static Vector2 Epsilon => new Vector2(float.Epsilon, float.Epsilon);
        /// <summary>
        /// Returns the screen size
        /// </summary>
        public static Vector2 ScreenSize => new Vector2(Screen.width, Screen.height);
        /// <summary>
        /// Returns a 0.5,0.5 Vector2
        /// </summary>
        public static Vector2 CenterPivot => new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Returns the aspect ratio of the current vector
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Vector2 AspectRatio(this Vector2 v)
        {
            // Dividing by the greatest common factor reduces 1920x1080 to 16x9.
            var gcd = MathUtility.GreatestCommonFactor(v.x, v.y);
            return new Vector2(v.x / gcd, v.y / gcd);
        }

        /// <summary>
        /// Clamps the vector2 between a minimum and a maximum
        /// Use.. v.Clamp(min, max);
        /// </summary>
        /// <param name="v"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static Vector2 Clamp(this Vector2 v, Vector2 min, Vector2 max)
        {
            v.x = Mathf.Clamp(v.x, min.x, max.x);
            v.y = Mathf.Clamp(v.y, min.y, max.y);
            return v;
        }

        /// <summary>
        /// Clamps a position vector so its size is not higher then max
        /// </summary>
        /// <param name="position"></param>
        /// <param name="size"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static Vector2 ClampPosition(this Vector2 position, Vector2 size, Vector2 min, Vector2 max)
        {
            // Lets the position go negative by up to the size, and no further than max minus size.
            var newMin = Vector2.Min(min, size) * -1;
            var newMax = Vector2.Min(max - size, max);
            return position.Clamp(newMin, newMax);
        }

        /// <summary>
        /// Fits the current vector between a min and a max floats
        /// </summary>
        /// <param name="v"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static Vector2 Fit(this Vector2 v, float min, float max)
        {
            // Scales uniformly by the larger component, keeping the ratio; 200x100 fitted to max
            // 100 gives 100x50. A zero vector below min divides by zero.
            var f = Mathf.Max(v.x, v.y);
            if (f > max)
                return v * max / f;
            if (f < min)
                return v * min / f;
            return v;
        }

        /// <summary>
        /// Fits this vector between a min and a max in the x axis
        /// </summary>
        /// <param name="v"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static Vector2 FitX(this Vector2 v, float min, float max)
        {
            // Scales the whole vector by the x ratio, so y changes proportionally.
            if (v.x > max)
                return v * max / v.x;
            if (v.x < min)
                return v * min / v.x;
            return v;
        }

        /// <summary>
        ///  Fits this vector between a min and a max in the y axis
        /// </summary>
        /// <param name="v"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static Vector2 FitY(this Vector2 v, float min, float max)
        {
            if (v.y > max)
                return v * max / v.y;
            if (v.y < min)
                return v * min / v.y;
            return v;
        }

        /// <summary>
        /// Returns a random Vector2 value between a and b vector2 value
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static Vector2 Random(Vector2 a, Vector2 b)
        {
            var v = a;
            // Each axis draws its own random value, so the result lies anywhere in the box spanned
            // by a and b, not on the line between them.
            v.x = Mathf.Lerp(v.x, b.x, UnityEngine.Random.value);
            v.y = Mathf.Lerp(v.y, b.y, UnityEngine.Random.value);
            return v;
        }
        
        /// <summary>
        /// Rounds a float vector2 to ints
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static Vector2 RoundToInt(this Vector2 v)
        {
            return Vector2Int.RoundToInt(v);
        }
        
        /// <summary>
        /// Rotates a vector2 to a degree
        /// </summary>
        /// <param name="v"></param>
        /// <param name="deg"></param>
        /// <returns></returns>
        public static Vector2 Rotate(this Vector2 v, float deg)
        {
            var sin = Mathf.Sin(deg * Mathf.Deg2Rad);
            var cos = Mathf.Cos(deg * Mathf.Deg2Rad);
            var x = v.x;
            // x is saved first because v.x is overwritten before y is computed.
            v.x = cos * x - sin * v.y;
            v.y = sin * x + cos * v.y;
            
            return v;
        }
        
        /// <summary>
        /// Returns the velocity at x time
        /// </summary>
        /// <param name="velocity"></param>
        /// <param name="timeToStop"></param>
        /// <returns></returns>
        public static Vector2 Inertia(Vector2 velocity, float timeToStop)
        {
            // Distance covered while slowing linearly to rest: average speed is half the starting
            // speed, times the time.
            return timeToStop / 2f * velocity;
        }
        
        /// <summary>
        /// Transforms a radian float to a Vector2
        /// </summary>
        /// <param name="radian"></param>
        /// <returns></returns>
        public static Vector2 RadianToPolarCoords(this float radian)
        {
            return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
        }
        
        /// <summary>
        /// Transforms a degree float to a Vector2
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static Vector2 DegreeToPolarCoords(this float degree)
        {
            return (degree * Mathf.Deg2Rad).RadianToPolarCoords();
        }
    }
}
