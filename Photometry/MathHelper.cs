namespace Photometry
{
    public static class MathHelper
    {
        /// <summary>
        /// -1, the mark of a value that is not yet set.
        /// </summary>
        public const double MinusOne = -1.0;
    }
}
