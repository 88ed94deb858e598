namespace Photometry.Raytracing
{
    /// <summary>
    /// The faces of a rectangular room: Top and Bottom (z), Front and Back (y), Left and Right (x).
    /// </summary>
    public enum FaceDirections
    {
        Top,
        Bottom,
        Front,
        Back,
        Left,
        Right
    }
}
