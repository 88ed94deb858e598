namespace Photometry.Distribution
{
    /// <summary>
    /// The symmetries of a distribution, valued as the EULUMDAT Isym.
    /// </summary>
    public enum Symmetries
    {
        NoSymmetry = 0,
        VerticalAxis = 1
    }
}
