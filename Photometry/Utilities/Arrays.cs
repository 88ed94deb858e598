namespace Photometry.Utilities
{
    public static class Arrays
    {
        /// <summary>
        /// Cuts a flat array into rows of the given length: result[i, j] = values[i * length + j].
        /// </summary>
        public static T[,] Expand<T>(T[] values, int length)
        {
            T[,] result = new T[values.Length / length, length];
            for (int i = 0; i < result.GetLength(0); i++)
            {
                for (int j = 0; j < length; j++)
                {
                    result[i, j] = values[i * length + j];
                }
            }
            return result;
        }
    }
}
