namespace Photometry.Raytracing
{
    /// <summary>
    /// A rectangular room with a frieze along the top of its walls.
    /// </summary>
    public class RectangularRoomWithFrieze : RectangularRoom
    {
        public RectangularRoomWithFrieze(double width, double length, double height, double frieze) : base(width, length, height)
        {
            Frieze = frieze;
        }

        /// <summary>
        /// The height of the frieze.
        /// </summary>
        public double Frieze { get; private set; }
    }
}
