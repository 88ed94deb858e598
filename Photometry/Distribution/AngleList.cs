using System;
using System.Collections.Generic;
using System.Linq;

namespace Photometry.Distribution
{
    public class AngleList : List<double>
    {
        public AngleList(IEnumerable<double> angles) : base(angles)
        {
        }

        /// <summary>
        /// The count angles of the list nearest to angle, ascending, each with its index.
        /// </summary>
        public List<(double angle, int index)> GetNeighbourAngles(double angle, int count)
        {
            return Enumerable.Range(0, Count)
                .OrderBy(i => Distance(this[i], angle))
                .Take(count)
                .OrderBy(i => this[i])
                .Select(i => (this[i], i))
                .ToList();
        }

        protected virtual double Distance(double a, double b)
        {
            return Math.Abs(a - b);
        }
    }
}
