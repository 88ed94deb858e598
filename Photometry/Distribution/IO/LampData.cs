namespace Photometry.Distribution.IO
{
    /// <summary>
    /// One set of lamps of an EULUMDAT file.
    /// </summary>
    public class LampData
    {
        public int LampCount { get; set; }

        public string LampType { get; set; }

        /// <summary>
        /// The flux of the set, in lm.
        /// </summary>
        public double TotalLuminousFlux { get; set; }

        /// <summary>
        /// The power of the set, in W.
        /// </summary>
        public double RealPower { get; set; }
    }
}
