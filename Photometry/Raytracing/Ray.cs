namespace Photometry.Raytracing
{
    /// <summary>
    /// A half line from an origin in a direction.
    /// </summary>
    public class Ray
    {
        private readonly Point _origin;
        private readonly Vector _direction;

        public Ray(Point origin, Vector direction)
        {
            _origin = origin;
            _direction = direction;
        }

        /// <summary>
        /// Sets point to where the ray leaves the room and surface to the face it crosses there:
        /// the nearest face plane ahead of the origin.
        /// </summary>
        public void IntersectionRay(RectangularRoom room, ref Point point, ref Surface surface)
        {
            double nearest = double.PositiveInfinity;
            foreach (Surface face in room.Surfaces)
            {
                double t = face.IntersectionParameter(_origin, _direction);
                if (t > 0 && t < nearest)
                {
                    nearest = t;
                    surface = face;
                }
            }
            point = new Point(_origin.X + nearest * _direction.X, _origin.Y + nearest * _direction.Y, _origin.Z + nearest * _direction.Z);
        }

        /// <summary>
        /// The point where the ray leaves the room.
        /// </summary>
        public Point IntersectionRay(RectangularRoom room)
        {
            Point point = null;
            Surface surface = null;
            IntersectionRay(room, ref point, ref surface);
            return point;
        }
    }
}
