/*
 * Builds distributions and checks what they yield. One is traced from the room so that every face
 * gets the same illuminance, a uniform one is spread over the faces by Scene, and two are used for
 * the DIN 5040 class. The traced one is also scaled to 1000 lm and written as EULUMDAT.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Photometry.Distribution;
using Photometry.Distribution.IO;
using Photometry.Distribution.Systems;
using Photometry.Raytracing;
using Photometry.Utilities;
using Xunit;

namespace Photometry.Tests
{
    public class GenerationTests
    {
        private static readonly RectangularRoom Room = new RectangularRoom(4.5, 7.2, 3.0);

        private static IntensityDistribution Distribution(Func<double, double> intensity, CircularAngleList cangles = null)
        {
            cangles = cangles ?? DistributionTests.CAngles;
            // Intensity depends on γ only. Without a C list, the 24 shared planes are used.
            return new IntensityDistribution(new CGammaSystem(), cangles, DistributionTests.GAngles, DistributionTests.Intensities(intensity, cangles), 1, 1, Symmetries.NoSymmetry);
        }

        [Fact]
        public void GeneratedDistributionGivesTheIlluminanceOnEveryFace()
        {
            // As Compute joins it: one ray per C and γ, I = E · r² / |cos ε|, C-major.
            Utilities.Range crange = new Utilities.Range(0, 360, 15, true, false);
            Utilities.Range grange = new Utilities.Range(0, 180, 5);
            double[] flat = new double[crange.Count * grange.Count];
            int index = 0;
            foreach (double c in crange.Steps)
            {
                foreach (double g in grange.Steps)
                {
                    var hit = RaytracingTests.Trace(Room, g, c);
                    Vector light = new Vector(RaytracingTests.Luminaire, hit.point);
                    // Inverting E = I · |cos ε| / r² for E = 100 gives this intensity, so each
                    // traced point receives 100 lx whatever its distance and incidence.
                    flat[index++] = 100 * light.r * light.r / Math.Abs(Math.Cos(Vector.IntersectionAngleRad(light, hit.surface.Normal)));
                }
            }

            CircularAngleList cangles = new CircularAngleList(crange.Steps, true);
            AngleList gangles = new AngleList(grange.Steps);
            // Rows of 37 γ values give the 24 × 37 C-by-γ table, matching the C-major order of the
            // loops above.
            double[,] intensities = Arrays.Expand(flat, grange.Count);
            CGammaSystem cgamma = new CGammaSystem();
            double flux = cgamma.ComputeFlux(LuminousFluxComputations.Iris, cangles, gangles, intensities);
            // With 100 lx on every face, the flux is 100 times the total surface. That surface is
            // 2 · (32.4 + 13.5 + 21.6) = 135 m², so the flux is 13 500 lm, with 2 % slack for the
            // angle grid.
            Assert.Equal(100 * 2 * (4.5 * 7.2 + 4.5 * 3.0 + 7.2 * 3.0), flux, 13500 * 0.02);

            IntensityDistribution radial = new IntensityDistribution(cgamma, cangles, gangles, intensities, flux, 1, Symmetries.NoSymmetry);
            Eulumdat ldt = new Eulumdat()
            {
                IntensityDistribution = radial * (1000 / flux),
                Lampdata = new[] { new LampData() { LampType = "Point", LampCount = -1, TotalLuminousFlux = Math.Round(flux, 2), RealPower = 1 } },
                DirectRatios = new double[10]
            };
            MemoryStream stream = new MemoryStream();
            Assert.True(ldt.WriteFileAsync("room.ldt", stream).Result);

            string[] lines = Encoding.UTF8.GetString(stream.ToArray()).Split("\r\n");
            // Index 28 is the total lamp flux line, and it must carry the flux rounded to two
            // places.
            Assert.Equal(Math.Round(flux, 2), double.Parse(lines[28], System.Globalization.CultureInfo.InvariantCulture));
            // The factor 1000 / flux must bring the total flux to 1000 to nine places.
            Assert.Equal(1000, ldt.IntensityDistribution.TotalFlux, 9);
        }

        [Fact]
        public void SceneSpreadsTheFluxOverTheFaces()
        {
            Scene scene = new Scene(Room, 1.5, Distribution(g => 1), 1, 1);

            // A uniform unit intensity emits 4π in all, and the closed room catches it within 2 %.
            Assert.Equal(4 * Math.PI, scene.TotalDirectRoomFlux, 4 * Math.PI * 0.02);
            Assert.True(scene.MeanIlluminances[(int)FaceDirections.Bottom] > scene.MeanIlluminances[(int)FaceDirections.Back]);
        }

        [Fact]
        public void DIN5040ClassFollowsTheShareOfFluxBelowTheHorizontal()
        {
            CircularAngleList plane = new CircularAngleList(new double[] { 0 }, true);

            // All flux below the horizontal gives class A. With everything above 90°, the second
            // case falls in class E.
            Assert.Equal("A (direct)", LuminaireClassification.DIN5040Classification(Distribution(g => g <= 90 ? Math.Cos(Trigonometry.Rad(g)) : 0, plane), true));
            Assert.Equal("E", LuminaireClassification.DIN5040Classification(Distribution(g => g > 90 ? 1 : 0), false));
        }
    }
}
