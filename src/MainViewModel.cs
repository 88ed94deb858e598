/*
 * Backs a WPF window that builds a synthetic luminaire intensity distribution for a rectangular
 * room. For every (C, gamma) direction on the grid set by CRange and GRange, a ray from
 * LuminairePosition is traced to the room surface it hits and given the intensity that produces
 * the target Illuminance there. RecalcIntersections drives CalcIntersections and Raytracing, which
 * fill the flat _luminousintensities array and group the hit points by surface. Getters recompute
 * these lazily, and range or room changes recompute them at once. CheckRasterAndLVKLimits and
 * CheckCorners test the grid and report through Message. Compute resets the shared scaling field,
 * wraps the intensities in an Eulumdat object and writes an .ldt file; room, position, illuminance
 * and resolutions round-trip through the application settings.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using Point = Photometry.Raytracing.Point;
using Vector = Photometry.Raytracing.Vector;
using Photometry.Raytracing;
using Photometry.Distribution.IO;
using System.Windows.Threading;
using Photometry;
using Photometry.Distribution;
using Photometry.Utilities;
using Photometry.Distribution.Systems;

namespace LVKGenerator
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Bounds for the width/height, length/height and width/length ratios tested in
        /// Room_DimensionsChanged; a ratio above 20 or below 0.05 sets a warning.
        /// </summary>
        private const double upperlimit = 20;
        private const double lowerlimit = 0.05;
        /// <summary>
        /// Margin, in room units, used by both DimensionsAndPositionsOK overloads: a coordinate at
        /// or beyond a wall becomes wall minus 0.1, and one at or below 0.1 becomes 0.1.
        /// </summary>
        private const double mindistance = 0.1;
        volatile RectangularRoom _computeRoom;

        volatile Point _luminaireposition;
        Photometry.Utilities.Range _crange, _grange;
        double[] _zonefactors;
        private volatile string _message;

        public RectangularRoom ComputeRoom  
        {
            get
            {
                return _computeRoom;
            }
            set
            {
                _computeRoom = value;
                RaisePropertyChanged("ComputeRoom");
            }
        }


        public Point LuminairePosition
        {
            get { return _luminaireposition; }
            set
            {
                _luminaireposition = value;
                RaisePropertyChanged("LuminairePosition");
            }
        }


        public double Illuminance
        {
            get { return _illuminance; }
            set
            {
                _illuminance = value;
                RaisePropertyChanged("Illuminance");
            }
        }

        /// <summary>
        /// Created on first read over 0 to 360 with the saved C resolution and hooked to
        /// Range_PropertyChanged, so a change to it retraces the grid; a range assigned through the
        /// setter gets no such handler.
        /// </summary>
        public Photometry.Utilities.Range CRange
        {
            get
            {
                if (_crange == null)
                {
                    _crange = new Photometry.Utilities.Range(0, 360, Properties.Settings.Default.cresolution, true, false);
                    _crange.PropertyChanged += Range_PropertyChanged;
                }
                return _crange;
            }
            set
            {
                _crange = value;
            }
        }

        /// <summary>
        /// Created on first read over 0 to 180 with the saved gamma resolution, hooked to the same
        /// retrace handler as CRange.
        /// </summary>
        public Photometry.Utilities.Range GRange
        {
            get
            {
                if (_grange == null)
                {
                    _grange = new Photometry.Utilities.Range(0, 180, Properties.Settings.Default.gresolution);
                    _grange.PropertyChanged += Range_PropertyChanged;
                }
                return _grange;
            }
            set
            {
                _grange = value;
            }
        }

        /// <summary>
        /// Solid angle of each gamma zone: zone i spans half a step either side of i times the
        /// resolution and gets 2π(cos min − cos max) steradians. With a 5 degree step the array has
        /// 37 entries; zone 0 covers 0 to 2.5 degrees, about 0.006 sr, and zone 1 covers 2.5 to 7.5
        /// degrees, about 0.048 sr. Because the zones tile 0 to 180 degrees, the entries add up to
        /// 4π.
        /// </summary>
        public double[] ZoneFactors
        {
            get
            {
                if (_zonefactors == null || _zonefactors.Length != GRange.Count)
                {
                    _zonefactors = new double[(int)(180 / GRange.Resolution) + 1];
 
                    // Zonenfaktoren berechnen, Berechnung nach CIE 171:2006
                    for (int i = 0; i < _zonefactors.Length; i++)
                    {

                        try
                        {
                            // Clamping to 0 and 180 makes the first and last zones half width, so
                            // no zone reaches past the poles.
                            double min = (i - 0.5) * GRange.Resolution;
                            min = Math.Max(min, 0.0);
                            double max = (i + 0.5) * GRange.Resolution;
                            max = Math.Min(max, 180.0);

                            double cosmin = Math.Cos(Trigonometry.Rad(min));
                            double cosmax = Math.Cos(Trigonometry.Rad(max));

                            double zf = 2 * Math.PI * (cosmin - cosmax);

                            _zonefactors[i] = zf;
                        }
                        catch (Exception e)
                        {
                            string x = e.Message;
                        }
                        }
                    }

                    return _zonefactors;
                }
            private set { _zonefactors = value; }
        }


        public string Message
        {
            get { return _message;}
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        private Vector[] _cornervectors;
        /// <summary>
        /// Filled by CheckCorners with the luminaire-to-edge vectors; the setter raises no change
        /// notification.
        /// </summary>
        public Vector[] CornerVectors
        {
            get { return _cornervectors; }
            set
            {
                _cornervectors = value;
             }

        }

        /// <summary>
        /// Visible only in the designer, hidden at run time.
        /// </summary>
        public Visibility TestVisibility
        {
            get
            {
                if (IsInDesignMode)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }


        private RelayCommand _computecommand = null;
        /// <summary>
        /// Created on first read and reused afterwards; it runs Compute.
        /// </summary>
        public RelayCommand ComputeCommand
        {
            get
            {
                if (_computecommand==null)
                {
                    _computecommand = new RelayCommand(Compute);
                }
                return _computecommand;
            }
        }


        private RelayCommand _testcommand = null;
        /// <summary>
        /// Created on first read and reused afterwards; it runs Test.
        /// </summary>
        public RelayCommand TestCommand
        {
            get
            {
                if (_testcommand == null)
                {
                    _testcommand = new RelayCommand(Test);
                }
                return _testcommand;
            }
        }

        /// <summary>
        /// Runs a photometric calculation for ComputeRoom and the current luminaire height, either
        /// with a built-in cosine distribution or, after a Compute, with the generated file's
        /// distribution. Its results stay in locals.
        /// </summary>
        public void Test()
        {
            double h = 0.85;
            Room room = new RectangularRoomWithFrieze(4.50, 7.20, 3.85 - h, 0.8) { Reflectances = new double[] { 0.8, 0.8, 0.3 } };


            IntensityDistribution luminairedata = null;
            double roomflux, lampflux;

            if (ldt == null)
            {

                double[] sourceangles = new double[] { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60, 65, 70, 75, 80, 85, 90 };
                double[] sourceintensities = new double[sourceangles.Length];
                // A cosine distribution I(γ) = I0·cos γ emits π·I0 into the lower hemisphere, so
                // I0 = 40/π ≈ 12.73 gives a flux of 40; at 60 degrees the intensity is about 6.37.
                double lightoutput = 40;

                // Intensitäten berechnen bei Cos-Verteilung
                double scaling = lightoutput / Math.PI;
                for (int i = 0; i < sourceintensities.Length; i++)
                {
                    sourceintensities[i] = scaling * Math.Cos(Trigonometry.Rad(sourceangles[i]));
                }



                luminairedata = new IntensityDistribution(new CGammaSystem(), new CircularAngleList(new double[] { 0.0 }, Symmetries.VerticalAxis, true), new AngleList(sourceangles), Arrays.Expand(sourceintensities, sourceangles.Length), 1000, 1, Symmetries.VerticalAxis);

            }
            else
            {
  

                // The stored distribution is relative, so it is multiplied by the lamp flux over
                // its own flux to get absolute intensities.
                luminairedata = ldt.IntensityDistribution;
                double totalluminousflux = ldt.TotalLuminousFlux;
                double distributionflux = ldt.IntensityDistribution.TotalFlux;
                double scalingvalue = totalluminousflux / distributionflux;
                luminairedata = ldt.IntensityDistribution * scalingvalue;
            }
            


            // The scene takes the room and only the luminaire's Z coordinate.
            Scene scene = new Scene(ComputeRoom, LuminairePosition.Z, luminairedata, 1, 1);

            // Verhältnis Raumfluss zu Lampenfluss
            roomflux = scene.TotalDirectRoomFlux;
            lampflux = luminairedata.TotalFlux;

            // Share of the distribution's total flux that reaches the room surfaces directly.
            double df = roomflux / lampflux;


            double k = scene.MeanIlluminances[5];

            // Klassifizierung nach DIN 5040
            Photometry.Raytracing.LuminaireClassification.DIN5040Classification(luminairedata, false);
        }

        /// <summary>
        /// Bilinear interpolation of the intensity at (theta, phi) between the two neighbouring
        /// azimuth angles and the two neighbouring polar angles. Each neighbour query must return
        /// at least two entries.
        /// </summary>
        private decimal Interpolate(IntensityDistribution intensitydata, double theta, double phi)
        {
            

            var thetapoints = (from x in intensitydata.AzimuthAngles.GetNeighbourAngles(theta, 2) select x.Item1).ToArray();
            var phipoints = (from x in intensitydata.PolarAngles.GetNeighbourAngles(phi, 2) select x.Item1).ToArray();

            double px = (theta - thetapoints[0]) / (thetapoints[1] - thetapoints[0]);
            double py = (phi - phipoints[0]) / (phipoints[1] - phipoints[0]);

            Point p1 = new Point(thetapoints[0], phipoints[0], intensitydata[thetapoints[0], phipoints[0]]);
            Point p2 = new Point(thetapoints[1], phipoints[0], intensitydata[thetapoints[1], phipoints[0]]);
            Point p3 = new Point(thetapoints[0], phipoints[1], intensitydata[thetapoints[0], phipoints[1]]);
            Point p4 = new Point(thetapoints[1], phipoints[1], intensitydata[thetapoints[1], phipoints[1]]);

            // The four corners carry the intensity as their Z value, so the Z of the interpolated
            // point is the interpolated intensity.
            Surface s = new Surface(p1, p2, p3, p4);
            Point result = s.BilinearInterpolation(theta, phi);
            
            return (decimal)result.Z;
        }

        /// <summary>
        /// Illuminance each traced point receives. MathHelper.MinusOne marks it to be taken from
        /// the next ray in Raytracing, and only Compute sets that marker. Traces started by range
        /// or room changes therefore reuse the current value, which is 1 before the first Compute.
        /// </summary>
        double scaling = 1;
        private double _illuminance = 100.0;

        public MainViewModel()
        {
            // Hooked first, so the settings are saved whenever the application exits.
            Application.Current.Exit += Current_Exit;
            ComputeRoom = new RectangularRoom(Properties.Settings.Default.width, Properties.Settings.Default.length, Properties.Settings.Default.height);

            // The handler is attached after the room is assigned, so loading it from the settings
            // does not trigger a retrace.
            ComputeRoom.DimensionsChanged += Room_DimensionsChanged;

            LuminairePosition = new Point(Properties.Settings.Default.luminaire_x, Properties.Settings.Default.luminaire_y, Properties.Settings.Default.luminaire_z);

            LuminairePosition.PointChanged += LuminairePosition_PointChanged;

            Illuminance = Properties.Settings.Default.illuminance;
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Persists the current view-model state into the application settings and saves them.
        /// </summary>
        internal void Close()
        {
            // Reading CRange and GRange here creates them from the saved resolutions if nothing
            // has read them yet.
            Properties.Settings.Default.cresolution = CRange.Resolution;
            Properties.Settings.Default.gresolution = GRange.Resolution;
            Properties.Settings.Default.illuminance = Illuminance;

            Properties.Settings.Default.width = ComputeRoom.Width;
            Properties.Settings.Default.length = ComputeRoom.Length;
            Properties.Settings.Default.height = ComputeRoom.Height;

            Properties.Settings.Default.luminaire_x = LuminairePosition.X;
            Properties.Settings.Default.luminaire_y = LuminairePosition.Y;
            Properties.Settings.Default.luminaire_z = LuminairePosition.Z;

            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Retourniert die Datenpunkte
        /// </summary>
        /// <param name="points">Punkte innerhalb des Raumes</param>
        public static System.Windows.Point[,] GetWindowsPoints(Photometry.Raytracing.Point[,] points, int ignoreindex)
        {
            // Keeps the array shape; each 3D point is projected by GetWindowsPoint onto the two
            // axes other than ignoreindex.
            System.Windows.Point[,] result = new System.Windows.Point[points.GetLength(0), points.GetLength(1)];

            for (int x = 0; x < points.GetLength(0); x++)
            {
                for (int y = 0; y < points.GetLength(1); y++)
                {
                    result[x, y] = GetWindowsPoint(points[x, y], ignoreindex);
                }
            }


            return result;
        }


        /// <summary>
        /// Projects a point by dropping one axis: 0 gives (Y, Z), 1 gives (X, Z), 2 gives (X, Y);
        /// any other index yields the origin.
        /// </summary>
        public static System.Windows.Point GetWindowsPoint(Photometry.Raytracing.Point point, int ignoreindex)
        {
            switch (ignoreindex)
            {
                case 0:
                    return new System.Windows.Point(point.Y, point.Z);
                case 1:
                    return new System.Windows.Point(point.X, point.Z);
                case 2:
                    return new System.Windows.Point(point.X, point.Y);
                default:
                    return new System.Windows.Point(0, 0);
            }
        }

        /// <summary>
        /// Splits a flat index into (x, y) with x running fastest. Whole rows of GetLength(0) are
        /// subtracted, and each one adds 1 to y. For a first dimension of 4, index 10 becomes x =
        /// 2, y = 2. The second dimension is never tested, so an index past the array gives a y
        /// beyond it.
        /// </summary>
        public static void TwoDFromOneD<T>(T[,] twoDarray, int index, out int xindex, out int yindex)
        {
            int loopindex = index;

            int xmax = twoDarray.GetLength(0);
            int ymax = twoDarray.GetLength(1);

            xindex = 0;
            yindex = 0;

            while (loopindex>= xmax)
            {
                loopindex -= xmax;
                yindex += 1;
            }

            xindex = loopindex;
        }



        /// <summary>
        /// Pushes a nested dispatcher frame that a Background-priority callback ends. All pending
        /// work of higher priority, such as rendering a new Message, runs before the method
        /// returns. It must be called on the UI thread.
        /// </summary>
        public static void ProcessUITasks()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback((parameter) =>
            {
                frame.Continue = false;
                return null;
            }), null);

            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Traces every grid direction and returns the intensities as one flat array, with the hit
        /// points grouped by struck surface. The result is true only if the whole loop finishes;
        /// any exception yields false, leaving the outputs partly filled.
        /// </summary>
        public bool CalcIntersections(Photometry.Utilities.Range crange, Photometry.Utilities.Range grange, out double[] luminous_intensities, out Dictionary<Surface, List<Point>> schnittpunkte)
        {
            bool result = false;
            double[,] privateintensities = new double[crange.Count, grange.Count];
            luminous_intensities = new double[crange.Count * grange.Count];
            schnittpunkte = new Dictionary<Surface, List<Point>>();


            try
            {
                Stopwatch LVKGeneratorTimer = Stopwatch.StartNew();

                schnittpunkte = new Dictionary<Surface, List<Point>>();
                int flatindex = 0;
                int cindex = 0;
                int gindex = 0;

                

                // Bounds come from the arguments, but step sizes come from the CRange and GRange
                // properties; RecalcIntersections passes those same properties. C stops before To,
                // while gamma includes To.
                for (double c = crange.From; c < crange.To; c += CRange.Resolution)
                {
                    gindex = 0;
                    for (double g = grange.From; g <= grange.To; g += GRange.Resolution)
                    {
                        Surface schnittebene;
                        Point schnittpunkt;

                        // Uses the shared scaling field, so the first ray of a Compute run fixes
                        // the illuminance for all later rays.
                        double li = Raytracing(g, c, out schnittebene, out schnittpunkt);

                        privateintensities[cindex, gindex] = li;
                        


                        // Hit points are grouped by surface. A failed trace returns a null
                        // surface, which makes these dictionary calls throw, and the catch turns
                        // that into a false result.
                        if (!schnittpunkte.ContainsKey(schnittebene))
                        {
                            schnittpunkte.Add(schnittebene, new List<Point>());

                           
                        }
                        schnittpunkte[schnittebene].Add(schnittpunkt);

                        // Order is C-major with gamma inner: with 37 gamma steps, C index 2 and
                        // gamma index 4 land at 2·37 + 4 = 78.
                        luminous_intensities[flatindex] = li;
     


                        flatindex += 1;
                        gindex += 1;

                    }
                    cindex += 1;
                }

                LVKGeneratorTimer.Stop();
                
                result = true;

               
            }
            catch (Exception e)
            {
                string meldung = e.Message;
                result = false;
            }

            return result;
        }

        double[] _luminousintensities;

        /// <summary>
        /// Builds and saves the .ldt file. It first validates the luminaire position, then runs the
        /// raster check unless a previous check passed. It then traces the grid with a fresh
        /// scaling value and normalises the distribution. Finally it compares the nadir illuminance
        /// and writes the file chosen in a save dialog. Nothing is awaited, so all work runs on the
        /// UI thread.
        /// </summary>
        private async void Compute()
        {
            // Alte Intensitäten löschen
            _luminousintensities = null;

            bool roomchanged = false;

            // An out-of-room coordinate is clamped and the run stops. The clamped position is
            // kept, so the next run proceeds. Closeness of corners to grid lines only sets Message
            // in this overload.
            if (!DimensionsAndPositionsOK(out roomchanged))
            {
                return;
            }

            Message = "Generating LDT-File";

            try
            {

                // Lets the window show the new message before the long calculation starts.
                ProcessUITasks();

                Stopwatch LVKGeneratorTimer = Stopwatch.StartNew();


                // Marks scaling so the first traced ray sets it again for this run.
                scaling = MathHelper.MinusOne;


                // Test ob Raster und Grenzwerte sich entsprechen, falleben impliziten Check überspringen in LuminousIntensities
                if (!limitschecked)
                {
                    // Reading Intersections here may trace the grid. On failure Message already
                    // explains why, and no file is produced.
                    if (CheckRasterAndLVKLimits() == false)
                        return;
                }

                var rays = new List<Ray>();
                // The intensities were cleared at the start, so this read retraces the grid with
                // the reset scaling. The flat list is C-major, so the gamma step count is the
                // length of each C block.
                var intensities = Arrays.Expand<double>(LuminousIntensities, GRange.Steps.Count);

                CircularAngleList Cvalues = new CircularAngleList(CRange.Steps,true);
                AngleList Gvalues = new AngleList(GRange.Steps);

                // Radiale Lichtstärkeverteilung
                CGammaSystem cgamma = new CGammaSystem();
               

               // Total flux of the traced distribution, used as the lamp flux and for normalising.
               double Erstrahlungsstrom= cgamma.ComputeFlux(LuminousFluxComputations.Iris, Cvalues, Gvalues, intensities);
                
                IntensityDistribution radial = new IntensityDistribution(cgamma, Cvalues, Gvalues, intensities, Erstrahlungsstrom, 1, Symmetries.NoSymmetry);


                // Ergebnisse in LDT-Prozedur zurückführen
                double scalingvalue = 1000 / Erstrahlungsstrom;
                ldt = new Eulumdat();
                // Scaling by 1000 over the flux stores intensities per 1000 lm; a flux of 2500 lm
                // multiplies every intensity by 0.4.
                ldt.IntensityDistribution = radial * scalingvalue;
                ldt.Company = "MibeFen e.V.";
                ldt.MeasurementProtocolNumber = "";
                ldt.LuminaireName = "Testluminaire @ " + Illuminance.ToString() + "lx";
                ldt.LuminaireNumber = "";
                ldt.Operator = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " MibeFen";
                ldt.Lampdata = new LampData[1];
                ldt.Lampdata[0] = new LampData() { LampType = "Point", LampCount = -1, TotalLuminousFlux = Math.Round(Erstrahlungsstrom, 2), RealPower = 1 };
                ldt.DirectRatios = new double[10];
                ldt.Width = 200;
                ldt.LengthDiameter = 200;
                ldt.Height = 1;
                ldt.Width_Lum = 200;
                ldt.LengthDiameter_Lum = 200;
                ldt.LightOutputRatio = 100;


                LVKGeneratorTimer.Stop();

                // Entry 0 is C = 0, gamma = 0, treated as the ray straight down over height Z.
                // With Illuminance 100 and Z 2.5 that intensity should be 625, and 625 / 6.25
                // gives 100 lx.
                double vi0 = LuminousIntensities[0];
                double z = LuminairePosition.Z;
                double illu = vi0 / (z * z);
                // Exact comparison, so any rounding difference also shows this message, and the
                // save messages below replace it.
                if (illu != Illuminance )
                {
                    Message = "Illuminance of " + illu.ToString("f0") + "lx does not match the set value of " + Illuminance.ToString("f0") + "lx";
                }

                Microsoft.Win32.SaveFileDialog w = new Microsoft.Win32.SaveFileDialog();
                w.Filter = "*.ldt|*.ldt";
                // The file name encodes length, width, height, luminaire position, illuminance and
                // both resolutions.
                w.FileName = "MibeFen-VLVK-R-" + ComputeRoom.Length.ToString("#0.0#") + "-" +
                    ComputeRoom.Width.ToString("#0.0#") + "-" +
                    ComputeRoom.Height.ToString("#0.0#") + "-L-" +
                    LuminairePosition.X.ToString("#0.0#") + "-" + 
                    LuminairePosition.Y.ToString("#0.0#") + "-" +
                    LuminairePosition.Z.ToString("#0.0#") + "-E-" +
                    Illuminance.ToString("#0.#") + "-D-" +
                    CRange.Resolution.ToString() + "-" + GRange.Resolution.ToString() + ".ldt";
                
                bool? dialogresult = w.ShowDialog();
                if (dialogresult.HasValue)
                {
                    {
                        if (dialogresult.Value == true)
                        {
                            ldt.Filename = Path.GetFileNameWithoutExtension(w.FileName);

                            FileStream fs = new FileStream(w.FileName, FileMode.Create);
                            // Waits synchronously for the write to finish and takes its bool as
                            // the outcome.
                            if (!ldt.WriteFileAsync(w.FileName, fs).Result)
                            {
                                Message = "Error saving LDT-File";
                            }
                            else
                            {
                                Message = "LDT-File successfully saved";
                            }
                            fs.Close();
                            fs.Dispose();
                        }
                        else
                        {
                            // A cancelled dialog is reported the same way as a failed write.
                            Message = "Error saving LDT-File";
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Also catches failures of the lazy trace, such as a null Intersections after a
                // failed calculation.
                Message = "Error generating LDT-File: " + e.Message;
            }

        }


        /// <summary>
        /// Führt einen Raytrace für einen Wert des C Winkels und Gamma-Winkels durch.
        /// </summary>
        double Raytracing(double gamma, double c, out Surface schnittebene, out Point schnittpunkt )
        {
            // On any exception the method returns 0, and the out values may still be null.
            double retvalue =0.0;
            schnittebene = null;
            schnittpunkt = null;
                
            try
            {               
                // Strahlenvektor, gamma im Grad
                Vector v= Vector.FromPolarCoordinates(new double[]{1,gamma,c});

                // Gerade (Strahl), der von der Lichtquelle ausgeht
                Ray ray = new Ray(LuminairePosition, v);

                ray.IntersectionRay(ComputeRoom);

                // Schnittpunkt und getroffene Fläche ermitteln
                ray.IntersectionRay(ComputeRoom, ref schnittpunkt, ref schnittebene);

                // Vector zwischen dem Punkt und der Quelle berechnen
                Vector lightvector = new Vector(LuminairePosition, schnittpunkt);


                // Abstand vom Punkt zur Quelle(schon quadriert)
                double radiussquared = lightvector.r * lightvector.r;

                // Angle in radians between the incoming light and the surface normal; the absolute
                // cosine below makes the result the same whether the normal points into or out of
                // the room.
                double phi = Vector.IntersectionAngleRad(lightvector, schnittebene.Normal);
                Trigonometry.Degree(phi);


                // Cosinus des Einfallswinkels zur Flächennormalen
                double cosincidence = Math.Abs(Math.Cos(phi));

                // Nenner 
                double denominator = radiussquared / cosincidence;


                // intialisieren der Skalierungsvariable im ersten Wert
                if (scaling == MathHelper.MinusOne)
                {

                    double length = lightvector.r;
                    double squaredlength = length * length;

                    // This sets scaling = E·r² / (r²/cos), which is E times the cosine of this
                    // first ray. Every later ray gets I = (r²/cos)·scaling, so every hit point
                    // receives illuminance I·cos/r² = scaling. When the first ray meets its
                    // surface head-on (cos 1), each point gets exactly E.
                    scaling = Illuminance * squaredlength / denominator;
                }

                // With scaling 100, a floor hit at r = 5 with cos 0.5 gives 25/0.5·100 = 5000 cd,
                // and 5000·0.5/25 = 100 lx.
                retvalue = denominator * scaling;

            }
            catch (Exception e)
            {
                string meldung = e.Message;
            }

            return retvalue;
        }                

        /// <summary>
        /// Clamps each luminaire coordinate into the room and reports whether nothing had to be
        /// moved. Corner closeness only sets Message here and does not change the result;
        /// roomchanged is true exactly when a coordinate was moved.
        /// </summary>
        public bool DimensionsAndPositionsOK(out bool roomchanged)
        {
            bool ok = true;
            roomchanged = false;

            // A width of 4 and X = 4.2 set X to 3.9 and make the result false.
            if (LuminairePosition.X >= ComputeRoom.Width)
            {
                LuminairePosition.X = ComputeRoom.Width - mindistance;
                roomchanged = true;
                ok = false;
            }
            else if (LuminairePosition.X <= mindistance)
            {
                LuminairePosition.X = mindistance;
                roomchanged = true;
                ok = false;
            }

            if (LuminairePosition.Y >= ComputeRoom.Length)
            {
                LuminairePosition.Y = ComputeRoom.Length - mindistance;
                roomchanged = true;
                ok = false;
            }
            else if (LuminairePosition.Y <= mindistance)
            {
                LuminairePosition.Y = mindistance;
                roomchanged = true;
                ok = false;
            }

            if (LuminairePosition.Z >= ComputeRoom.Height)
            {
                LuminairePosition.Z = ComputeRoom.Height - mindistance;
                roomchanged = true;
                ok = false;
            }
            else if (LuminairePosition.Z <= mindistance)
            {
                LuminairePosition.Z = mindistance;
                roomchanged = true;
                ok = false;
            }

            // The check runs after clamping, so it sees the corrected position.
            if (CheckCorners())
            {
                Message = "Please change room dimensions or luminaire position to avoid close intersection of room corners with LDT-Grid";

            } else
            {
                Message = "";
            }    

            return ok;
        }


        /// <summary>
        /// Same clamping as the overload above, but here a corner close to a grid line also makes
        /// the result false, which stops Room_DimensionsChanged from retracing.
        /// </summary>
        public bool DimensionsAndPositionsOK()
        {
            bool ok = true;

            if (LuminairePosition.X >= ComputeRoom.Width)
            {
                LuminairePosition.X = ComputeRoom.Width - mindistance;
                ok = false;
            }
            else if (LuminairePosition.X <= mindistance)
            {
                LuminairePosition.X = mindistance;
                ok = false;
            }

            if (LuminairePosition.Y >= ComputeRoom.Length)
            {
                LuminairePosition.Y = ComputeRoom.Length - mindistance;
                ok = false;
            }
            else if (LuminairePosition.Y <= mindistance)
            {
                LuminairePosition.Y = mindistance;
                ok = false;
            }

            if (LuminairePosition.Z >= ComputeRoom.Height)
            {
                LuminairePosition.Z = ComputeRoom.Height - mindistance;
                ok = false;
            }
            else if (LuminairePosition.Z <= mindistance)
            {
                LuminairePosition.Z = mindistance;
                ok = false;
            }

            if (CheckCorners())
            {
                ok = false;
                Message = "Please change room dimensions or luminaire position to avoid close intersection of room corners with LDT-Grid";
            }   
            else
            {
                Message = "";
            }

            return ok;
        }




        // Relevant für generierung der Lichtstärkeverteilungsdatei
        public Dictionary<Surface, List<Point>> Intersections
        {
            // Traced on first read and again whenever the stored value is null or empty, as after
            // a failed trace.
            get
            {               
                if (_intersections == null || _intersections.Count == 0)
                {
                    _intersections = RecalcIntersections();
                }
                return _intersections;
            }
            set { _intersections = value; }
        }

        /// <summary>
        /// Liefert ein Array der Lichtstärken im richtigen Format für die Datei
        /// </summary>
        public double[] LuminousIntensities
        {
            get
            {
                
                // RecalcIntersections fills _luminousintensities through its out parameter, and
                // this getter also replaces _intersections as a side effect.
                if (_luminousintensities == null)
                {
                    _intersections = RecalcIntersections();
                    
                } else if (_luminousintensities.Count() != ((1+CRange.Count) * GRange.Count)) 
                {
                    _intersections = RecalcIntersections();

                }

                return _luminousintensities;
            }
        }

        /// <summary>
        /// For each struck surface, compares the surface's DIN raster extent with the bounding box
        /// of its hit points, ignoring the axis along the surface normal. The check fails if any
        /// raster bound lies outside the hit-point box. A face whose direction matches no case is
        /// not checked.
        /// </summary>
        private bool CheckRasterAndLVKLimits( bool throwmessage = true)
        {
            bool checkpassed = true;

            bool result = true;
            Stopwatch LVKGeneratorTimer = Stopwatch.StartNew();

            
            // The keys are copied so the loop does not enumerate the live dictionary while
            // Intersections is read again for each face.
            foreach (var face in Intersections.Keys.ToList())
            {
                var lvklimits = Point.CalcMinMax(Intersections[face]);

                var rasterlimits = face.DIN12464RasterLimits;
                // Orientierung der Face ermitteln


                switch (Surface.GetFaceDirection(face.Name))
                {
                    case FaceDirections.Top:

                        // Prüfe x,y
                        checkpassed = CheckLimits(rasterlimits, lvklimits, 2); // Ignore z
                        if (!checkpassed)
                            result = false;
                        break;
                    case FaceDirections.Bottom:
                        // Prüfe x,y
                        checkpassed = CheckLimits(rasterlimits, lvklimits, 2); // Ignore z                          
                        if (!checkpassed)
                            result = false;
                        break;
                    case FaceDirections.Front:
                        // Prüfe x,z
                        checkpassed = CheckLimits(rasterlimits, lvklimits, 1); // Ignore y
                        if (!checkpassed)
                            result = false;
                        break;
                    case FaceDirections.Back:
                        // Prüfe x,z
                        checkpassed = CheckLimits(rasterlimits, lvklimits, 1); // Ignore y                       
                        if (!checkpassed)
                            result = false;
                        break;
                    case FaceDirections.Left:
                        // Prüfe y,z
                        checkpassed = CheckLimits(rasterlimits, lvklimits, 0); // Ignore x
                     
                        if (!checkpassed)
                            result = false;
                        break;
                    case FaceDirections.Right:
                        // Prüfe y,z
                        checkpassed = CheckLimits(rasterlimits, lvklimits, 0); // Ignore x            
                        if (!checkpassed)
                            result = false;
                        break;

                }

               


            }

            LVKGeneratorTimer.Stop();

            // Only a passed check is remembered, so Compute skips the explicit check until the
            // next check fails.
            limitschecked = result;
            if (!result)
            {
                Message = "The DIN 5035-6 grid doesn't lie completely within the grid of the intensity distribution";
            }
            return result;
        }

        /// <summary>
        /// Starts false, so the first Compute always runs the raster check.
        /// </summary>
        bool limitschecked = false;

        Dictionary<Surface, List<Point>> _intersections;

        /// <summary>
        /// Traces the current grid. On failure it shows a message box and returns null, so the next
        /// read of Intersections traces again.
        /// </summary>
        public Dictionary<Surface,List<Point>> RecalcIntersections()
        {
            _luminousintensities = new double[CRange.Count * GRange.Count];
            Dictionary<Surface, List<Point>> newintersections = new Dictionary<Surface, List<Point>>();

            bool result = CalcIntersections(CRange, GRange, out _luminousintensities, out newintersections);


            if (result == false)
            {
                System.Windows.MessageBox.Show("Error in Intersectioncalculation");
                return null;
            }
            else
            {
                return newintersections;
            }
        }


        // Prüfen ob das Raster innerhalb der Grenzwerte liegt
        private bool CheckLimits(double[] rasterlimits, double[] lvklimits, int ignoreaxis)
        {
            bool retvalue = true;


            if (ignoreaxis != 0 && rasterlimits[0] < lvklimits[0])
            {
                retvalue = false;
            }

            if (ignoreaxis != 1 && rasterlimits[1] < lvklimits[1])
            {
                retvalue = false;
            }

            if (ignoreaxis != 2 && rasterlimits[2] < lvklimits[2])
            {
                retvalue = false;
            }

            if (ignoreaxis != 0 && rasterlimits[3] > lvklimits[3])
            {
                retvalue = false;
            }

            if (ignoreaxis != 1 && rasterlimits[4] > lvklimits[4])
            {
                retvalue = false;
            }

            if (ignoreaxis != 2 && rasterlimits[5] > lvklimits[5])
            {
                retvalue = false;
            }

            return retvalue;
        }

        /// <summary>
        /// Returns true if any room point lies, in C or gamma, within 1 percent of a step from a
        /// grid line, where a ray could hit either of two surfaces.
        /// </summary>
        private bool CheckCorners()
        {
            bool unscharf = false;
            double epsilon = .01;

            // Tatsächliche Raumkoordinaten
            CornerVectors = Photometry.Raytracing.Room.CalcVectorToEdges(LuminairePosition, ComputeRoom);

            foreach (Point corpoint in ComputeRoom.Points)
            {

                //At this point we have the true 3D space we're we put our lightsource and the 
                //rectangular room. So we calculat the vector to each point (corner included) and
                //check if it's directly in range of our measurement points.

                Vector vectophullpoint = new Vector(LuminairePosition, corpoint);

                //Basically, we represent the coordinate in a polar coordinate system whose center is the
                //lightsource.

                var phi = vectophullpoint.Phi;
                var theta = vectophullpoint.Theta;

                //We divide our point in $\theta$ and $\phi$ distances by our delta values to
                //calculate the position of each value in the resulting buffer.

                double dphi = phi / CRange.Resolution;
                // Phi is measured in C steps and theta in gamma steps.
                double dtheta = theta / GRange.Resolution;

                //So now our actual task is to examine if one of those values lies
                //close to a grid line.

                //To do this, we use the modulo function the calculate the fractional
                //part of our $\phi$ and $\theta$ value.


                double absx = Math.Abs(dphi % 1);
                // C# keeps the sign of %, so Abs is taken first; -0.996 becomes 0.996 and then
                // 0.004 from the nearest line.
                if (absx > 0.5) absx = Math.Abs(absx - 1);


                double absy = Math.Abs(dtheta % 1);
                if (absy > 0.5) absy = Math.Abs(absy - 1);

                // With a 5 step, an angle of 30.02 gives 6.004, a distance of 0.004, which is
                // below 0.01 and flags the room.
                if (
                    (absx < epsilon) ||
                    (absy < epsilon)
                    )
                {
                    unscharf = true;

                    // Punkt liegt nahe an einem Raster

                }
            }

            return unscharf;
        }


        /// <summary>
        /// Any change of a range retraces the Intersections on the new grid and reruns the raster
        /// check against them.
        /// </summary>
        private void Range_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // _luminousintensities is replaced by the same trace, so intensities stay in step with
            // the new grid.
            Intersections = RecalcIntersections();
            RunRasterCheck();
        }

        /// <summary>
        /// Sets the same failure message as CheckRasterAndLVKLimits and clears Message when the
        /// check passes.
        /// </summary>
        private void RunRasterCheck()
        {
            Stopwatch LVKGeneratorTimer = Stopwatch.StartNew();
            bool result = CheckRasterAndLVKLimits();

            LVKGeneratorTimer.Stop();

            if (result == false)
            {
                Message = "The DIN 5035-6 grid doesn't lie completely within the grid of the intensity distribution";
            }
            else
            {
                Message = "";
            }
        }

        private Eulumdat ldt;

        /// <summary>
        /// Runs only when the position needed no clamping and no corner sits on a grid line. It
        /// then retraces, rechecks the raster and warns about extreme proportions.
        /// </summary>
        private void Room_DimensionsChanged(object sender, EventArgs e)
        {


            if (DimensionsAndPositionsOK())
            {
                _luminousintensities = null;
                Intersections = RecalcIntersections();
                RunRasterCheck();
                // A room 10 wide and 0.4 high gives 25, above the limit of 20.
                double wh= ComputeRoom.Width / ComputeRoom.Height;
                double lh = ComputeRoom.Length / ComputeRoom.Height;
                double lw = ComputeRoom.Width / ComputeRoom.Length;

                // The aspect warning replaces any message left by RunRasterCheck.
                if ((wh)>upperlimit | (wh) <lowerlimit)
                {
                    Message = "The aspect ratios of the room are too extreme.";
                }

                if ((lh) > upperlimit | (lh) < lowerlimit)
                {
                    Message = "The aspect ratios of the room are too extreme.";
                }

                if ((lw) > upperlimit | (lw) < lowerlimit)
                {
                    Message = "The aspect ratios of the room are too extreme.";
                }




            }
        }



        /// <summary>
        /// Moving the luminaire triggers nothing here; the grid is retraced only by room or range
        /// changes or by Compute.
        /// </summary>
        private void LuminairePosition_PointChanged(object sender, EventArgs e)
        {
            
        }
    }
}
