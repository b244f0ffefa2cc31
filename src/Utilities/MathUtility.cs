/*
 * Holds Euclid's greatest common factor for floats.
 */
namespace BraviLor.Scripts.Utilities
{
    public static class MathUtility
    {
        /// <summary>
        /// Euclid's algorithm; 1920 and 1080 give 120.
        /// </summary>
        public static float GreatestCommonFactor(float a, float b)
        {
            // A b of zero returns a unchanged, so (7, 0) gives 7 and (0, 0) gives 0.
            while (b != 0)
            {
                var remainder = a % b;
                a = b;
                b = remainder;
            }

            return a;
        }
    }
}
