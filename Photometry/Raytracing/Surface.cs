using System;
using System.Collections.Generic;

namespace Photometry.Raytracing
{
    /// <summary>
    /// A rectangle with the corners p1, p2, p3, p4: p1→p2 and p1→p3 run along its two sides, p4 is
    /// opposite p1.
    /// </summary>
    public class Surface
    {
        private readonly Point _p1, _p2, _p3, _p4;

        public Surface(Point p1, Point p2, Point p3, Point p4)
        {
            _p1 = p1;
            _p2 = p2;
            _p3 = p3;
            _p4 = p4;
        }

        public string Name { get; set; }

        /// <summary>
        /// The unit normal, p1→p2 × p1→p3.
        /// </summary>
        public Vector Normal
        {
            get
            {
                Vector a = new Vector(_p1, _p2);
                Vector b = new Vector(_p1, _p3);
                Vector n = new Vector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
                return new Vector(n.X / n.r, n.Y / n.r, n.Z / n.r);
            }
        }

        /// <summary>
        /// The bounds of the EN 12464-1 calculation grid on the face, laid out as Point.CalcMinMax.
        /// </summary>
        public double[] DIN12464RasterLimits
        {
            get { return Point.CalcMinMax(RasterPoints); }
        }

        /// <summary>
        /// The EN 12464-1 calculation grid: with d the longer side, the cell size is at most
        /// p = 0.2 · 5^log10(d), each side has ceil(side / p) cells, and a point sits in each
        /// cell's centre.
        /// </summary>
        internal List<Point> RasterPoints
        {
            get
            {
                Vector a = new Vector(_p1, _p2);
                Vector b = new Vector(_p1, _p3);
                double p = 0.2 * Math.Pow(5, Math.Log10(Math.Max(a.r, b.r)));
                int na = (int)Math.Ceiling(a.r / p);
                int nb = (int)Math.Ceiling(b.r / p);

                List<Point> points = new List<Point>();
                for (int i = 0; i < na; i++)
                {
                    for (int j = 0; j < nb; j++)
                    {
                        double s = (i + 0.5) / na;
                        double t = (j + 0.5) / nb;
                        points.Add(new Point(_p1.X + s * a.X + t * b.X, _p1.Y + s * a.Y + t * b.Y, _p1.Z + s * a.Z + t * b.Z));
                    }
                }
                return points;
            }
        }

        internal double Area
        {
            get { return new Vector(_p1, _p2).r * new Vector(_p1, _p3).r; }
        }

        /// <summary>
        /// The face that a name such as "Bottom" stands for.
        /// </summary>
        public static FaceDirections GetFaceDirection(string name)
        {
            return Enum.Parse<FaceDirections>(name);
        }

        /// <summary>
        /// The point at x, y with z interpolated bilinearly over the corners p1 = (x0, y0),
        /// p2 = (x1, y0), p3 = (x0, y1), p4 = (x1, y1).
        /// </summary>
        public Point BilinearInterpolation(double x, double y)
        {
            double fx = (x - _p1.X) / (_p2.X - _p1.X);
            double fy = (y - _p1.Y) / (_p3.Y - _p1.Y);
            double z = _p1.Z * (1 - fx) * (1 - fy) + _p2.Z * fx * (1 - fy) + _p3.Z * (1 - fx) * fy + _p4.Z * fx * fy;
            return new Point(x, y, z);
        }

        /// <summary>
        /// The t at which origin + t · direction lies in the face's plane; infinite or NaN when
        /// the direction runs parallel to it.
        /// </summary>
        internal double IntersectionParameter(Point origin, Vector direction)
        {
            Vector n = Normal;
            return Vector.Dot(n, new Vector(origin, _p1)) / Vector.Dot(n, direction);
        }
    }
}
