/*
 * Checks ray tracing in a 4.5 × 7.2 × 3.0 room from a luminaire at its centre: which face a ray
 * hits and where, conversion from polar coordinates, angles between vectors, the floor's raster
 * limits and how a width change moves the faces. GenerationTests also uses Trace to find the hit
 * point and surface for a γ, C pair.
 */
using System;
using Photometry.Raytracing;
using Xunit;

namespace Photometry.Tests
{
    public class RaytracingTests
    {
        internal static readonly Point Luminaire = new Point(2.25, 3.6, 1.5);

        internal static (Point point, Surface surface) Trace(RectangularRoom room, double gamma, double c)
        {
            Point point = null;
            Surface surface = null;
            // The direction has length 1, with γ before C. The hit point and surface come back
            // through the ref arguments.
            new Ray(Luminaire, Vector.FromPolarCoordinates(new double[] { 1, gamma, c })).IntersectionRay(room, ref point, ref surface);
            return (point, surface);
        }

        [Fact]
        public void RaysLeaveTheRoomThroughTheFaceTheyHit()
        {
            RectangularRoom room = new RectangularRoom(4.5, 7.2, 3.0);

            // γ 0 points straight down, so the floor is hit 1.5 below the luminaire.
            var down = Trace(room, 0, 0);
            Assert.Same(room.Surfaces[(int)FaceDirections.Bottom], down.surface);
            Assert.Equal(1.5, new Vector(Luminaire, down.point).r, 9);

            // γ 90 at C 0 runs along +x to the right wall at x = 4.5.
            var sideways = Trace(room, 90, 0);
            Assert.Same(room.Surfaces[(int)FaceDirections.Right], sideways.surface);
            Assert.Equal(4.5, sideways.point.X, 9);

            // C 30°, γ 70° reaches x = Width before the back wall and the floor.
            var slanted = Trace(room, 70, 30);
            Assert.Equal("Right", slanted.surface.Name);
            Assert.Equal(4.5, slanted.point.X, 9);
            Assert.Equal(3.6 + 2.25 * Math.Tan(Trigonometry.Rad(30)), slanted.point.Y, 9);
            Assert.Equal(1.5 - 2.25 / Math.Cos(Trigonometry.Rad(30)) / Math.Tan(Trigonometry.Rad(70)), slanted.point.Z, 9);

            Point point = new Ray(Luminaire, Vector.FromPolarCoordinates(new double[] { 1, 70, 30 })).IntersectionRay(room);
            // The overload that returns only the point must agree with the ref form.
            Assert.Equal(slanted.point.Z, point.Z, 12);
        }

        [Fact]
        public void PolarCoordinatesComeBackAsThetaAndPhi()
        {
            Vector v = Vector.FromPolarCoordinates(new double[] { 2, 120, -135 });

            Assert.Equal(2, v.r, 9);
            Assert.Equal(120, v.Theta, 9);
            Assert.Equal(-135, v.Phi, 9);
            // γ 120 lies 30° above the horizontal, and since γ 0 points down, Z comes out
            // positive.
            Assert.True(v.Z > 0);
        }

        [Fact]
        public void IntersectionAngleIsTheAngleBetweenTwoVectors()
        {
            Vector down = Vector.FromPolarCoordinates(new double[] { 1, 0, 0 });

            Assert.Equal(Math.PI / 2, Vector.IntersectionAngleRad(down, Vector.FromPolarCoordinates(new double[] { 2, 90, 40 })), 9);
            // Vectors of length 1 and 3 in the same direction give 0, so length does not enter.
            Assert.Equal(0, Vector.IntersectionAngleRad(down, Vector.FromPolarCoordinates(new double[] { 3, 0, 0 })), 9);
        }

        [Fact]
        public void RasterLimitsOfTheFloorFollowEN12464()
        {
            double[] limits = new RectangularRoom(4.5, 7.2, 3.0).Surfaces[(int)FaceDirections.Bottom].DIN12464RasterLimits;

            // These read as two corners x, y, z on the floor, inset alike from opposite edges: 4.5
            // − 0.375 = 4.125 and 7.2 − 0.36 = 6.84.
            double[] expected = { 0.375, 0.36, 0, 4.125, 6.84, 0 };
            for (int i = 0; i < 6; i++)
            {
                Assert.Equal(expected[i], limits[i], 9);
            }
        }

        [Fact]
        public void SettingWidthRaisesDimensionsChangedAndMovesTheRightFace()
        {
            RectangularRoom room = new RectangularRoom(4.5, 7.2, 3.0);
            int raised = 0;
            room.DimensionsChanged += (sender, e) => raised++;

            room.Width = 6;

            Assert.Equal(1, raised);
            Assert.Equal(6, Trace(room, 90, 0).point.X, 9);
            // The first raster value of the right wall follows the new width as well.
            Assert.Equal(6, room.Surfaces[(int)FaceDirections.Right].DIN12464RasterLimits[0], 9);
        }
    }
}
