/*
 * Checks how Range builds its steps, how Arrays.Expand folds a flat array into rows, flux
 * integration in the C-γ system, neighbour lookup on a closed C list, and the EULUMDAT text that
 * Eulumdat writes. The shared fixtures are 24 C planes and 37 γ angles. Intensities fills a
 * plane-by-angle table from a function of γ alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Photometry.Distribution;
using Photometry.Distribution.IO;
using Photometry.Distribution.Systems;
using Photometry.Utilities;
using Xunit;

namespace Photometry.Tests
{
    public class DistributionTests
    {
        /// <summary>
        /// The end flag false drops 360, which would repeat plane 0, so the list runs 0, 15, …,
        /// 345: 24 planes. Both ends are kept below, giving 180 / 5 + 1 = 37 γ angles.
        /// </summary>
        internal static readonly CircularAngleList CAngles = new CircularAngleList(new Utilities.Range(0, 360, 15, true, false).Steps, true);
        internal static readonly AngleList GAngles = new AngleList(new Utilities.Range(0, 180, 5).Steps);

        /// <summary>
        /// intensity(γ) on every C plane.
        /// </summary>
        internal static double[,] Intensities(Func<double, double> intensity, CircularAngleList cangles = null, AngleList gangles = null)
        {
            cangles = cangles ?? CAngles;
            gangles = gangles ?? GAngles;
            // Rows are C planes and columns are γ angles. Every row is equal, so the table is
            // rotationally symmetric.
            double[,] result = new double[cangles.Count, gangles.Count];
            for (int i = 0; i < cangles.Count; i++)
            {
                for (int j = 0; j < gangles.Count; j++)
                {
                    result[i, j] = intensity(gangles[j]);
                }
            }
            return result;
        }

        [Fact]
        public void RangeStepsFollowTheirBounds()
        {
            Assert.Equal(24, CAngles.Count);
            Assert.Equal(345, CAngles.Last());
            Assert.Equal(37, GAngles.Count);
            Assert.Equal(180, GAngles.Last());

            Utilities.Range range = new Utilities.Range(0, 180, 5);
            List<string> raised = new List<string>();
            range.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            // Rebuilding with 10 gives 0, 10, …, 180, which is 19 values, and exactly one change
            // event.
            range.Resolution = 10;
            Assert.Equal(new[] { "Resolution" }, raised);
            Assert.Equal(19, range.Count);
        }

        [Fact]
        public void ExpandCutsRows()
        {
            // Six values cut into rows of 3 give a 2 × 3 array filled row by row, so [1, 1] is the
            // fifth value, 4.
            double[,] result = Arrays.Expand(new double[] { 0, 1, 2, 3, 4, 5 }, 3);

            Assert.Equal(2, result.GetLength(0));
            Assert.Equal(3, result.GetLength(1));
            Assert.Equal(4, result[1, 1]);
        }

        [Fact]
        public void IrisFluxIsTheIntegralOverTheSphere()
        {
            CGammaSystem system = new CGammaSystem();

            Assert.Equal(4 * Math.PI, system.ComputeFlux(LuminousFluxComputations.Iris, CAngles, GAngles, Intensities(g => 1)), 9);

            CircularAngleList plane = new CircularAngleList(new double[] { 0 }, true);
            AngleList lower = new AngleList(GAngles.Where(g => g <= 90));
            // ∫ 10 cos γ sin γ dγ over 0…90° is 5, and times 2π it gives 10π, so the single plane
            // counts for the whole circle. The 0.5 % slack covers the 5° sampling.
            double flux = system.ComputeFlux(LuminousFluxComputations.Iris, plane, lower, Intensities(g => 10 * Math.Cos(Trigonometry.Rad(g)), plane, lower));
            Assert.Equal(10 * Math.PI, flux, 10 * Math.PI * 0.005);
        }

        [Fact]
        public void NeighbourAnglesOfAClosedListRunRoundTheCircle()
        {
            // 359 lies 1° from 0 across the wrap and 14° from 345, so the two nearest come back in
            // that order.
            Assert.Equal(new[] { 0.0, 345.0 }, CAngles.GetNeighbourAngles(359, 2).Select(x => x.Item1));
            Assert.Equal(270, CAngles.GetNeighbourAngles(-90, 1)[0].Item1);
        }

        [Theory]
        [InlineData(Symmetries.NoSymmetry, "3", 24)]
        [InlineData(Symmetries.VerticalAxis, "1", 1)]
        public void WrittenFileHoldsTheEulumdatLines(Symmetries symmetry, string ityp, int planes)
        {
            IntensityDistribution distribution = new IntensityDistribution(new CGammaSystem(), CAngles, GAngles, Intensities(g => g < 90 ? 2.5 : 0), 100, 1, symmetry);
            Eulumdat ldt = new Eulumdat()
            {
                IntensityDistribution = distribution,
                Lampdata = new[] { new LampData() { LampCount = -1, LampType = "Point", TotalLuminousFlux = 1234.5, RealPower = 1 } },
                DirectRatios = new double[10]
            };

            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE a decimal would print as 1234,5, so the later check for 1234.5 shows the
            // writer ignores the current culture. The finally block restores the culture for other
            // tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            MemoryStream stream = new MemoryStream();
            try
            {
                Assert.True(ldt.WriteFileAsync(Path.Combine("files", "room.ldt"), stream).Result);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            string[] lines = Encoding.UTF8.GetString(stream.ToArray()).Split("\r\n");
            Assert.Equal(new[] { ityp, ((int)symmetry).ToString(), "24", "15", "37", "5" }, lines[1..7]);
            Assert.Equal("room", lines[10]);
            Assert.Equal("100", lines[21]);
            Assert.Equal(new[] { "1", "-1", "Point", "1234.5", "", "", "1" }, lines[25..32]);
            // After ten direct ratio lines, the C angles start at index 42 and end with 345. The
            // 37 γ angles follow, ending with 180.
            Assert.Equal("345", lines[42 + 23]);
            Assert.Equal("180", lines[42 + 24 + 36]);
            // Intensities take one line per value for each written plane (24, or 1 with a vertical
            // axis). The final CRLF leaves one empty string after the split.
            Assert.Equal(42 + 24 + 37 + planes * 37 + 1, lines.Length);
            Assert.Equal("2.5", lines[42 + 24 + 37]);
        }

        [Fact]
        public void WriteFileAsyncAnswersFalseOnAStreamThatCannotBeWritten()
        {
            Eulumdat ldt = new Eulumdat()
            {
                IntensityDistribution = new IntensityDistribution(new CGammaSystem(), CAngles, GAngles, Intensities(g => 1), 100, 1, Symmetries.NoSymmetry),
                Lampdata = new[] { new LampData() },
                DirectRatios = new double[10]
            };

            // A read-only MemoryStream refuses writes, and the method must report that as false
            // rather than throw.
            Assert.False(ldt.WriteFileAsync("room.ldt", new MemoryStream(new byte[16], false)).Result);
        }
    }
}
