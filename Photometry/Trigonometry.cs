using System;

namespace Photometry
{
    public static class Trigonometry
    {
        /// <summary>
        /// Degrees to radians.
        /// </summary>
        public static double Rad(double degree)
        {
            return degree * Math.PI / 180.0;
        }

        /// <summary>
        /// Radians to degrees.
        /// </summary>
        public static double Degree(double rad)
        {
            return rad * 180.0 / Math.PI;
        }
    }
}
