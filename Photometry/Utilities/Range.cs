using System.Collections.Generic;
using System.ComponentModel;

namespace Photometry.Utilities
{
    /// <summary>
    /// The angles From, From + Resolution, ... up to To, each end left out when its flag is false.
    /// </summary>
    public class Range : INotifyPropertyChanged
    {
        private readonly bool _includefrom, _includeto;
        private double _resolution;

        public event PropertyChangedEventHandler PropertyChanged;

        public Range(double from, double to, double resolution, bool includefrom = true, bool includeto = true)
        {
            From = from;
            To = to;
            _includefrom = includefrom;
            _includeto = includeto;
            _resolution = resolution;
            BuildSteps();
        }

        public double From { get; private set; }

        public double To { get; private set; }

        /// <summary>
        /// Setting it rebuilds Steps and raises PropertyChanged.
        /// </summary>
        public double Resolution
        {
            get { return _resolution; }
            set
            {
                _resolution = value;
                BuildSteps();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Resolution"));
            }
        }

        public List<double> Steps { get; private set; }

        public int Count
        {
            get { return Steps.Count; }
        }

        private void BuildSteps()
        {
            // The values are added up step by step, as the ray tracing loops do, so that both
            // visit the same angles even where the resolution is not exact in binary.
            Steps = new List<double>();
            for (double value = From; value < To || (_includeto && value <= To); value += _resolution)
            {
                if (value != From || _includefrom)
                {
                    Steps.Add(value);
                }
            }
        }
    }
}
