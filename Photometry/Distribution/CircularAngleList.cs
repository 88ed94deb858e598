using System;
using System.Collections.Generic;

namespace Photometry.Distribution
{
    /// <summary>
    /// The C angles of a distribution. When closed, they run round the circle: 357.5 and 0 are
    /// neighbours, and -90 is 270.
    /// </summary>
    public class CircularAngleList : AngleList
    {
        private readonly bool _closed;

        public CircularAngleList(IEnumerable<double> angles, bool closed) : this(angles, Symmetries.NoSymmetry, closed)
        {
        }

        public CircularAngleList(IEnumerable<double> angles, Symmetries symmetry, bool closed) : base(angles)
        {
            Symmetry = symmetry;
            _closed = closed;
        }

        public Symmetries Symmetry { get; private set; }

        protected override double Distance(double a, double b)
        {
            double distance = Math.Abs(a - b);
            if (_closed)
            {
                distance %= 360;
                distance = Math.Min(distance, 360 - distance);
            }
            return distance;
        }
    }
}
