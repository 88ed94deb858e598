namespace Photometry.Raytracing
{
    public class Room
    {
        /// <summary>
        /// The reflectances of the room's surfaces, 0..1.
        /// </summary>
        public double[] Reflectances { get; set; }

        /// <summary>
        /// The vectors from a point to each corner of the room.
        /// </summary>
        public static Vector[] CalcVectorToEdges(Point from, RectangularRoom room)
        {
            Vector[] result = new Vector[room.Points.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new Vector(from, room.Points[i]);
            }
            return result;
        }
    }
}
