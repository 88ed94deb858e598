using Photometry.Distribution;

namespace Photometry.Raytracing
{
    public static class LuminaireClassification
    {
        /// <summary>
        /// The DIN 5040 class from the share of flux below the horizontal: above 90 % A, above
        /// 60 % B, above 40 % C, above 10 % D, else E. verbose adds the class's name.
        /// </summary>
        public static string DIN5040Classification(IntensityDistribution distribution, bool verbose)
        {
            double share = distribution.DownwardFluxRatio;
            string letter, name;
            if (share > 0.9)
            {
                letter = "A";
                name = "direct";
            }
            else if (share > 0.6)
            {
                letter = "B";
                name = "predominantly direct";
            }
            else if (share > 0.4)
            {
                letter = "C";
                name = "direct-indirect";
            }
            else if (share > 0.1)
            {
                letter = "D";
                name = "predominantly indirect";
            }
            else
            {
                letter = "E";
                name = "indirect";
            }
            return verbose ? letter + " (" + name + ")" : letter;
        }
    }
}
