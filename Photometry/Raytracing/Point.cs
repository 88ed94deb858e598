/*
 * A mutable 3D point whose coordinate setters notify listeners through two events, plus a helper
 * that finds the bounding box of many points. Each setter stores the value first and then raises
 * PropertyChanged with the coordinate's name, followed by PointChanged, so handlers read the new
 * value. The constructor sets the fields directly and raises nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Photometry.Raytracing
{
    /// <summary>
    /// A point in the room, in m. Setting a coordinate raises PropertyChanged and PointChanged.
    /// </summary>
    public class Point : INotifyPropertyChanged
    {
        private double _x, _y, _z;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler PointChanged;

        public Point(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        public double X
        {
            get { return _x; }
            set
            {
                _x = value;
                OnChanged("X");
            }
        }

        public double Y
        {
            get { return _y; }
            set
            {
                _y = value;
                OnChanged("Y");
            }
        }

        public double Z
        {
            get { return _z; }
            set
            {
                _z = value;
                OnChanged("Z");
            }
        }

        /// <summary>
        /// The bounds of the points: { min x, min y, min z, max x, max y, max z }.
        /// </summary>
        public static double[] CalcMinMax(IEnumerable<Point> points)
        {
            // Starting from the extremes lets the first point replace them; with no points the
            // array keeps MaxValue as the minima and MinValue as the maxima.
            double[] result = new double[] { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
            foreach (Point point in points)
            {
                result[0] = Math.Min(result[0], point.X);
                result[1] = Math.Min(result[1], point.Y);
                result[2] = Math.Min(result[2], point.Z);
                result[3] = Math.Max(result[3], point.X);
                result[4] = Math.Max(result[4], point.Y);
                result[5] = Math.Max(result[5], point.Z);
            }
            return result;
        }

        /// <summary>
        /// Raised on every set, even when the value is unchanged.
        /// </summary>
        private void OnChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            PointChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
