using System;

namespace Photometry.Raytracing
{
    /// <summary>
    /// A box with its floor at z = 0, Width along x, Length along y and Height along z.
    /// </summary>
    public class RectangularRoom : Room
    {
        private double _width, _length, _height;

        /// <summary>
        /// Raised after a dimension is set and the faces are rebuilt.
        /// </summary>
        public event EventHandler DimensionsChanged;

        public RectangularRoom(double width, double length, double height)
        {
            _width = width;
            _length = length;
            _height = height;
            BuildFaces();
        }

        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnDimensionsChanged();
            }
        }

        public double Length
        {
            get { return _length; }
            set
            {
                _length = value;
                OnDimensionsChanged();
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnDimensionsChanged();
            }
        }

        /// <summary>
        /// The 8 corners.
        /// </summary>
        public Point[] Points { get; private set; }

        /// <summary>
        /// The 6 faces in FaceDirections order, each named after its direction. They stay the
        /// same objects until a dimension changes.
        /// </summary>
        public Surface[] Surfaces { get; private set; }

        private void OnDimensionsChanged()
        {
            BuildFaces();
            DimensionsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void BuildFaces()
        {
            // Corner i has x = Width where bit 0 is set, y = Length for bit 1, z = Height for bit 2.
            Points = new Point[8];
            for (int i = 0; i < 8; i++)
            {
                Points[i] = new Point((i & 1) * _width, ((i >> 1) & 1) * _length, ((i >> 2) & 1) * _height);
            }

            int[,] corners = new int[,] { { 4, 5, 6, 7 }, { 0, 1, 2, 3 }, { 0, 1, 4, 5 }, { 2, 3, 6, 7 }, { 0, 2, 4, 6 }, { 1, 3, 5, 7 } };
            Surfaces = new Surface[6];
            for (int i = 0; i < 6; i++)
            {
                Surfaces[i] = new Surface(Points[corners[i, 0]], Points[corners[i, 1]], Points[corners[i, 2]], Points[corners[i, 3]]);
                Surfaces[i].Name = ((FaceDirections)i).ToString();
            }
        }
    }
}
