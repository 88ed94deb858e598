using System;

namespace Photometry.Raytracing
{
    /// <summary>
    /// A direction in the room. Angles are in degrees: Theta from straight down (0) to straight up
    /// (180), Phi from the x axis towards the y axis, -180..180.
    /// </summary>
    public class Vector
    {
        internal Vector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// The vector from one point to another.
        /// </summary>
        public Vector(Point from, Point to) : this(to.X - from.X, to.Y - from.Y, to.Z - from.Z)
        {
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }

        /// <summary>
        /// The length.
        /// </summary>
        public double r
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public double Theta
        {
            get { return Trigonometry.Degree(Math.Acos(-Z / r)); }
        }

        public double Phi
        {
            get { return Trigonometry.Degree(Math.Atan2(Y, X)); }
        }

        /// <summary>
        /// The vector of length r in the direction theta, phi: { r, theta, phi }.
        /// </summary>
        public static Vector FromPolarCoordinates(double[] polar)
        {
            double r = polar[0];
            double theta = Trigonometry.Rad(polar[1]);
            double phi = Trigonometry.Rad(polar[2]);
            return new Vector(r * Math.Sin(theta) * Math.Cos(phi), r * Math.Sin(theta) * Math.Sin(phi), -r * Math.Cos(theta));
        }

        /// <summary>
        /// The angle between two vectors, in radians.
        /// </summary>
        public static double IntersectionAngleRad(Vector a, Vector b)
        {
            double cos = Dot(a, b) / (a.r * b.r);
            // Rounding may take the cosine of parallel vectors just beyond ±1.
            return Math.Acos(Math.Clamp(cos, -1.0, 1.0));
        }

        internal static double Dot(Vector a, Vector b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }
    }
}
