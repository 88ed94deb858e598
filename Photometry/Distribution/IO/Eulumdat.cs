/*
 * Holds the header data, lamp sets and intensity distribution of an EULUMDAT luminaire file, and
 * writes them out as text lines. WriteFileAsync first builds the whole list of lines, reading the
 * C and γ angle lists and the intensities from IntensityDistribution. It then writes them with
 * CRLF endings through a StreamWriter that leaves the caller's stream open. IntensityDistribution,
 * Lampdata and DirectRatios must be set before writing, because a null among them throws inside
 * the try and makes the method return false. Numbers are formatted with the invariant culture, so
 * decimals always use a point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Photometry.Distribution.IO
{
    /// <summary>
    /// An EULUMDAT (.ldt) file.
    /// </summary>
    public class Eulumdat
    {
        public IntensityDistribution IntensityDistribution { get; set; }

        public string Company { get; set; }

        public string MeasurementProtocolNumber { get; set; }

        public string LuminaireName { get; set; }

        public string LuminaireNumber { get; set; }

        public string Operator { get; set; }

        public string Filename { get; set; }

        public LampData[] Lampdata { get; set; }

        /// <summary>
        /// The 10 direct ratios for the room indices 0.6 to 5.
        /// </summary>
        public double[] DirectRatios { get; set; }

        /// <summary>
        /// The dimensions of the luminaire and of its luminous area, in mm.
        /// </summary>
        public double Width { get; set; }

        public double LengthDiameter { get; set; }

        public double Height { get; set; }

        public double Width_Lum { get; set; }

        public double LengthDiameter_Lum { get; set; }

        /// <summary>
        /// In %.
        /// </summary>
        public double LightOutputRatio { get; set; }

        /// <summary>
        /// The flux of all lamp sets.
        /// </summary>
        public double TotalLuminousFlux
        {
            get
            {
                double flux = 0;
                // Throws when Lampdata is null, since this getter has no try; an empty array gives
                // 0.
                foreach (LampData lamps in Lampdata)
                {
                    flux += lamps.TotalLuminousFlux;
                }
                return flux;
            }
        }

        /// <summary>
        /// Writes the file to stream, which stays open. filename gives the file-name line where
        /// Filename is empty. Returns false when writing fails.
        /// </summary>
        public async Task<bool> WriteFileAsync(string filename, Stream stream)
        {
            try
            {
                IntensityDistribution distribution = IntensityDistribution;
                CircularAngleList cangles = distribution.AzimuthAngles;
                AngleList gangles = distribution.PolarAngles;

                List<string> lines = new List<string>();
                lines.Add(Company);
                // The second line is 1 for VerticalAxis and 3 for any other symmetry.
                lines.Add(distribution.Symmetry == Symmetries.VerticalAxis ? "1" : "3");
                // The Symmetries values equal Isym, so the enum's integer is written directly.
                lines.Add(Number((int)distribution.Symmetry));
                lines.Add(Number(cangles.Count));
                // Only the first two angles set the step: 0, 15, 30 gives 15, and a single angle
                // gives 0.
                lines.Add(Number(cangles.Count > 1 ? cangles[1] - cangles[0] : 0));
                lines.Add(Number(gangles.Count));
                lines.Add(Number(gangles.Count > 1 ? gangles[1] - gangles[0] : 0));
                lines.Add(MeasurementProtocolNumber);
                lines.Add(LuminaireName);
                lines.Add(LuminaireNumber);
                // For example, "lamp.ldt" gives "lamp".
                lines.Add(string.IsNullOrEmpty(Filename) ? Path.GetFileNameWithoutExtension(filename) : Filename);
                lines.Add(Operator);
                lines.Add(Number(LengthDiameter));
                lines.Add(Number(Width));
                lines.Add(Number(Height));
                lines.Add(Number(LengthDiameter_Lum));
                lines.Add(Number(Width_Lum));
                // Four fixed lines of 0 follow the luminous-area dimensions.
                for (int i = 0; i < 4; i++)
                {
                    lines.Add("0");
                }
                // DownwardFluxRatio is a fraction and is written as a percentage, so 0.75 becomes
                // 75.
                lines.Add(Number(100 * distribution.DownwardFluxRatio));
                lines.Add(Number(LightOutputRatio));
                lines.Add(Number(distribution.ConversionFactor));
                lines.Add("0");
                lines.Add(Number(Lampdata.Length));
                // Each lamp set takes six lines, with two blank lines between its type and its
                // power.
                foreach (LampData lamps in Lampdata)
                {
                    lines.Add(Number(lamps.LampCount));
                    lines.Add(lamps.LampType);
                    lines.Add(Number(lamps.TotalLuminousFlux));
                    lines.Add("");
                    lines.Add("");
                    lines.Add(Number(lamps.RealPower));
                }
                // Throws on a null DirectRatios, which is caught below; the number of ratios is
                // not checked.
                foreach (double ratio in DirectRatios)
                {
                    lines.Add(Number(ratio));
                }
                foreach (double c in cangles)
                {
                    lines.Add(Number(c));
                }
                foreach (double g in gangles)
                {
                    lines.Add(Number(g));
                }
                // Isym 1 needs the first C plane only.
                int planes = distribution.Symmetry == Symmetries.VerticalAxis ? 1 : cangles.Count;
                // With NoSymmetry every C plane is written, plane by plane, each with all γ values
                // in list order; 24 C angles × 37 γ angles give 888 lines.
                for (int i = 0; i < planes; i++)
                {
                    for (int j = 0; j < gangles.Count; j++)
                    {
                        lines.Add(Number(distribution.Intensities[i, j]));
                    }
                }

                // leaveOpen keeps the caller's stream usable after the writer is disposed, and
                // disposing the writer also flushes it.
                using (StreamWriter writer = new StreamWriter(stream, leaveOpen: true))
                {
                    // Lines end in CRLF whatever the platform's default line ending is.
                    writer.NewLine = "\r\n";
                    foreach (string line in lines)
                    {
                        writer.WriteLine(line);
                    }
                    await writer.FlushAsync().ConfigureAwait(false);
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, from null data to I/O failure, ends here, and the stream may
                // already hold part of the file.
                return false;
            }
        }

        private static string Number(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
