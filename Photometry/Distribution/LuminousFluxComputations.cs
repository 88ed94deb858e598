namespace Photometry.Distribution
{
    /// <summary>
    /// The methods that compute the luminous flux of a distribution.
    /// </summary>
    public enum LuminousFluxComputations
    {
        Iris
    }
}
