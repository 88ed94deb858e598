using System;
using System.Collections.Generic;
using Photometry.Distribution;

namespace Photometry.Raytracing
{
    /// <summary>
    /// Luminaires of one distribution in a room, and the direct illuminance that they give on its faces.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Places countx × county luminaires at height, each in the centre of its cell of the floor
        /// plan, and computes the illuminances.
        /// </summary>
        public Scene(RectangularRoom room, double height, IntensityDistribution distribution, int countx, int county)
        {
            List<Point> luminaires = new List<Point>();
            for (int i = 0; i < countx; i++)
            {
                for (int j = 0; j < county; j++)
                {
                    luminaires.Add(new Point((i + 0.5) * room.Width / countx, (j + 0.5) * room.Length / county, height));
                }
            }

            MeanIlluminances = new double[room.Surfaces.Length];
            for (int k = 0; k < room.Surfaces.Length; k++)
            {
                Surface face = room.Surfaces[k];
                List<Point> raster = face.RasterPoints;
                Vector normal = face.Normal;
                double sum = 0;
                foreach (Point point in raster)
                {
                    foreach (Point luminaire in luminaires)
                    {
                        // E = I · |cos ε| / r², with I in the direction from the luminaire to the point.
                        Vector v = new Vector(luminaire, point);
                        double cos = Math.Abs(Math.Cos(Vector.IntersectionAngleRad(v, normal)));
                        sum += distribution[v.Phi, v.Theta] * cos / (v.r * v.r);
                    }
                }
                MeanIlluminances[k] = sum / raster.Count;
                TotalDirectRoomFlux += MeanIlluminances[k] * face.Area;
            }
        }

        /// <summary>
        /// The mean direct illuminance over the EN 12464-1 grid of each face, in the room's face order.
        /// </summary>
        public double[] MeanIlluminances { get; private set; }

        /// <summary>
        /// The direct flux on all faces: the sum of mean illuminance times area.
        /// </summary>
        public double TotalDirectRoomFlux { get; private set; }
    }
}
