using System;

namespace Photometry.Distribution.Systems
{
    /// <summary>
    /// The C-γ system: C planes round the vertical axis, γ from straight down (0) to straight up (180).
    /// </summary>
    public class CGammaSystem
    {
        /// <summary>
        /// The luminous flux of intensities[c, γ]. Iris: each γ has the zone from the midpoint to
        /// the previous γ to the midpoint to the next, the first and last ending at the list's
        /// ends; the zone's solid angle 2π(cos lo − cos hi) times the mean intensity of that γ over
        /// the C planes, summed over the zones.
        /// </summary>
        public double ComputeFlux(LuminousFluxComputations method, CircularAngleList cangles, AngleList gangles, double[,] intensities)
        {
            double flux = 0;
            for (int j = 0; j < gangles.Count; j++)
            {
                double lo = j == 0 ? gangles[j] : (gangles[j - 1] + gangles[j]) / 2;
                double hi = j == gangles.Count - 1 ? gangles[j] : (gangles[j] + gangles[j + 1]) / 2;

                double mean = 0;
                for (int i = 0; i < cangles.Count; i++)
                {
                    mean += intensities[i, j];
                }
                mean /= cangles.Count;

                flux += 2 * Math.PI * (Math.Cos(Trigonometry.Rad(lo)) - Math.Cos(Trigonometry.Rad(hi))) * mean;
            }
            return flux;
        }
    }
}
