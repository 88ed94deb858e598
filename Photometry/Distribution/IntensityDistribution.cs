using System.Linq;
using Photometry.Distribution.Systems;

namespace Photometry.Distribution
{
    /// <summary>
    /// Luminous intensities in cd over C planes and γ angles.
    /// </summary>
    public class IntensityDistribution
    {
        private readonly CGammaSystem _system;

        /// <param name="intensities">intensities[c, γ], in the order of the two lists</param>
        public IntensityDistribution(CGammaSystem system, CircularAngleList cangles, AngleList gangles, double[,] intensities, double totalflux, double conversionfactor, Symmetries symmetry)
        {
            _system = system;
            AzimuthAngles = cangles;
            PolarAngles = gangles;
            Intensities = intensities;
            TotalFlux = totalflux;
            ConversionFactor = conversionfactor;
            Symmetry = symmetry;
        }

        public double TotalFlux { get; private set; }

        /// <summary>
        /// The C angles.
        /// </summary>
        public CircularAngleList AzimuthAngles { get; private set; }

        /// <summary>
        /// The γ angles.
        /// </summary>
        public AngleList PolarAngles { get; private set; }

        public Symmetries Symmetry { get; private set; }

        public double ConversionFactor { get; private set; }

        internal double[,] Intensities { get; private set; }

        /// <summary>
        /// The intensity at the C and γ angles of the lists nearest to c and gamma.
        /// </summary>
        public double this[double c, double gamma]
        {
            get
            {
                return Intensities[AzimuthAngles.GetNeighbourAngles(c, 1)[0].index, PolarAngles.GetNeighbourAngles(gamma, 1)[0].index];
            }
        }

        /// <summary>
        /// The share of the flux below the horizontal: the Iris flux over the γ ≤ 90 columns
        /// divided by the flux over all.
        /// </summary>
        internal double DownwardFluxRatio
        {
            get
            {
                AngleList lower = new AngleList(PolarAngles.Where(g => g <= 90));
                double[,] lowerintensities = new double[AzimuthAngles.Count, lower.Count];
                for (int i = 0; i < AzimuthAngles.Count; i++)
                {
                    for (int j = 0; j < lower.Count; j++)
                    {
                        lowerintensities[i, j] = Intensities[i, j];
                    }
                }
                return _system.ComputeFlux(LuminousFluxComputations.Iris, AzimuthAngles, lower, lowerintensities) /
                    _system.ComputeFlux(LuminousFluxComputations.Iris, AzimuthAngles, PolarAngles, Intensities);
            }
        }

        /// <summary>
        /// A new distribution with the intensities and the total flux times factor.
        /// </summary>
        public static IntensityDistribution operator *(IntensityDistribution distribution, double factor)
        {
            double[,] intensities = (double[,])distribution.Intensities.Clone();
            for (int i = 0; i < intensities.GetLength(0); i++)
            {
                for (int j = 0; j < intensities.GetLength(1); j++)
                {
                    intensities[i, j] *= factor;
                }
            }
            return new IntensityDistribution(distribution._system, distribution.AzimuthAngles, distribution.PolarAngles, intensities, distribution.TotalFlux * factor, distribution.ConversionFactor, distribution.Symmetry);
        }
    }
}
